/*
 * Builds a settings menu scene on the GameControl's sparkling-menu object and drives it through
 * frames, button presses and selection to check what each menu part does. MenuScene wires the
 * components onto that object, Press toggles the action across two frames, and Open looks parts up
 * inside the live "SparklingMenu(Clone)" instance rather than the object the test built. The tests
 * cover opening and closing (selection, sounds, colour fade, saving on close), the menu staying
 * shut in build index 3, a scroll view keeping the selection visible, and the Defaults,
 * DeleteSave, ReConnect and SaveAndQuit buttons.
 */
using System.IO;
using Photon.Pun;
using StandIns;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>J02: the settings menu opened and closed by the Rewired action, its selection, sounds and buttons.</summary>
public class SettingsMenuTests {
	/// <summary>
	/// Resting, initial highlight and fade-to colours for every item, kept distinct so the tests
	/// can tell which state an Image is in.
	/// </summary>
	static readonly Color normal = Color.black, bright = Color.white, dim = Color.red;

	// The sparkling-menu prefab as the scene holds it: sounds, a panel with a button and a volume slider.
	static GameControl MenuScene() {
		GameControl game = Common.Control(() => new GameObject("EventSystem").AddComponent<EventSystem>());
		GameObject menu = game.sparklingMenu;
		// RaceStartMenu has to be added before any Item call, because Item looks it up on the
		// panel's parent, which is this menu object.
		menu.AddComponent<RaceStartMenu>();
		MenuAudioManager audio = menu.AddComponent<MenuAudioManager>();
		audio.hoverSound = Child(menu, "Hover").AddComponent<AudioSource>();
		audio.clickSound = Child(menu, "Click").AddComponent<AudioSource>();
		audio.sliderSound = Child(menu, "SliderSound").AddComponent<AudioSource>();
		GameObject panel = Child(menu, "Panel");
		GameObject defaults = Item<Button>(panel, "Defaults");
		GameObject volume = Item<Slider>(panel, "Master");
		// With a maximum of 10, a slider value of 3 is expected to become masterVol 0.3.
		volume.GetComponent<Slider>().maxValue = 10;
		Child(volume, "Value").AddComponent<Text>();
		volume.AddComponent<GS_MasterVolume>().displayLabels = new string[0];
		// The Defaults button is the first selected item, which the first test expects right after
		// opening.
		panel.AddComponent<GS_Panel>().firstSelected = defaults.GetComponent<Button>();
		menu.AddComponent<ShowPanels>().sparklingPanel = panel;
		return game;
	}

	static GameObject Child(GameObject parent, string name) {
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		return go;
	}

	static GameObject Item<T>(GameObject parent, string name) where T : Selectable {
		GameObject go = Child(parent, name);
		go.AddComponent<Image>();
		go.AddComponent<T>();
		GS_Selectable s = go.AddComponent<GS_Selectable>();
		(s.normalColor, s.highlightColorInitial, s.highlightColorFadeTo) = (normal, bright, dim);
		s.RaceStart = parent.transform.parent.GetComponent<RaceStartMenu>();
		return go;
	}

	/// <summary>
	/// Holds the action for one frame and releases it on the next, so each call counts as exactly
	/// one press and the following call starts from released.
	/// </summary>
	static void Press(string action) {
		Host.SetButton(action, true);
		Host.Frame();
		Host.SetButton(action, false);
		Host.Frame();
	}

	static GameObject Open(string name) => GameObject.Find("SparklingMenu(Clone)").transform.Find(name).gameObject;

	[Fact]
	public void ActionOpensMenuSelectsPlaysSoundsAndClosingSaves() {
		GameControl game = MenuScene();
		string settings = Application.persistentDataPath + game.settingSaveString;
		Press("SparklingMenu");
		// Opening the menu also sets noMove, and closing it is expected to clear both flags.
		Assert.True(game.menuOpen && game.noMove);
		GameObject defaults = Open("Panel/Defaults"), volume = Open("Panel/Master");
		var audio = Object.FindObjectOfType<MenuAudioManager>();
		Assert.Same(defaults, EventSystem.current.currentSelectedGameObject);
		Assert.True(audio.hoverSound.isPlaying);
		Assert.Same(defaults.GetComponent<Button>(), Object.FindObjectOfType<RaceStartMenu>().Selected);
		Host.Frames(10);
		// After ten frames the selected item has faded away from its bright starting colour, while
		// the unselected slider stays normal.
		Assert.NotEqual(bright, defaults.GetComponent<Image>().color);
		Assert.Equal(normal, volume.GetComponent<Image>().color);

		Host.Submit();
		Assert.True(audio.clickSound.isPlaying);
		Assert.Same(defaults.GetComponent<Button>(), ShowPanels.instance.currentButton);
		audio.sliderSound.Stop(); // the saved value loaded at open may have played it
		Host.Hover(volume);
		Assert.Same(volume, EventSystem.current.currentSelectedGameObject);
		volume.GetComponent<Slider>().value = 3;
		Assert.True(audio.sliderSound.isPlaying);
		Assert.Equal(0.3f, game.masterVol);

		// Settings are not written while the menu is open, only when it closes.
		Assert.False(File.Exists(settings));
		Press("SparklingMenu");
		Assert.False(game.menuOpen || game.noMove);
		Assert.Null(GameObject.Find("SparklingMenu(Clone)"));
		Assert.Contains("\"masterVol\":0.3", File.ReadAllText(settings));
	}

	[Fact]
	public void MenuStaysShutInBuildIndexThreeAndScrollKeepsSelectionInView() {
		GameControl game = MenuScene();
		for (int i = 1; i <= 3; i++) Host.AddScene("scene" + i, null);
		// With scenes added up to index 3 and scene 3 loaded, the action must not open the menu.
		Host.LoadScene(3);
		Press("SparklingMenu");
		Assert.False(game.menuOpen);
		Assert.Null(GameObject.Find("SparklingMenu(Clone)"));

		// A 300-high view over a list of 100-high items, 120 apart.
		new GameObject("EventSystem").AddComponent<EventSystem>();
		var view = new GameObject("View");
		ScrollRect scroll = view.AddComponent<ScrollRect>();
		view.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 300);
		view.AddComponent<GS_ScrollRect>();
		GameObject content = Child(view, "Content");
		scroll.content = content.AddComponent<RectTransform>();
		var items = new Button[5];
		for (int i = 0; i < items.Length; i++) {
			items[i] = Child(content, "Item" + i).AddComponent<Button>();
			items[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -120 * i);
		}
		Host.Frame();
		items[4].Select();
		Host.Frame();
		// Items sit at y 0, -120 … -480 and are 100 high, so Item4's bottom edge is at 580; a
		// 300-high view shows it when the content is scrolled to 580 - 300 = 280.
		Assert.Equal(580 - 300, scroll.content.anchoredPosition.y);
		items[1].Select();
		Host.Frame();
		// Item1 spans 120 to 220, so the content scrolls back to 120 to bring its top edge into
		// view.
		Assert.Equal(120, scroll.content.anchoredPosition.y);
		items[2].Select();
		Host.Frame();
		// Item2 (240 to 340) already fits in the view (120 to 420), so the scroll position stays
		// where it is.
		Assert.Equal(120, scroll.content.anchoredPosition.y);
	}

	[Fact]
	public void ButtonsRestoreDefaultsDeleteSavesReconnectAndQuit() {
		GameControl game = MenuScene();
		Press("SparklingMenu");
		game.masterVol = 0.1f;
		GameObject first = GameObject.Find("SparklingMenu(Clone)");
		// Defaults resets masterVol to 0.8 and, within two frames, replaces the open menu, so the
		// new slider reads 8 of 10.
		ShowPanels.instance.Defaults();
		Host.Frames(2);
		Assert.Equal(0.8f, game.masterVol);
		Assert.True(first == null);
		Assert.Equal(0.8f, Open("Panel/Master").GetComponent<Slider>().value / 10f);

		string progress = Application.persistentDataPath + game.gameSaveString, settings = Application.persistentDataPath + game.settingSaveString;
		game.gold = 500;
		game.SaveGameThings();
		PhotonNetwork.ConnectUsingSettings();
		Host.Frame();
		Assert.True(PhotonNetwork.IsConnected);
		GameObject marker = new GameObject("SceneThing");
		// DeleteSave disconnects, closes the menu, deletes the settings file, destroys scene
		// objects and writes a fresh progress file with 10 gold.
		ShowPanels.instance.DeleteSave();
		Host.Frame();
		Assert.False(PhotonNetwork.IsConnected || game.menuOpen || File.Exists(settings));
		Assert.True(marker == null);
		Assert.Equal(10, game.gold);
		Assert.Contains("\"gold\":10", File.ReadAllText(progress));

		Press("SparklingMenu");
		PhotonNetwork.ConnectUsingSettings();
		Host.Frame();
		marker = new GameObject("SceneThing");
		// ReConnect also disconnects, closes the menu and clears the scene, but it writes the
		// settings file instead of deleting it.
		ShowPanels.instance.ReConnect();
		Host.Frame();
		Assert.False(PhotonNetwork.IsConnected || game.menuOpen);
		Assert.True(marker == null);
		Assert.True(File.Exists(settings));

		Press("SparklingMenu");
		File.Delete(settings);
		game.gold = 7;
		Time.timeScale = 0.2f;
		// SaveAndQuit restores a time scale of 1, writes both files, and quits after more than 0.4
		// s but within 0.6 s.
		ShowPanels.instance.SaveAndQuit();
		Assert.Equal(1f, Time.timeScale);
		Assert.Contains("\"gold\":7", File.ReadAllText(progress));
		Assert.True(File.Exists(settings));
		Host.Run(0.4f);
		Assert.False(Application.isQuitting);
		Host.Run(0.2f);
		Assert.True(Application.isQuitting);
	}
}

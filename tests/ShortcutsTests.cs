using System.Linq;
using Photon.Pun;
using pelberia;
using StandIns;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using State = GameState.State;

/// <summary>J04: key shortcuts, mouse lock, scene change, SkyThings, StartMenu, GameState and EarningsMenu.</summary>
public class ShortcutsTests {
	/// <summary>
	/// The key is down for exactly one Host frame, so a component polling in Update sees one press;
	/// releasing it afterwards means the next frame sees it up.
	/// </summary>
	static void Key(KeyCode k) {
		Host.PressKey(k);
		Host.Frame();
		Host.ReleaseKey(k);
	}

	static bool Shown(string line) => Host.Labels.Contains(line);

	[Fact]
	public void KeysToggleMusicVsyncFullscreenAndCursorAndScenesChange() {
		int loads = 0;
		// The test expects this builder to run twice: once for the first load and once for the
		// change to build index 1.
		System.Action scene = () => {
			loads++;
			new GameObject("Sky").AddComponent<SkyThings>();
			var hidden = new GameObject("Hidden");
			var set = new GameObject("SetActive");
			// The object is inactive while SetActiveOnStart is added, so no Awake or OnEnable runs
			// before Active and ThingToSet are assigned.
			set.SetActive(false);
			var setter = set.AddComponent<SetActiveOnStart>();
			(setter.Active, setter.ThingToSet) = (false, hidden);
			set.SetActive(true);
		};
		GameControl game = Common.Control(scene);
		Host.AddScene("next", scene);
		new GameObject("Chat") { tag = "Chat" }.AddComponent<RoomChat>();
		new GameObject("Online").AddComponent<Online>().BrainCheat = new GameObject("BrainCheat");
		var music = new GameObject("Music").AddComponent<AudioSource>();
		music.clip = new AudioClip("song", 0);
		music.Play();
		var glue = new GameObject("Glue");
		glue.AddComponent<KeyShortcuts>();
		MouseLock mouse = glue.AddComponent<MouseLock>();
		mouse.LockOnMouseDown = true;
		SceneChange change = glue.AddComponent<SceneChange>();
		Host.Frame();
		// GameObject.Find only returns active objects, so null here means SetActiveOnStart
		// deactivated Hidden.
		Assert.Null(GameObject.Find("Hidden"));
		// These are the starting values the F3 cycle begins from: vsync off at 60 fps.
		Assert.Equal((0, 60), (QualitySettings.vSyncCount, Application.targetFrameRate));

		// M toggles music: the first press stops it and the second resumes it.
		Key(KeyCode.M);
		Assert.False(music.isPlaying);
		Key(KeyCode.M);
		Assert.True(music.isPlaying);

		// The F3 cycle is vsync on, then vsync off with limits of 60, 120 and 144, then vsync on
		// again. Five presses return to vsync.
		Key(KeyCode.F3);
		Assert.True(QualitySettings.vSyncCount == 1 && Shown("[vsync - on]"));
		foreach (int fps in new[] { 60, 120, 144 }) {
			Key(KeyCode.F3);
			Assert.True(QualitySettings.vSyncCount == 0 && Application.targetFrameRate == fps && Shown("[vsync - off]") && Shown("[fps limit " + fps + "]"));
		}
		Key(KeyCode.F3);
		Assert.Equal(1, QualitySettings.vSyncCount);

		// With a single 2560x1440 display, F4 goes fullscreen at that width, and a second press
		// returns to a 1280-wide window.
		Host.SetDisplays((2560, 1440));
		Key(KeyCode.F4);
		Assert.True(Screen.fullScreen && Screen.width == 2560);
		Key(KeyCode.F4);
		Assert.True(!Screen.fullScreen && Screen.width == 1280);

		// A click locks and hides the cursor because LockOnMouseDown is set, and Escape frees it.
		// Once menuOpen is true, a click leaves it unlocked.
		Host.Click(0, Vector3.zero);
		Host.Frame();
		Assert.True(Cursor.lockState == CursorLockMode.Locked && !Cursor.visible);
		Key(KeyCode.Escape);
		Assert.True(Cursor.lockState == CursorLockMode.None && Cursor.visible);
		game.menuOpen = true;
		Host.Click(1, Vector3.zero);
		Host.Frame();
		Assert.Equal(CursorLockMode.None, Cursor.lockState);

		// The new scene's builder adds another SkyThings, yet afterwards only this same instance
		// is found.
		SkyThings sky = SkyThings.single;
		change.Change(1);
		Host.Frames(2);
		Assert.Equal((1, 2), (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex, loads));
		Assert.Same(sky, Assert.Single(Object.FindObjectsOfType<SkyThings>()));
		Assert.Null(GameObject.Find("Hidden"));
	}

	// The witch house as its scene holds it (WitchMovementTests.World: Control, chat, camera, ground), with
	// the connection, region picker, player list, mouse lock, a button to select and the "Dummies" folder.
	static (ConnectThings connect, RegionPicker picker, PlayersInRoomList list, RoomChat chat, MouseLock mouse, Button select) House() {
		// FindWithTag below depends on World having created the object tagged "Chat".
		WitchMovementTests.World();
		new GameObject("EventSystem").AddComponent<EventSystem>();
		new GameObject("Dummies");
		GameObject chat = GameObject.FindWithTag("Chat");
		chat.AddComponent<RoomChatLogger>();
		var glue = new GameObject("Online things");
		RegionPicker picker = glue.AddComponent<RegionPicker>();
		(picker.RegionText, picker.PlayersInRoomText, picker.YourPingText) = (new GameObject("Region").AddComponent<Text>(), new GameObject("Players").AddComponent<Text>(), new GameObject("Ping").AddComponent<Text>());
		return (glue.AddComponent<ConnectThings>(), picker, glue.AddComponent<PlayersInRoomList>(), chat.GetComponent<RoomChat>(),
			glue.AddComponent<MouseLock>(), new GameObject("Play").AddComponent<Button>());
	}

	[Fact]
	public void StartMenuWaitsBehindGameMenuThenStartsBoatAndHTogglesChat() {
		// Before start, the title is shown, the witch is kinematic and the Play button is
		// selected. H while the sparkling menu is open hides the title without showing chat, and
		// closing the menu brings the title back.
		var h = House();
		WitchMovement witch = WitchMovementTests.Witch(new Vector3(0, 0.5f, 0));
		var menu = new GameObject("StartMenu").AddComponent<boatbuds.StartMenu>();
		(menu.StartMenuThings, menu.Connect, menu.PlayerList, menu.Chat, menu.Picker) = (new GameObject("Title"), h.connect, h.list, h.chat, h.picker);
		(menu.SelectThis, menu.LocalWitch, menu.Lock, menu.WitchMove) = (h.select, witch.transform, h.mouse, witch);
		Host.Frame();
		Assert.True(menu.StartMenuThings.activeSelf && witch.Rb.isKinematic && !h.connect.Active);
		Assert.False(h.chat.IsVisible || h.list.ShowList || h.mouse.LockOnMouseDown);
		Assert.Same(h.select.gameObject, EventSystem.current.currentSelectedGameObject);
		GameControl.control.OpenSparklingMenu();
		Key(KeyCode.H);
		Assert.False(menu.StartMenuThings.activeSelf || h.chat.IsVisible);
		GameControl.control.CloseSparklingMenu();
		Host.Frame();
		Assert.True(menu.StartMenuThings.activeSelf);

		// StartBoat closes the open menu, frees the witch and turns on chat, the list and the
		// lock. After that, H toggles chat and list together.
		GameControl.control.OpenSparklingMenu();
		menu.StartBoat();
		Host.Frame();
		Assert.False(GameControl.control.menuOpen || menu.StartMenuThings.activeSelf || witch.Rb.isKinematic);
		Assert.True(h.chat.IsVisible && h.list.ShowList && h.mouse.LockOnMouseDown);
		Key(KeyCode.H);
		Assert.False(h.chat.IsVisible || h.list.ShowList);
		Key(KeyCode.H);
		Assert.True(h.chat.IsVisible && h.list.ShowList);
	}

	[Fact]
	public void GameStateSwitchesHouseAndDemonStreakAndEarningsShowWhileDead() {
		var h = House();
		var demon = new GameObject("Demon");
		var health = demon.AddComponent<DemonHealth>();
		(health.PV, health.HealthBar, health.DeadFx) = (demon.AddComponent<PhotonView>(), new GameObject("Bar").transform, Host.Prefab("DeadFx"));
		// The carriage's parts: heavy, and held up by the ground (the stand-in simulates no contacts).
		health.RbsToDisable = Enumerable.Range(0, 4).Select(i => new GameObject("Part" + i).AddComponent<Rigidbody>()).ToArray();
		foreach (Rigidbody rb in health.RbsToDisable) (rb.mass, rb.useGravity) = (10000, false);
		var state = new GameObject("GameState").AddComponent<GameState>();
		(state.HouseThings, state.DemonStreakThings, state.Connect, state.PlayerList, state.Chat) = (new GameObject("House"), new GameObject("Arena"), h.connect, h.list, h.chat);
		(state.Picker, state.Lock, state.LocalHealth, state.SelectThis) = (h.picker, h.mouse, health, h.select);
		var earnings = new GameObject("Earnings").AddComponent<EarningsMenu>();
		(earnings.MenuMess, earnings.LocalHealth, earnings.GState, earnings.Lock) = (new GameObject("Mess"), health, state, h.mouse);
		Host.Frame();
		Assert.True(state.HouseThings.activeSelf && !state.DemonStreakThings.activeSelf && !earnings.MenuMess.activeSelf);
		Assert.False(h.chat.IsVisible || h.list.ShowList || h.mouse.LockOnMouseDown || h.connect.Active);
		Assert.Same(h.select.gameObject, EventSystem.current.currentSelectedGameObject);

		GameControl.control.OpenSparklingMenu();
		// After 0.3 s, the state is DemonStreak, a room exists with Level "DEMONSTREAK", and the
		// carriage parts sit near the spawn height of 120.
		state.StartDemonStreak();
		Host.Run(0.3f);
		Assert.Equal(State.DemonStreak, state.CurrentState);
		Assert.False(GameControl.control.menuOpen || state.HouseThings.activeSelf);
		Assert.True(state.DemonStreakThings.activeSelf && h.chat.IsVisible && h.list.ShowList && h.mouse.LockOnMouseDown);
		Assert.True(PhotonNetwork.InRoom && (string)PhotonNetwork.CurrentRoom.CustomProperties["Level"] == "DEMONSTREAK");
		Assert.InRange(health.RbsToDisable[0].transform.position.y, 119, 121); // respawned on the spawn circle

		demon.SendMessage("RPCDied"); // the death, as its RPC delivers it
		Host.Frame();
		// On death, the earnings menu shows and the lock is released. ReEnterBattle undoes both,
		// clears Dead and sends RPCRespawn.
		Assert.True(earnings.MenuMess.activeSelf && !h.mouse.LockOnMouseDown);
		earnings.ReEnterBattle();
		Host.Frame();
		Assert.True(!health.Dead && !earnings.MenuMess.activeSelf && h.mouse.LockOnMouseDown);
		Assert.Contains(Host.PhotonSentRpcs, r => r.Method == "RPCRespawn");

		demon.SendMessage("RPCDied");
		Host.Frame();
		// Retiring after a second death returns to House, restores the house objects and
		// disconnects.
		earnings.Retire();
		Host.Frame();
		Assert.Equal(State.House, state.CurrentState);
		Assert.True(state.HouseThings.activeSelf && !state.DemonStreakThings.activeSelf && !PhotonNetwork.IsConnected);
		Assert.False(h.chat.IsVisible || h.list.ShowList || h.mouse.LockOnMouseDown);
	}
}

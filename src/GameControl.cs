/*
 * A persistent singleton that holds the player's settings and progress. Awake keeps the first
 * instance alive across scene loads and destroys any later copy. Start loads settings before
 * progress. Update polls the menu button through Rewired, pushes volume and pitch to the mixer,
 * toggles the FPS display and counts down the two timers. Settings and progress are saved as JSON
 * in two separate files under persistentDataPath, both through the PlayerData class. A missing or
 * unreadable file falls back to defaults or to a fresh game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Rewired;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using UnityEngine.Rendering.LWRP;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR;

public class GameControl : MonoBehaviour {
	public byte Version = 5;

	/// <summary>
	/// Appended directly to persistentDataPath, so each one starts with a slash.
	/// </summary>
	public string gameSaveString = "/neonglory00.dat";
	public string settingSaveString = "/neonglory11.dat";
	public string itemSlottingString = "/neonglory22.dat";
	public string linkSaveString = "/neonglory33.dat";
	public string levelSaveString = "/leveldata.dat";
	/// <summary>
	/// Set by SingleCheck; other scripts reach the shared instance through this field.
	/// </summary>
	[NonSerialized] public static GameControl control;
	public AudioMixer masterMix;
	private float pitch;
	public int playerId = 0;
	private Player rewiredPlayer;
	private bool menuButton;
	public GameObject sparklingMenu;
	private GameObject sm;
	public int zoneAmount = 10;
	public bool menuOpen;
	public int mouseSens = 10;
	public float masterVol = 0.5f;
	public float soundVol = 0.5f;
	public float musicVol = 0.5f;
	public int maxFPS = 120;
	public int MSAA = 2;
	public float goodVibrations = 0.2f;
	private FPSDisplay fpsDisplay;
	public bool noMove = false;
	public int resolutionScale = 2;
	public float dotDist = 0.6f;
	public float maxDot = 1.3f;
	public bool loading = false;
	/// <summary>
	/// Both timers fall by the frame time every Update and keep going below zero; readers treat a
	/// positive value as "recently". Setting one to N keeps it active for N scaled seconds.
	/// </summary>
	public float bossJustDied = 0f;
	public float zoneSwitchTimer = 0f;
	public bool botTest = false;
	public bool mouseLock = true;
	public bool showFPS = false;
	public bool mouseControl = false;
	public bool gridCursor = false;
	public int playerColour = 0;
	public int jukeBox = 0;
	public int cannonAltRot = 0;
	public bool cameraSmooth = false;
	public int shadowLevel = 1;
	public int SelectedRegion = 1;

	public int gold = 0;
	public string playerName = "";
	public int currentZone = 0;
	public int currentZoneSpawnPoint = 0;
	public int[] zonesStage;
	public bool bat;
	public bool duelFlag;
	public bool dashBoots;
	public bool pongDoll;

	void Awake() {
		SingleCheck();
		// Fetched in Awake, so the player is ready before the first Update polls it.
		rewiredPlayer = ReInput.players.GetPlayer(playerId);
	}

	void Start() {
		// The frame cap is applied after LoadSettings, so it uses the loaded or default value.
		LoadSettings();
		Application.targetFrameRate = control.maxFPS;
		LoadGameThings();
	}

	void Update() {
		SparklingMenuCheck();
		VolumeAndPitchControl();
		ToggleFPS();
		zoneSwitchTimer -= Time.deltaTime;
		bossJustDied -= Time.deltaTime;
	}

	private void SparklingMenuCheck() {
		menuButton = rewiredPlayer.GetButtonDown("SparklingMenu");
		if (menuButton) {
			Scene scene = SceneManager.GetActiveScene();
			// Opening is refused in build index 3; pressing the button there goes to
			// CloseSparklingMenu, which does nothing when no menu exists.
			if (!menuOpen && scene.buildIndex != 3) {
				OpenSparklingMenu();
			}
			else
				CloseSparklingMenu();
		}
	}

	public void OpenSparklingMenu() {
		// If a menu object already exists, this acts as a toggle and closes it.
		if (sm != null) {
			CloseSparklingMenu();
			return;
		}
		menuOpen = true;
		noMove = true;

		sm = Instantiate(sparklingMenu, Vector3.zero, Quaternion.identity);
	}
	public void CloseSparklingMenu() {
		if (sm == null)
			return;
		// Every close writes the settings file, so changes made in the menu persist.
		SaveSettings();
		menuOpen = false;
		if (sm != null)
			Destroy(sm);
		noMove = false;
	}

	private void SingleCheck() {
		if (control == null) {
			DontDestroyOnLoad(gameObject);
			control = this;
		} else if (control != this) {
			Destroy(gameObject);
		}
	}

	public void ToggleFPS() {
		// The component is found lazily: the first call only caches it, and toggling starts on the
		// next frame.
		if (fpsDisplay != null) {
			if (showFPS && !fpsDisplay.enabled) {
				fpsDisplay.enabled = true;
			}
			if (!showFPS && fpsDisplay.enabled) {
				fpsDisplay.enabled = false;
			}
		} else
			fpsDisplay = GetComponent<FPSDisplay>();
	}

	public void SaveAndQuit() {
		control.SaveSettings();
		control.SaveGameThings();
		Time.timeScale = 1;
		// Keeps physics at 0.02 seconds of game time per step; with timeScale 1 that is 50 steps
		// per second.
		Time.fixedDeltaTime = 0.02f * Time.timeScale;
		StartCoroutine(QuitGame());
	}

	IEnumerator QuitGame() {
		// WaitForSeconds uses scaled time, which was reset to 1 just before, so this is half a
		// real second.
		yield return new WaitForSeconds(0.5f);
		Application.Quit();
	}

	private void TimeControl() {
		if (Time.timeScale != 1) {
			if (Time.timeScale < 0.98f) {
				// Eases time back to normal using the scaled frame time: at 0.5 with a 0.016
				// frame, it adds 0.16. It snaps to exactly 1 once it reaches 0.98.
				Time.timeScale += Time.deltaTime * 10;
				Time.fixedDeltaTime = 0.02f * Time.timeScale;
			} else {
				Time.timeScale = 1;
				Time.fixedDeltaTime = 0.02f * Time.timeScale;
			}
		}
	}

	private void VolumeAndPitchControl() {
		pitch = Time.timeScale;
		// Audio pitch follows timeScale, so sound slows down along with the game.
		masterMix.SetFloat("hocPitch", pitch);

		if (control.masterVol == 0) {
			masterMix.SetFloat("masterVol", -80f);
		} else {
			// Maps 0 to 1 onto -40 to 0 dB, so 0.5 gives -20 dB. An exact zero is sent to -80 dB
			// instead, because the linear map would stop at -40.
			float master = control.masterVol * 40f - 40f;
			masterMix.SetFloat("masterVol", master);
		}
		if (control.soundVol == 0) {
			masterMix.SetFloat("soundVol", -80f);
		} else {
			float sound = control.soundVol * 40f - 40f;
			masterMix.SetFloat("soundVol", sound);
		}
		if (control.musicVol == 0) {
			masterMix.SetFloat("musicVol", -80f);
		} else {
			float music = control.musicVol * 40f - 40f;
			masterMix.SetFloat("musicVol", music);
		}
	}

	private static PlayerData ReadPlayerData(StreamReader reader) {
		try {
			// Malformed JSON raises ArgumentException in JsonUtility; returning null lets callers
			// fall back to defaults.
			return JsonUtility.FromJson<PlayerData>(reader.ReadToEnd());
		} catch (ArgumentException) {
			return null;
		}
	}

	public void SaveGameThings() {
		// File.Create replaces any existing file. Closing the writer also closes this stream.
		FileStream file = File.Create(Application.persistentDataPath + gameSaveString);
		PlayerData data = new PlayerData();
		data.gold = gold;
		data.playerName = playerName;
		data.currentZone = currentZone;
		data.currentZoneSpawnPoint = currentZoneSpawnPoint;
		data.bat = bat;
		data.duelFlag = duelFlag;
		data.dashBoots = dashBoots;
		data.pongDoll = pongDoll;

		StreamWriter writer = new StreamWriter(file);
		// The JSON holds every PlayerData field; settings fields stay at their type defaults in
		// this file.
		writer.Write(JsonUtility.ToJson(data));
		writer.Close();
	}

	public void LoadGameThings() {
		if (File.Exists(Application.persistentDataPath + gameSaveString)) {
			FileStream file = File.Open(Application.persistentDataPath + gameSaveString, FileMode.Open);
			StreamReader reader = new StreamReader(file);
			PlayerData data = ReadPlayerData(reader);
			reader.Close();
			if (data == null) {
				FreshGame();
				return;
			}

			// Fields missing from the JSON come back as the type defaults.
			gold = data.gold;
			playerName = data.playerName;
			currentZone = data.currentZone;
			currentZoneSpawnPoint = data.currentZoneSpawnPoint;
			bat = data.bat;
			duelFlag = data.duelFlag;
			dashBoots = data.dashBoots;
			pongDoll = data.pongDoll;
		} else {
			FreshGame();
		}
	}

	public void FreshGame() {
		gold = 10;
		// Needs a Braven component on the same GameObject to produce the name.
		Braven braven = GetComponent<Braven>();
		playerName = braven.GetAName();
		currentZone = 0;
		currentZoneSpawnPoint = 0;
		zonesStage = new int[zoneAmount];
		bat = false;
		duelFlag = false;
		dashBoots = false;
		pongDoll = false;
		// Writes at once, so a missing or unreadable save is replaced on disk.
		SaveGameThings();
	}

	public void SaveSettings() {
		print("savesettings");
		FileStream file = File.Create(Application.persistentDataPath + settingSaveString);
		PlayerData data = new PlayerData();

		data.masterVol = masterVol;
		data.musicVol = musicVol;
		data.soundVol = soundVol;
		data.showFPS = showFPS;
		data.maxFPS = maxFPS;
		data.MSAA = MSAA;
		data.goodVibrations = goodVibrations;
		data.maxDot = maxDot;
		data.dotDist = dotDist;
		data.mouseSens = mouseSens;
		data.resolutionScale = resolutionScale;
		data.mouseControl = mouseControl;
		data.gridCursor = gridCursor;
		data.playerColour = playerColour;
		data.jukeBox = jukeBox;
		data.mouseLock = mouseLock;
		data.cameraSmooth = cameraSmooth;
		data.shadowLevel = shadowLevel;
		data.SelectedRegion = SelectedRegion;
		data.cannonAltRot = cannonAltRot;

		StreamWriter writer = new StreamWriter(file);
		writer.Write(JsonUtility.ToJson(data));
		writer.Close();
		Debug.Log(playerName);
	}

	public void LoadSettings() {
		print("loadsettings");

		if (File.Exists(Application.persistentDataPath + settingSaveString)) {
			FileStream file = File.Open(Application.persistentDataPath + settingSaveString, FileMode.Open);
			StreamReader reader = new StreamReader(file);
			PlayerData data = ReadPlayerData(reader);
			reader.Close();
			if (data == null) {
				// Defaults are only applied in memory; they reach disk on the next SaveSettings.
				DefaultSettings();
				return;
			}

			masterVol = data.masterVol;
			musicVol = data.musicVol;
			soundVol = data.soundVol;
			showFPS = data.showFPS;
			MSAA = data.MSAA;
			maxFPS = data.maxFPS;
			goodVibrations = data.goodVibrations;
			maxDot = data.maxDot;
			dotDist = data.dotDist;
			mouseSens = data.mouseSens;
			resolutionScale = data.resolutionScale;
			mouseControl = data.mouseControl;
			gridCursor = data.gridCursor;
			playerColour = data.playerColour;
			jukeBox = data.jukeBox;
			mouseLock = data.mouseLock;
			cameraSmooth = data.cameraSmooth;
			shadowLevel = data.shadowLevel;
			SelectedRegion = data.SelectedRegion;
			cannonAltRot = data.cannonAltRot;

		} else {
			DefaultSettings();
		}
	}

	public void DefaultSettings() {
		print("defaultsettings");
		mouseSens = 6;
		cameraSmooth = true;

		masterVol = 0.8f;
		soundVol = 0.8f;
		musicVol = 0.8f;
		maxFPS = 60;
		MSAA = 3;
		showFPS = true;
		goodVibrations = 0f;
		resolutionScale = 0;
		dotDist = 0.7f;
		maxDot = 1f;
		mouseControl = false;
		gridCursor = false;
		mouseLock = true;

		shadowLevel = 1;
		(GraphicsSettings.renderPipelineAsset as LightweightRenderPipelineAsset).msaaSampleCount = 8;

		SelectedRegion = 4;

		PlayerPrefs.SetInt("UnitySelectMonitor", 0);
		Display display = Display.displays[0];
		int monitorWidth = display.systemWidth;
		int monitorHeight = display.systemHeight;
		float width = 1280;
		float height = 720;
		// The window is always set to 1280 by 720, windowed, whatever the monitor size.
		Screen.SetResolution(Mathf.RoundToInt(width), Mathf.RoundToInt(height), false);
		Screen.fullScreen = false;

		// If the menu is open, it is replaced with a new instance.
		if (sm != null) {
			Destroy(sm);
			sm = Instantiate(sparklingMenu, Vector3.zero, Quaternion.identity);
		}
	}

	public void DeleteSaves() {
		// Closing saves the settings file first, and that file is then deleted below.
		CloseSparklingMenu();
		if (File.Exists(Application.persistentDataPath + gameSaveString)) {
			File.Delete(Application.persistentDataPath + gameSaveString);
		}
		if (File.Exists(Application.persistentDataPath + settingSaveString)) {
			File.Delete(Application.persistentDataPath + settingSaveString);
		}
		if (File.Exists(Application.persistentDataPath + itemSlottingString)) {
			File.Delete(Application.persistentDataPath + itemSlottingString);
		}
		if (File.Exists(Application.persistentDataPath + levelSaveString)) {
			File.Delete(Application.persistentDataPath + levelSaveString);
		}
		// The reset settings stay in memory only, while FreshGame writes a new progress file. This
		// object survives the load of scene 0.
		DefaultSettings();
		FreshGame();
		SceneManager.LoadScene(0);
	}
}

/// <summary>
/// Shared by both save files; each file fills only its own half of the fields.
/// </summary>
[Serializable]
class PlayerData {
	public float masterVol;
	public float musicVol;
	public float soundVol;
	public bool showFPS;
	public int MSAA;
	public int maxFPS;
	public float goodVibrations;
	public float dotDist;
	public float maxDot;
	public int mouseSens;
	public int resolutionScale;
	public bool mouseControl;
	public bool gridCursor;
	public int playerColour;
	public int jukeBox;
	public bool mouseLock;
	public bool cameraSmooth;
	public int shadowLevel;
	public int SelectedRegion;
	public int cannonAltRot;

	public int gold;
	public string playerName;
	public int currentZone;
	public int currentZoneSpawnPoint;
	public int[] zonesStage;
	public bool bat;
	public bool duelFlag;
	public bool dashBoots;
	public bool pongDoll;
}

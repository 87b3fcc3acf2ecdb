/*
 * Checks that GameControl writes and reads back its settings and progress files, maps volumes to
 * mixer decibels and toggles the FPS label. Restart destroys the control object and builds a new
 * one, so loading runs again from the files on disk.
 */
using System.IO;
using StandIns;
using UnityEngine;
using Xunit;

/// <summary>J01: settings and progress written and read back by GameControl, Braven's name, mixer volumes, FPS counter.</summary>
public class SettingsTests {
	static GameControl Restart(GameControl old) {
		Object.DestroyImmediate(old.gameObject);
		return Common.ControlObject();
	}

	/// <summary>
	/// Reads the mixer parameter's current value in decibels.
	/// </summary>
	static float Mixer(GameControl game, string name) {
		game.masterMix.GetFloat(name, out float db);
		return db;
	}

	[Fact]
	public void FirstStartGivesDefaultsAndFreshGameAndSavedValuesComeBack() {
		GameControl game = Common.Control();
		string progress = Application.persistentDataPath + "/neonglory00.dat", settings = Application.persistentDataPath + "/neonglory11.dat";
		Assert.Equal(60, game.maxFPS);
		Assert.Equal(60, Application.targetFrameRate);
		Assert.Equal(10, game.gold);
		Assert.NotEqual("", game.playerName);
		Assert.Contains("\"playerName\":\"" + game.playerName + "\"", File.ReadAllText(progress));
		// The default volume of 0.8 maps linearly to 0.8 * 40 - 40 = -8 dB.
		Assert.Equal(0.8f * 40 - 40, Mixer(game, "masterVol"));

		game.GetComponent<FPSDisplay>().ShowFPS = true;
		Host.Frame();
		Assert.Matches(@"^\d+\.\d ms \(\d+ fps\)$", Assert.Single(Host.Labels));
		game.showFPS = false;
		Host.Frames(2);
		Assert.False(game.GetComponent<FPSDisplay>().enabled);
		Assert.Empty(Host.Labels);

		(game.masterVol, game.musicVol, game.maxFPS, game.SelectedRegion, game.gold) = (0f, 0.25f, 144, 2, 42);
		game.SaveSettings();
		game.SaveGameThings();
		Host.Frame();
		// A volume of 0 gives -80 dB, below the -40 that the linear mapping would give, while 0.25
		// stays linear at -30.
		Assert.Equal(-80f, Mixer(game, "masterVol"));
		Assert.Equal(-30f, Mixer(game, "musicVol"));
		Assert.Contains("\"maxFPS\":144", File.ReadAllText(settings));

		string name = game.playerName;
		game = Restart(game);
		Assert.Equal((0f, 0.25f, 144, 2, 42, name, false), (game.masterVol, game.musicVol, game.maxFPS, game.SelectedRegion, game.gold, game.playerName, game.showFPS));
		Assert.Equal(144, Application.targetFrameRate);
	}

	[Fact]
	public void UnreadableFilesGiveDefaultsAndFreshGameAndDeleteSavesStartsOver() {
		GameControl game = Common.Control();
		string progress = Application.persistentDataPath + game.gameSaveString, settings = Application.persistentDataPath + game.settingSaveString;
		// An unparsable settings file and an empty progress file must both fall back to the
		// defaults and 10 gold.
		File.WriteAllText(settings, "{not json");
		File.WriteAllText(progress, "");
		game.maxFPS = 30;
		game = Restart(game);
		Assert.Equal((60, 10), (game.maxFPS, game.gold));
		Assert.Contains("\"gold\":10", File.ReadAllText(progress));

		string level = Application.persistentDataPath + game.levelSaveString;
		File.WriteAllText(level, "x");
		(game.gold, game.maxFPS) = (99, 30);
		game.SaveSettings();
		game.SaveGameThings();
		// DeleteSaves removes the settings and level files, restores the defaults and rewrites
		// progress with 10 gold.
		game.DeleteSaves();
		Assert.False(File.Exists(settings) || File.Exists(level));
		Assert.Equal((60, 10), (game.maxFPS, game.gold));
		Assert.Contains("\"gold\":10", File.ReadAllText(progress));
	}
}

// The example: does the host's part for the game's persistent Control object, as its scenes hold
// it, opens and closes the settings menu with the Rewired action, and prints what the game wrote.
using System;
using System.IO;
using StandIns;
using UnityEngine;
using UnityEngine.Audio;

static class Program {
	static void Main() {
		Host.Reset();
		Host.AddScene("menu", null);
		Host.LoadScene(0);

		GameObject menuPrefab = Host.Prefab("SparklingMenu");
		menuPrefab.AddComponent<ShowPanels>();

		var control = new GameObject("Control") { tag = "Control" };
		GameControl game = control.AddComponent<GameControl>();
		control.AddComponent<Braven>();
		control.AddComponent<FPSDisplay>();
		game.masterMix = new AudioMixer();
		game.sparklingMenu = menuPrefab;
		Host.Frames(3);

		Press("SparklingMenu");
		Console.WriteLine("menu open: " + game.menuOpen + ", instance: " + (GameObject.Find("SparklingMenu(Clone)") != null));
		Press("SparklingMenu");
		Console.WriteLine("menu open: " + game.menuOpen + ", instance: " + (GameObject.Find("SparklingMenu(Clone)") != null));

		Console.WriteLine("player name: " + GameControl.control.playerName);
		foreach (string file in new[] { game.settingSaveString, game.gameSaveString }) {
			string path = Application.persistentDataPath + file;
			Console.WriteLine(path + ":");
			Console.WriteLine(File.ReadAllText(path));
		}
	}

	static void Press(string action) {
		Host.SetButton(action, true);
		Host.Frame();
		Host.SetButton(action, false);
		Host.Frame();
	}
}

using StandIns;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

// The engine stand-in is one world per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Objects that most scenes hold, built as the scenes hold them.</summary>
static class Common {
	/// <summary>A fresh world with the persistent Control object (GameControl, Braven, FPSDisplay), started.</summary>
	public static GameControl Control() {
		Host.Reset();
		Host.AddScene("scene", null);
		Host.LoadScene(0);
		var control = new GameObject("Control") { tag = "Control" };
		GameControl game = control.AddComponent<GameControl>();
		control.AddComponent<Braven>();
		control.AddComponent<FPSDisplay>();
		game.masterMix = new AudioMixer();
		game.sparklingMenu = Host.Prefab("SparklingMenu");
		Host.Frame();
		return game;
	}
}

using pelberia;
using StandIns;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

// The engine stand-in is one world per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Objects that most scenes hold, built as the scenes hold them.</summary>
static class Common {
	/// <summary>A fresh world with the persistent Control object (GameControl, Braven, FPSDisplay), started;
	/// scene builds what scene 0 holds besides (on each load).</summary>
	public static GameControl Control(System.Action scene = null) {
		Host.Reset();
		Host.AddScene("scene", scene);
		Host.LoadScene(0);
		return ControlObject();
	}

	/// <summary>Builds and starts the Control object in the current world (a restart once the old one is gone).</summary>
	public static GameControl ControlObject() {
		var control = new GameObject("Control") { tag = "Control" };
		GameControl game = control.AddComponent<GameControl>();
		control.AddComponent<Braven>();
		control.AddComponent<FPSDisplay>();
		game.masterMix = new AudioMixer();
		game.sparklingMenu = Host.Prefab("SparklingMenu");
		Host.Frame();
		return game;
	}

	/// <summary>The room chat (tagged "Chat") under the Control object, and Online beside GameControl.</summary>
	public static RoomChat Chat(GameControl game) {
		var chat = new GameObject("Chat") { tag = "Chat" };
		chat.transform.SetParent(game.transform);
		RoomChat roomChat = chat.AddComponent<RoomChat>();
		game.gameObject.AddComponent<Online>().BrainCheat = new GameObject("BrainCheat");
		return roomChat;
	}
}

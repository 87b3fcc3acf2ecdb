// The host's part (not a Unity API): what Unity and its editor would do for a scene, for the
// example and the tests to drive the stand-ins. Photon's room is driven by Host.Photon*.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandIns {
	public static partial class Host {
		/// <summary>Seconds of one frame run by Frame.</summary>
		public static float FrameTime = 0.02f;

		/// <summary>Empties the world and every stand-in's state; gives a fresh persistentDataPath.</summary>
		public static void Reset() {
			Engine.Reset();
			UnityEngine.Time.Reset();
			Input.held.Clear(); Input.down.Clear(); Input.mouseDown.Clear();
			PlayerPrefs.values.Clear();
			Application.targetFrameRate = -1; Application.isQuitting = false;
			Cursor.lockState = CursorLockMode.None; Cursor.visible = true;
			Resources.registered.Clear();
			SceneManager.Reset();
			GUI.Drawn.Clear();
			UnityEngine.Debug.Lines.Clear();
			UnityEngine.Physics.Reset();
			ResetGraphics();
			Rewired.ReInput.Reset();
			Photon.Pun.PhotonNetwork.Reset();
			UnityEngine.Random.InitState(1);
			string dir = Path.Combine(Path.GetTempPath(), "standins-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Application.persistentDataPath = dir;
		}

		public static void Frame() => Engine.Frame(FrameTime);
		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
		/// <summary>Runs frames for the given seconds of scaled game time.</summary>
		public static void Run(float seconds) {
			float end = UnityEngine.Time.time + seconds - 1e-4f;
			while (UnityEngine.Time.time < end) Frame();
		}

		/// <summary>A prefab: an object outside the scene that only Instantiate brings to life.</summary>
		public static GameObject Prefab(string name) => new GameObject(name, true);

		public static void Register(string path, UnityEngine.Object asset) => Resources.registered[path] = asset;
		public static void AddScene(string name, Action build) => SceneManager.buildList.Add((name, build));
		public static void LoadScene(int index) => SceneManager.Load(index);

		public static void PressKey(KeyCode k) { if (Input.held.Add(k)) Input.down.Add(k); }
		public static void ReleaseKey(KeyCode k) => Input.held.Remove(k);
		public static void Click(int button, Vector3 at) {
			Input.mousePosition = at;
			Input.mouseDown.Add(button);
		}

		/// <summary>Sends a trigger message (OnTriggerEnter, OnTriggerStay, OnTriggerExit) as the physics engine would.</summary>
		public static void Trigger(GameObject target, Collider other, string message = "OnTriggerEnter") => target.SendMessage(message, other);
		/// <summary>Sends a collision message (OnCollisionEnter, OnCollisionStay, ...) as the physics engine would.</summary>
		public static void Collide(GameObject target, Collision collision, string message = "OnCollisionEnter") => target.SendMessage(message, collision);

		/// <summary>Labels drawn by GUI/GUILayout in the last OnGUI pass.</summary>
		public static List<string> Labels => new List<string>(GUI.Drawn);
	}
}

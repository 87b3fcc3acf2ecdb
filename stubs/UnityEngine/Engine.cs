// Stand-in for Unity's player loop, time, input, application, scenes and resources, written for
// this project: no Unity code. The host drives it through StandIns.Host (Host.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	/// <summary>The engine's world and frame loop.</summary>
	internal static class Engine {
		internal static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<(Object obj, float time)> pendingDestroy = new List<(Object, float)>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static bool inFixed;
		static float fixedAccumulator;
		internal static Action pendingSceneLoad;

		internal static IEnumerable<GameObject> SceneObjects() {
			var all = new List<GameObject>();
			foreach (GameObject r in roots.ToArray()) Walk(r.transform, all);
			return all;
		}
		static void Walk(Transform t, List<GameObject> all) {
			all.Add(t.gameObject);
			foreach (Transform c in t.children.ToArray()) Walk(c, all);
		}
		static IEnumerable<Behaviour> Live() =>
			SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Behaviour>().ToArray())
				.Where(b => !b.destroyed && b.enabled && b.awoken).ToList();

		static MethodInfo Method(Type t, string name) {
			if (methods.TryGetValue((t, name), out MethodInfo m)) return m;
			for (Type x = t; x != null && m == null; x = x.BaseType)
				m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length <= 1);
			return methods[(t, name)] = m;
		}
		internal static object Call(object target, string name, object arg = null) {
			MethodInfo m = Method(target.GetType(), name);
			if (m == null) return null;
			try {
				return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}
		/// <summary>
		/// A message that no script on the object handles is dropped silently, whereas Unity's
		/// SendMessage by default (RequireReceiver) logs an error.
		/// </summary>
		internal static void SendMessage(GameObject go, string name, object arg) {
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) Call(mb, name, arg);
		}

		/// <summary>Awake and OnEnable for a component on an active object.</summary>
		internal static void Awaken(Component c) {
			if (!(c is Behaviour b) || b.awoken || b.destroyed) return;
			b.awoken = true;
			Call(b, "Awake");
			if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
		}
		internal static void Activate(GameObject go) {
			var list = new List<Component>();
			Gather(go.transform, list);
			foreach (Component c in list)
				if (c is Behaviour b && !b.destroyed && b.gameObject.activeInHierarchy) {
					if (!b.awoken) Awaken(b);
					else if (b.enabled) Call(b, "OnEnable");
				}
		}
		static void Gather(Transform t, List<Component> list) {
			if (!t.gameObject.active) return;
			list.AddRange(t.gameObject.components);
			foreach (Transform c in t.children.ToArray()) Gather(c, list);
		}
		internal static void Deactivate(GameObject go) {
			var list = new List<Component>();
			Gather(go.transform, list);
			if (!go.active) { go.active = true; list.Clear(); Gather(go.transform, list); go.active = false; }
			foreach (Component c in list)
				if (c is Behaviour b && b.awoken && !b.destroyed) {
					if (b is MonoBehaviour mb) mb.StopAllCoroutines();
					if (b.enabled) Call(b, "OnDisable");
				}
		}

		internal static void ScheduleDestroy(Object obj, float t) => pendingDestroy.Add((obj, Time.time + t));
		/// <summary>
		/// Given a Transform, this destroys the Transform's whole GameObject, whereas Unity refuses
		/// to destroy a Transform component and logs an error.
		/// </summary>
		internal static void DestroyNow(Object obj) {
			if (obj is null || obj.destroyed) return;
			if (obj is GameObject go) {
				if (go.activeInHierarchy) Deactivate(go);
				foreach (Transform c in go.transform.children.ToArray()) DestroyNow(c.gameObject);
				foreach (Component c in go.components.ToArray()) {
					if (c is Behaviour b && b.awoken) Call(c, "OnDestroy");
					c.destroyed = true;
				}
				go.destroyed = true;
				go.transform.parentT?.children.Remove(go.transform);
				roots.Remove(go);
			}
			else if (obj is Transform tr) DestroyNow(tr.gameObject);
			else if (obj is Component comp) {
				if (comp is Behaviour b && b.awoken && comp.gameObject.activeInHierarchy) {
					if (b is MonoBehaviour mb) mb.StopAllCoroutines();
					if (b.enabled) Call(b, "OnDisable");
				}
				if (comp is Behaviour b2 && b2.awoken) Call(comp, "OnDestroy");
				comp.destroyed = true;
				comp.gameObject.components.Remove(comp);
			}
			else obj.destroyed = true;
		}

		/// <summary>As Unity's serializer does, a new component's serialized strings, arrays, lists and
		/// serializable classes are never null.</summary>
		internal static void InitSerialized(object c) {
			for (Type type = c.GetType(); type != null && type.Assembly != typeof(Engine).Assembly; type = type.BaseType)
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.GetValue(c) != null || !((f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField)))) continue;
					Type t = f.FieldType;
					if (t == typeof(string)) f.SetValue(c, "");
					else if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
					else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
					else if (t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null) {
						object n = Activator.CreateInstance(t);
						f.SetValue(c, n);
					}
				}
		}

		/// <summary>Instantiate: clones a whole hierarchy with its components' serialized fields,
		/// remapping references that point inside the original hierarchy to the clones.</summary>
		internal static Object Clone(Object original, Vector3? pos, Quaternion? rot, Transform parent) {
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(srcGo.transform, map).gameObject;
			copy.name = srcGo.name + "(Clone)";
			foreach (var pair in map.ToList())
				if (pair.Key is Component from && from != from.gameObject.transform) CopyFields(from, (Component)pair.Value, map);
			Transform ct = copy.transform;
			if (parent != null) ct.SetParent(parent, false);
			if (pos.HasValue) { ct.position = pos.Value; ct.rotation = rot.Value; }
			else if (parent == null) { ct.localPosition = srcGo.transform.position; ct.localRotation = srcGo.transform.rotation; }
			if (copy.activeInHierarchy) Activate(copy);
			return original is GameObject ? copy : map[original];
		}
		static Transform CloneTree(Transform src, Dictionary<Object, Object> map) {
			var go = new GameObject(src.name, false) { tag = src.gameObject.tag, layer = src.gameObject.layer };
			go.active = src.gameObject.active;
			Transform t = go.transform;
			t.localPosition = src.localPosition; t.localRotation = src.localRotation; t.localScale = src.localScale;
			map[src.gameObject] = go; map[src] = t;
			foreach (Component c in src.gameObject.components)
				if (c != src && !c.destroyed) {
					var nc = (Component)Activator.CreateInstance(c.GetType(), true);
					nc.gameObject = go;
					go.components.Add(nc);
					map[c] = nc;
				}
			foreach (Transform child in src.children) {
				Transform nt = CloneTree(child, map);
				roots.Remove(nt.gameObject);
				nt.parentT = t;
				t.children.Add(nt);
			}
			return t;
		}
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
			for (Type type = from.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Transform) && type != typeof(Component) && type != null; type = type.BaseType)
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					bool serialized = (f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField)) || f.DeclaringType.Assembly == typeof(Engine).Assembly;
					if (serialized && !f.IsInitOnly) f.SetValue(to, Remap(f.GetValue(from), map));
				}
			if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
		}
		static object Remap(object v, Dictionary<Object, Object> map) {
			switch (v) {
				case Object o: return map.TryGetValue(o, out Object n) ? n : o;
				case Array a: {
					var na = (Array)a.Clone();
					for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), map), i);
					return na;
				}
				case IList l when v.GetType().IsGenericType: {
					var nl = (IList)Activator.CreateInstance(v.GetType());
					foreach (object x in l) nl.Add(Remap(x, map));
					return nl;
				}
				case object o when o.GetType().IsClass && o.GetType().IsSerializable && !(o is string) && !(o is Delegate): {
					object copy = Activator.CreateInstance(o.GetType(), true);
					foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
						if (!f.IsInitOnly) f.SetValue(copy, Remap(f.GetValue(o), map));
					return copy;
				}
				default: return v;
			}
		}

		/// <summary>One frame of the player loop.</summary>
		internal static void Frame(float dt) {
			Time.unscaledDeltaTime = dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.unscaledTime += dt;
			Time.time += Time.deltaTime;
			Time.frameCount++;
			fixedAccumulator += Time.deltaTime;
			// There is no cap on fixed steps, so one long dt runs every step that fits in it,
			// whereas Unity caps the time a frame can add through Time.maximumDeltaTime.
			while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f && Time.timeScale > 0) {
				fixedAccumulator -= Time.fixedDeltaTime;
				inFixed = true;
				Time.fixedTime += Time.fixedDeltaTime;
				StartPending();
				foreach (Behaviour b in Live()) if (Alive(b)) Call(b, "FixedUpdate");
				Rigidbody.StepAll(Time.fixedDeltaTime);
				Resume("fixed");
				inFixed = false;
			}
			StartPending();
			Photon.Pun.PhotonNetwork.Dispatch();
			foreach (Behaviour b in Live()) if (Alive(b)) Call(b, "Update");
			Resume("update");
			foreach (Behaviour b in Live()) if (Alive(b)) Call(b, "LateUpdate");
			GUI.Drawn.Clear();
			// Each live script gets one OnGUI call per frame, whereas Unity calls OnGUI once per
			// GUI event, so at least a layout and a repaint call each frame.
			foreach (Behaviour b in Live()) if (Alive(b)) Call(b, "OnGUI");
			Resume("end");
			EndOfFrame();
			Input.EndFrame();
			Rewired.ReInput.EndFrame();
		}
		static bool Alive(Behaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy && b.started;
		static void StartPending() {
			foreach (Behaviour b in Live())
				if (!b.started && Alive2(b)) {
					b.started = true;
					Call(b, "Start");
				}
		}
		static bool Alive2(Behaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
		static void Resume(string phase) {
			foreach (GameObject go in SceneObjects().Where(g => g.activeInHierarchy).ToList())
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
					foreach (Coroutine co in mb.coroutines.ToList())
						if (!co.done && !mb.destroyed && go.activeInHierarchy && co.Ready(phase)) co.Step();
		}
		internal static void EndOfFrame() {
			foreach (var d in pendingDestroy.ToList())
				if (Time.time >= d.time - 1e-6f) {
					pendingDestroy.Remove(d);
					DestroyNow(d.obj);
				}
			if (pendingSceneLoad != null) {
				Action load = pendingSceneLoad;
				pendingSceneLoad = null;
				load();
			}
		}

		internal static void Reset() {
			foreach (GameObject r in roots.ToArray()) DestroyNow(r);
			roots.Clear();
			pendingDestroy.Clear();
			pendingSceneLoad = null;
			fixedAccumulator = 0;
		}
	}

	public static class Time {
		static float dt;
		public static float deltaTime { get => Engine.inFixed ? fixedDeltaTime * 1f : dt; internal set => dt = value; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static float time { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
		internal static void Reset() { dt = 0; time = fixedTime = unscaledTime = unscaledDeltaTime = 0; frameCount = 0; timeScale = 1; fixedDeltaTime = 0.02f; }
	}

	public enum KeyCode { None, Escape, F3, F4, H, L, M, Return }

	public static class Input {
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		internal static readonly HashSet<int> mouseDown = new HashSet<int>();
		public static Vector3 mousePosition { get; internal set; }
		public static bool GetKeyDown(KeyCode k) => down.Contains(k);
		public static bool GetMouseButtonDown(int b) => mouseDown.Contains(b);
		internal static void EndFrame() { down.Clear(); mouseDown.Clear(); }
	}

	public enum CursorLockMode { None, Locked }
	public static class Cursor {
		public static CursorLockMode lockState { get; set; }
		public static bool visible { get; set; } = true;
	}

	public static class Application {
		/// <summary>
		/// This is a fixed folder under the system temp path, whereas Unity's path depends on the
		/// platform and the project's company and product names.
		/// </summary>
		public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "standins-data");
		public static int targetFrameRate { get; set; } = -1;
		public static bool isQuitting { get; internal set; }
		/// <summary>
		/// This only sets isQuitting, whereas Unity's Quit shuts the player down.
		/// </summary>
		public static void Quit() => isQuitting = true;
	}

	public static class PlayerPrefs {
		/// <summary>
		/// Values live in this dictionary only while the process runs, whereas Unity's PlayerPrefs
		/// are written to disk and persist between runs.
		/// </summary>
		internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public static void SetInt(string key, int v) => values[key] = v;
		public static int GetInt(string key, int def = 0) => values.TryGetValue(key, out object v) ? (int)v : def;
	}

	public static class JsonUtility {
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
		/// <summary>
		/// With IncludeFields, System.Text.Json reads and writes public fields and public
		/// properties but no private [SerializeField] fields, whereas Unity's JsonUtility handles
		/// public and [SerializeField] fields and no properties.
		/// </summary>
		public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
		/// <summary>Unreadable JSON throws ArgumentException, as Unity's does.</summary>
		public static T FromJson<T>(string json) {
			try {
				return JsonSerializer.Deserialize<T>(json, options);
			}
			catch (JsonException e) {
				throw new ArgumentException("JSON parse error: " + e.Message);
			}
		}
	}

	public class TextAsset : Object {
		public TextAsset() { }
		public TextAsset(string text) { this.text = text; }
		public string text { get; set; } = "";
	}

	public static class Resources {
		internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		/// <summary>
		/// This finds only objects the host put in registered under that exact path, whereas Unity
		/// loads assets from the project's Resources folders.
		/// </summary>
		public static Object Load(string path) => registered.TryGetValue(path, out Object o) ? o : null;
		public static T Load<T>(string path) where T : Object => Load(path) as T ?? (Load(path) as GameObject)?.GetComponent<T>();
	}
}

namespace UnityEngine.SceneManagement {
	public struct Scene {
		public int buildIndex { get; internal set; }
		public string name { get; internal set; }
	}

	public static class SceneManager {
		internal static readonly List<(string name, Action build)> buildList = new List<(string, Action)>();
		static Scene active = new Scene { buildIndex = 0, name = "" };
		public static Scene GetActiveScene() => active;
		public static void LoadScene(int index) => Engine.pendingSceneLoad = () => Load(index);
		/// <summary>
		/// The whole load runs at the end of the current frame and only then sets isDone, whereas
		/// Unity loads in the background across later frames.
		/// </summary>
		public static AsyncOperation LoadSceneAsync(int index) {
			var op = new AsyncOperation();
			Engine.pendingSceneLoad = () => { Load(index); op.isDone = true; };
			return op;
		}
		/// <summary>Destroys what is not DontDestroyOnLoad and builds the scene at that index.</summary>
		internal static void Load(int index) {
			// An index outside the build list throws from inside Engine.EndOfFrame, whereas Unity
			// logs an error and loads nothing.
			if (index < 0 || index >= buildList.Count) throw new ArgumentException("Scene index " + index + " is not in the build list.");
			foreach (GameObject r in Engine.roots.ToArray()) if (!r.dontDestroy) Engine.DestroyNow(r);
			active = new Scene { buildIndex = index, name = buildList[index].name };
			buildList[index].build?.Invoke();
		}
		internal static void Reset() { buildList.Clear(); active = new Scene { buildIndex = 0, name = "" }; }
	}
}

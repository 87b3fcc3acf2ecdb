// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform), written for this project: no Unity code. The engine's frame loop is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	/// <summary>
	/// Only RequireReceiver exists here, and GameObject.SendMessage does not pass its options on,
	/// unlike Unity, which also has DontRequireReceiver and reports an error under RequireReceiver
	/// when no component has the method.
	/// </summary>
	public enum SendMessageOptions { RequireReceiver }
	public enum Space { World, Self }

	public class Object {
		/// <summary>
		/// A destroyed object only compares equal to null here, and its members keep working,
		/// whereas Unity throws MissingReferenceException when most members of a destroyed object
		/// are used.
		/// </summary>
		internal bool destroyed;
		static int nextId;
		readonly int id = ++nextId;
		string objName = "";
		public virtual string name { get => objName; set => objName = value; }
		public int GetInstanceID() => id;
		public override string ToString() => name + " (" + GetType().Name + ")";
		public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
		public override int GetHashCode() => id;

		public static bool operator ==(Object a, Object b) {
			bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) {
			if (obj is null) return;
			Engine.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object obj) {
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.dontDestroy = true;
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, position, rotation, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Clone(original, position, rotation, parent);

		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object {
			var list = new List<T>();
			foreach (GameObject go in Engine.SceneObjects())
				if (go.activeInHierarchy) {
					if (go is T g) list.Add(g);
					foreach (Component c in go.components) if (c is T t) list.Add(t);
				}
			return list.ToArray();
		}
	}

	public class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, dontDestroy, isAsset;
		/// <summary>
		/// Any string is taken as a tag here, unlike Unity, which throws when a tag that is not
		/// defined in the project is assigned.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] types) : this(name, false) {
			foreach (Type t in types) AddComponent(t);
		}
		internal GameObject(string name, bool asset) {
			this.name = name;
			isAsset = asset;
			var t = new Transform();
			t.gameObject = t.go = this;
			components.Add(t);
			if (!asset) Engine.roots.Add(this);
		}

		public Transform transform => (Transform)components[0];
		public bool activeSelf => active;
		public bool activeInHierarchy => !destroyed && active && !isAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value) {
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			bool now = activeInHierarchy;
			if (!was && now) Engine.Activate(this);
			else if (was && !now) Engine.Deactivate(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) {
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) == null) AddComponent(r.type);
			var c = (Component)Activator.CreateInstance(type, true);
			Engine.InitSerialized(c);
			c.gameObject = this;
			components.Add(c);
			if (activeInHierarchy) Engine.Awaken(c);
			return c;
		}

		public T GetComponent<T>() => transform.GetComponent<T>();
		public Component GetComponent(Type t) => transform.GetComponent(t);
		public T[] GetComponents<T>() => transform.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => transform.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);
		public bool CompareTag(string t) => tag == t;
		public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Engine.SendMessage(this, method, value);

		public static GameObject Find(string name) {
			if (name.Contains("/")) {
				string[] parts = name.Trim('/').Split('/');
				foreach (GameObject r in Engine.roots.ToArray())
					if (r.activeInHierarchy && r.name == parts[0]) {
						Transform t = r.transform.Find(string.Join("/", parts.Skip(1)));
						if (parts.Length == 1) return r;
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			return Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
		}
		public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
		public static GameObject[] FindGameObjectsWithTag(string tag) =>
			Engine.SceneObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
	}

	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject { get => go; internal set => go = value; }
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public string tag { get => go.tag; set => go.tag = value; }

		public T GetComponent<T>() {
			foreach (Component c in go.components) if (c is T t && !c.destroyed) return t;
			return default;
		}
		public Component GetComponent(Type type) => go.components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		public T[] GetComponents<T>() => go.components.Where(c => !c.destroyed).OfType<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			var list = new List<T>();
			Collect(transform, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(Transform t, bool inactive, List<T> list) {
			if (!inactive && !t.gameObject.activeInHierarchy && !t.gameObject.isAsset) return;
			foreach (Component c in t.gameObject.components) if (c is T x && !c.destroyed) list.Add(x);
			foreach (Transform child in t.children.ToArray()) Collect(child, inactive, list);
		}
		public T GetComponentInParent<T>() {
			for (Transform t = transform; t != null; t = t.parent)
				if (t.gameObject.activeInHierarchy || t.gameObject.isAsset) {
					T c = t.GetComponent<T>();
					if (c != null) return c;
				}
			return default;
		}
	}

	public class Behaviour : Component {
		bool isEnabled = true;
		public bool enabled {
			get => isEnabled;
			set {
				if (isEnabled == value) return;
				isEnabled = value;
				if (go != null && go.activeInHierarchy && awoken) {
					if (value) Engine.Call(this, "OnEnable");
					else Engine.Call(this, "OnDisable");
				}
			}
		}
		internal bool awoken, started;
		public bool isActiveAndEnabled => enabled && go != null && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour {
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		/// <summary>
		/// Starts the routine even when the object is inactive, unlike Unity, which refuses and
		/// logs an error for a coroutine on an inactive game object.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine) {
			var co = new Coroutine(this, routine);
			coroutines.Add(co);
			co.Step();
			return co;
		}
		public void StopCoroutine(IEnumerator routine) { foreach (var co in coroutines.ToArray()) if (co.routine == routine) co.Stop(); }
		public void StopAllCoroutines() { foreach (var co in coroutines.ToArray()) co.Stop(); }
		public static void print(object message) => Debug.Log(message);
	}

	public class Transform : Component, IEnumerable {
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		public Vector3 localPosition { get => localPos; set => localPos = value; }
		public Quaternion localRotation { get => localRot; set => localRot = value; }
		public Vector3 localScale { get => localScl; set => localScl = value; }
		public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }
		public Transform parent { get => parentT; set => SetParent(value, true); }
		public Transform root => parentT == null ? this : parentT.root;
		public int childCount => children.Count;
		public Transform GetChild(int i) => children[i];
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

		public Vector3 lossyScale => parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);
		public Vector3 position {
			get => parentT == null ? localPos : parentT.TransformPoint(localPos);
			set => localPos = parentT == null ? value : parentT.InverseTransformPoint(value);
		}
		public Quaternion rotation {
			get => parentT == null ? localRot : parentT.rotation * localRot;
			set => localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
		public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays) {
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scl = lossyScale;
			bool wasRoot = parentT == null;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			if (wasRoot && p != null) Engine.roots.Remove(gameObject);
			if (!wasRoot && p == null && !gameObject.isAsset) Engine.roots.Add(gameObject);
			if (worldPositionStays) {
				position = pos; rotation = rot;
				localScale = p == null ? scl : Div(scl, p.lossyScale);
			}
		}
		static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x != 0 ? a.x / b.x : 0, b.y != 0 ? a.y / b.y : 0, b.z != 0 ? a.z / b.z : 0);
		public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }

		public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
		public Vector3 InverseTransformPoint(Vector3 p) => Div(Quaternion.Inverse(rotation) * (p - position), lossyScale);
		public Vector3 TransformDirection(Vector3 d) => rotation * d;

		public void Translate(Vector3 t, Space space) => position += space == Space.Self ? TransformDirection(t) : t;
		public void Rotate(Vector3 euler) => Rotate(euler, Space.Self);
		public void Rotate(Vector3 euler, Space space) {
			Quaternion q = Quaternion.Euler(euler);
			if (space == Space.Self) localRotation = localRotation * q;
			else rotation = q * rotation;
		}

		public Transform Find(string n) {
			Transform t = this;
			foreach (string part in n.Split('/')) {
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
	}

	public class YieldInstruction { }
	/// <summary>
	/// Derives from YieldInstruction here, and Coroutine.Ready reads keepWaiting. Unity's
	/// CustomYieldInstruction instead implements IEnumerator, though its wait also ends once
	/// keepWaiting turns false.
	/// </summary>
	public class CustomYieldInstruction : YieldInstruction {
		public virtual bool keepWaiting => false;
	}
	public class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class WaitForSecondsRealtime : YieldInstruction {
		internal float seconds;
		public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
	}
	public class WaitForFixedUpdate : YieldInstruction { }
	public class WaitForEndOfFrame : YieldInstruction { }
	public class AsyncOperation : YieldInstruction {
		public bool isDone { get; internal set; }
	}

	/// <summary>A running coroutine; resumed by the engine at the point its last yield asks for.</summary>
	public sealed class Coroutine : YieldInstruction {
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingOn;
		internal float resumeAt;
		internal bool done;
		int yieldedFrame = -1;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
			this.owner = owner; this.routine = routine;
			stack.Push(routine);
		}
		internal void Stop() { done = true; owner.coroutines.Remove(this); }

		/// <summary>Is this coroutine waiting for the given phase ("update", "fixed", "end")?</summary>
		internal bool Ready(string phase) {
			switch (waitingOn) {
				case null: return phase == "update" && yieldedFrame != Time.frameCount; // yield null: the next frame
				case WaitForFixedUpdate _: return phase == "fixed";
				case WaitForEndOfFrame _: return phase == "end";
				case WaitForSeconds _: return phase == "update" && Time.time >= resumeAt;
				case WaitForSecondsRealtime _: return phase == "update" && Time.unscaledTime >= resumeAt;
				case Coroutine c: return phase == "update" && c.done;
				case AsyncOperation a: return phase == "update" && a.isDone;
				case CustomYieldInstruction c: return phase == "update" && !c.keepWaiting;
				default: return phase == "update" && yieldedFrame != Time.frameCount;
			}
		}

		internal void Step() {
			while (!done) {
				IEnumerator top = stack.Peek();
				if (!top.MoveNext()) {
					stack.Pop();
					if (stack.Count == 0) { Stop(); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				waitingOn = y;
				yieldedFrame = Time.frameCount;
				if (y is WaitForSeconds ws) resumeAt = Time.time + ws.seconds;
				if (y is WaitForSecondsRealtime wr) resumeAt = Time.unscaledTime + wr.seconds;
				return;
			}
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute {
		internal readonly Type type;
		public RequireComponent(Type t) { type = t; }
	}

	/// <summary>
	/// All three levels go into one list with no mark of their kind, and nothing is printed, unlike
	/// Unity, which writes each to its console and log with its type.
	/// </summary>
	public static class Debug {
		public static readonly List<string> Lines = new List<string>();
		public static void Log(object message) => Lines.Add(message?.ToString());
		public static void LogWarning(object message) => Lines.Add(message?.ToString());
		public static void LogError(object message) => Lines.Add(message?.ToString());
	}
}

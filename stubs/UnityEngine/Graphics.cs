// Stand-in for Unity's graphics types (cameras, lights, renderers, materials, particles, screen, quality, displays, render pipeline), written for this project: no Unity code.
using System.Collections.Generic;

namespace UnityEngine {
	public class Camera : Behaviour {
		/// <summary>The first enabled Camera on an active object tagged "MainCamera".</summary>
		public static Camera main {
			get {
				foreach (GameObject go in Engine.SceneObjects())
					if (go.activeInHierarchy && go.tag == "MainCamera")
						foreach (Component c in go.components)
							if (c is Camera cam && !cam.destroyed && cam.enabled) return cam;
				return null;
			}
		}
		public float aspect => Screen.height == 0 ? 1f : (float)Screen.width / Screen.height;
	}

	public class Light : Behaviour {
		public float intensity { get; set; } = 1f;
	}

	public static class RenderSettings {
		public static Color fogColor { get; set; }
		public static float fogDensity { get; set; }
		public static Material skybox { get; set; }
		internal static void Reset() {
			fogColor = Color.gray;
			fogDensity = 0.01f;
			skybox = new Material { name = "Default-Skybox" };
		}
		static RenderSettings() => Reset();
	}

	public class Material : Object {
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Material() { }
		public void SetColor(string name, Color value) => colors[name] = value;
		public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : default;
	}

	public class Shader : Object {
		static readonly Dictionary<string, Vector4> globalVectors = new Dictionary<string, Vector4>();
		public static void SetGlobalVector(string name, Vector4 value) => globalVectors[name] = value;
		internal static void Reset() => globalVectors.Clear();
	}

	public class Texture : Object { }
	public class Texture2D : Texture { }

	public class Renderer : Component {
		public bool enabled { get; set; } = true;
		/// <summary>
		/// This returns the stored material itself, which is null until set, whereas Unity's getter
		/// returns a per-renderer copy of the shared material, made on first access.
		/// </summary>
		public Material material { get; set; }
	}
	public class MeshRenderer : Renderer { }
	public class TrailRenderer : Renderer {
		readonly List<Vector3> positions = new List<Vector3>();
		public bool emitting { get; set; } = true;
		public float time { get; set; } = 5f;
		public void AddPosition(Vector3 position) => positions.Add(position);
	}

	public class Cloth : Component {
		public bool enabled { get; set; } = true;
	}

	public class TextMesh : Component { }

	/// <summary>Plays from the start each time its object is enabled; unless it loops, it stops after its
	/// duration, and with the Callback stop action sends OnParticleSystemStopped to its object's scripts.
	/// A Behaviour here only so that the frame loop runs it.</summary>
	public class ParticleSystem : Behaviour {
		bool emissionEnabled = true;
		float rate = 10f;
		bool loop = true, playing;
		float duration = 5f, played;
		ParticleSystemStopAction stopAction;
		public EmissionModule emission => new EmissionModule(this);
		public MainModule main => new MainModule(this);

		void OnEnable() => (playing, played) = (true, 0f);
		void Update() {
			if (!playing || loop) return;
			played += Time.deltaTime;
			// The system stops as soon as the duration has passed, whereas Unity waits until the
			// last particle has died before it stops and sends the callback.
			if (played < duration) return;
			playing = false;
			if (stopAction == ParticleSystemStopAction.Callback) gameObject.SendMessage("OnParticleSystemStopped");
		}

		public struct MainModule {
			readonly ParticleSystem system;
			internal MainModule(ParticleSystem system) { this.system = system; }
			public float duration { get => system.duration; set => system.duration = value; }
			public bool loop { get => system.loop; set => system.loop = value; }
			public ParticleSystemStopAction stopAction { get => system.stopAction; set => system.stopAction = value; }
		}

		/// <summary>A view on the owning system: setters write through to it, as in Unity.</summary>
		public struct EmissionModule {
			readonly ParticleSystem system;
			internal EmissionModule(ParticleSystem system) { this.system = system; }
			public bool enabled { get => system.emissionEnabled; set => system.emissionEnabled = value; }
			public MinMaxCurve rateOverTime { get => system.rate; set => system.rate = value.constant; }
		}
		public struct MinMaxCurve {
			public float constant { get; set; }
			public MinMaxCurve(float constant) { this.constant = constant; }
			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
		}
	}

	public enum ParticleSystemStopAction { None, Callback }

	public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, Windowed }

	public static class Screen {
		static bool full;
		static FullScreenMode mode;
		public static int width { get; private set; }
		public static int height { get; private set; }
		public static bool fullScreen {
			get => full;
			set { full = value; mode = value ? (mode == FullScreenMode.Windowed ? FullScreenMode.FullScreenWindow : mode) : FullScreenMode.Windowed; }
		}
		public static FullScreenMode fullScreenMode {
			get => mode;
			set { mode = value; full = value != FullScreenMode.Windowed; }
		}
		public static void SetResolution(int width, int height, bool fullscreen) {
			// Width and height change at once, whereas Unity applies a resolution change only
			// after the current frame has finished.
			Screen.width = width; Screen.height = height;
			fullScreen = fullscreen;
		}
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) => SetResolution(width, height, fullscreen);
		internal static void Reset() { width = 1280; height = 720; full = false; mode = FullScreenMode.Windowed; }
		static Screen() => Reset();
	}

	public static class QualitySettings {
		public static int vSyncCount { get; set; } = 1;
		public static int antiAliasing { get; set; }
		public static int masterTextureLimit { get; set; }
		internal static void Reset() { vSyncCount = 1; antiAliasing = 0; masterTextureLimit = 0; }
	}

	public class Display {
		/// <summary>
		/// There is always one 1920 by 1080 display unless the host replaces the array, whereas
		/// Unity lists the monitors that are actually connected.
		/// </summary>
		public static Display[] displays { get; internal set; } = { new Display(1920, 1080) };
		public int systemWidth { get; }
		public int systemHeight { get; }
		internal Display(int width, int height) { systemWidth = width; systemHeight = height; }
		internal static void Reset() => displays = new[] { new Display(1920, 1080) };
	}
}

namespace UnityEngine.Rendering {
	public abstract class RenderPipelineAsset : Object { }

	public static class GraphicsSettings {
		/// <summary>
		/// This starts as a Lightweight pipeline asset, whereas in Unity it is null unless a render
		/// pipeline asset is assigned in the project settings.
		/// </summary>
		public static RenderPipelineAsset renderPipelineAsset { get; set; } = new LWRP.LightweightRenderPipelineAsset();
		internal static void Reset() => renderPipelineAsset = new LWRP.LightweightRenderPipelineAsset();
	}
}

namespace UnityEngine.Rendering.LWRP {
	public class LightweightRenderPipelineAsset : RenderPipelineAsset {
		public int msaaSampleCount { get; set; } = 1;
	}
}

namespace UnityEngine.XR {
	// Only `using UnityEngine.XR;` is needed: this keeps the namespace in existence.
	internal static class XRStandIn { }
}

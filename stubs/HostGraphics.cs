// The host's part for the graphics/audio stand-ins (not a Unity API): the connected displays, and their reset.
using UnityEngine;

namespace StandIns {
	public static partial class Host {
		/// <summary>Sets the connected displays (Display.displays) by their native sizes.</summary>
		public static void SetDisplays(params (int width, int height)[] sizes) {
			var list = new Display[sizes.Length];
			for (int i = 0; i < sizes.Length; i++) list[i] = new Display(sizes[i].width, sizes[i].height);
			Display.displays = list;
		}

		/// <summary>Back to the start state: 1280×720 window, one 1920×1080 display, default quality, fog and pipeline asset.</summary>
		internal static void ResetGraphics() {
			Screen.Reset();
			QualitySettings.Reset();
			Display.Reset();
			RenderSettings.Reset();
			Shader.Reset();
			UnityEngine.Rendering.GraphicsSettings.Reset();
		}
	}
}

// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin, Font, TextAnchor), written for
// this project: no Unity code. Nothing is drawn; the text of each label is recorded for the host to read.
using System.Collections.Generic;

namespace UnityEngine {
	public enum TextAnchor { UpperRight, MiddleLeft }

	public class Font : Object { }

	public class GUIStyleState {
		public Color textColor { get; set; }
		public Texture2D background { get; set; }
		internal GUIStyleState Copy() => new GUIStyleState { textColor = textColor, background = background };
	}

	public sealed class GUIStyle {
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) {
			normal = other.normal.Copy(); focused = other.focused.Copy(); hover = other.hover.Copy();
			alignment = other.alignment; fontSize = other.fontSize; wordWrap = other.wordWrap;
			richText = other.richText; font = other.font;
		}
		public GUIStyleState normal { get; } = new GUIStyleState();
		public GUIStyleState focused { get; } = new GUIStyleState();
		public GUIStyleState hover { get; } = new GUIStyleState();
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
		public bool wordWrap { get; set; }
		public bool richText { get; set; }
		public Font font { get; set; }
	}

	public sealed class GUISkin : Object {
		public GUIStyle textField { get; } = new GUIStyle();
	}

	public sealed class GUILayoutOption {
		internal GUILayoutOption() { }
	}

	public static class GUI {
		// The labels drawn by the current (or last) OnGUI pass, in order; the engine clears it before each pass.
		internal static readonly List<string> Drawn = new List<string>();
		public static GUISkin skin { get; } = new GUISkin();
		public static void Label(Rect position, string text, GUIStyle style) => Drawn.Add(text);
		public static void SetNextControlName(string name) { }
	}

	public static class GUILayout {
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Drawn.Add(text);
		public static GUILayoutOption Width(float width) => new GUILayoutOption();
	}
}

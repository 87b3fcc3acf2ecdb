// Stand-in for TextMeshPro's text component, written for this project: no TextMeshPro code. It keeps its text.
namespace TMPro {
	public class TextMeshPro : UnityEngine.UI.Graphic {
		string value = "";
		public string text { get => value; set => this.value = value ?? ""; }
	}
}

// The host's part for the UI (not a Unity API): hover and submit UI items as Unity's input module would.
using UnityEngine;
using UnityEngine.EventSystems;

namespace StandIns {
	public static partial class Host {
		static GameObject hovered;
		/// <summary>Moves the pointer onto a UI object (null: off every object): exit, then enter events.</summary>
		public static void Hover(GameObject target) {
			if (hovered == target) return;
			var data = new PointerEventData(EventSystem.current);
			if (hovered != null) foreach (var h in Handlers<IPointerExitHandler>(hovered)) h.OnPointerExit(data);
			hovered = target;
			if (target != null) foreach (var h in Handlers<IPointerEnterHandler>(target)) h.OnPointerEnter(data);
		}
		/// <summary>The submit button: sends OnSubmit to the selected object (a Button then clicks).</summary>
		public static void Submit() {
			GameObject selected = EventSystem.current == null ? null : EventSystem.current.currentSelectedGameObject;
			if (selected == null) return;
			var data = new BaseEventData(EventSystem.current);
			foreach (var h in Handlers<ISubmitHandler>(selected)) h.OnSubmit(data);
		}
		static T[] Handlers<T>(GameObject go) => EventSystem.Handlers<T>(go);
	}
}

// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events, RectTransform),
// written for this project: no Unity code. Components keep what the game sets; the EventSystem sends
// select/deselect events to the handlers on the objects it selects.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine {
	// A UI object's rectangle, added beside the GameObject's Transform (UI components add one in Awake when
	// it is missing). Its positions are those of the object's Transform; anchors are taken to sit at the
	// parent's pivot, so anchoredPosition is the local x and y.
	public class RectTransform : Transform {
		public new Vector3 localPosition { get => transform.localPosition; set => transform.localPosition = value; }
		public Vector2 anchoredPosition {
			get => transform.localPosition;
			set => transform.localPosition = new Vector3(value.x, value.y, transform.localPosition.z);
		}
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		// In the object's own space: the pivot is the origin.
		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

		internal static void Ensure(GameObject go) {
			if (go.GetComponent<RectTransform>() == null) go.AddComponent<RectTransform>();
		}
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent {
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
	}

	public class UnityEvent<T0> {
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => listeners.Add(call);
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0); }
	}
}

namespace UnityEngine.EventSystems {
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

	public class BaseEventData {
		public BaseEventData(EventSystem eventSystem) { }
	}
	public class PointerEventData : BaseEventData {
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public class UIBehaviour : MonoBehaviour { }

	public class EventSystem : UIBehaviour {
		// Enabled event systems, oldest first; as in Unity the first one is current.
		static readonly List<EventSystem> systems = new List<EventSystem>();
		public static EventSystem current => systems.Count > 0 ? systems[0] : null;

		GameObject selected;
		bool selecting;
		public GameObject currentSelectedGameObject => selected;

		// Deselects the old object and selects the new one, sending OnDeselect and OnSelect to their handlers.
		public void SetSelectedGameObject(GameObject selected) {
			if (selecting || selected == this.selected) return;
			selecting = true;
			try {
				var data = new BaseEventData(this);
				GameObject old = this.selected;
				if (old != null) foreach (IDeselectHandler h in Handlers<IDeselectHandler>(old)) h.OnDeselect(data);
				this.selected = selected;
				if (selected != null) foreach (ISelectHandler h in Handlers<ISelectHandler>(selected)) h.OnSelect(data);
			}
			finally { selecting = false; }
		}

		// The components of an object that take an event: enabled behaviours on an active object, in order.
		internal static T[] Handlers<T>(GameObject go) =>
			go.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();

		void OnEnable() { systems.Remove(this); systems.Add(this); }
		void OnDisable() => systems.Remove(this);
	}
}

namespace UnityEngine.UI {
	using UnityEngine.Events;

	public class Graphic : UIBehaviour {
		public Color color { get; set; } = Color.white;
		void Awake() => RectTransform.Ensure(gameObject);
	}

	public class Text : Graphic {
		string value = "";
		public string text { get => value; set => this.value = value ?? ""; }
	}

	public class Image : Graphic { }

	public class Selectable : UIBehaviour {
		void Awake() => RectTransform.Ensure(gameObject);
		// Makes this the current EventSystem's selection (nothing happens without an EventSystem).
		public void Select() {
			if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
		}
	}

	public class Button : Selectable, ISubmitHandler {
		public class ButtonClickedEvent : UnityEvent { }
		// Listeners belong to this button: an Instantiate'd copy starts with none.
		readonly ButtonClickedEvent clicked = new ButtonClickedEvent();
		public ButtonClickedEvent onClick => clicked;
		public void OnSubmit(BaseEventData eventData) { if (isActiveAndEnabled) clicked.Invoke(); }
	}

	public class Slider : Selectable {
		public class SliderEvent : UnityEvent<float> { }
		readonly SliderEvent changed = new SliderEvent();
		float current, min, max = 1f;
		bool whole;

		public SliderEvent onValueChanged => changed;
		public float maxValue { get => max; set { if (max != value) { max = value; Set(current); } } }
		public bool wholeNumbers { get => whole; set { if (whole != value) { whole = value; Set(current); } } }
		// Clamped to [minValue, maxValue] and rounded when wholeNumbers; onValueChanged fires only on a change.
		public float value { get => current; set => Set(value); }

		void Set(float input) {
			float v = Mathf.Clamp(input, min, max);
			if (whole) v = Mathf.Round(v);
			if (v == current) return;
			current = v;
			changed.Invoke(v);
		}
	}

	public class InputField : Selectable {
		string value = "";
		public string text { get => value; set => this.value = value ?? ""; }
	}

	public class ScrollRect : UIBehaviour {
		void Awake() => RectTransform.Ensure(gameObject);
		public RectTransform content { get; set; }
	}
}

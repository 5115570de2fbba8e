// Stand-in for the Unity engine: UI components, events and the event system (nothing is drawn).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI {
	public class Graphic : MonoBehaviour {
		public Color color = Color.white;
	}

	public class Text : Graphic {
		public string text = "";
	}

	public class Image : Graphic {
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	// setting a new value fires onValueChanged
	public class Slider : MonoBehaviour {
		float v;
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();
		public float value {
			get { return v; }
			// Unlike Unity's Slider, which clamps a new value to minValue..maxValue (0 to 1 by
			// default) before comparing and firing, this stub takes any float.
			set { if (v != value) { v = value; onValueChanged.Invoke(value); } }
		}
	}

	public class Toggle : MonoBehaviour {
		bool v;
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
		public bool isOn {
			get { return v; }
			set { if (v != value) { v = value; onValueChanged.Invoke(value); } }
		}
	}

	public class Scrollbar : MonoBehaviour {
		public float value;
	}

	public class LayoutGroup : MonoBehaviour { }

	public static class LayoutRebuilder {
		public static void MarkLayoutForRebuild(RectTransform rect) { }
	}

	public class Button : MonoBehaviour {
		public UnityEvent onClick = new UnityEvent();
		public bool interactable = true;
	}
}

namespace UnityEngine.Events {
	public class UnityEvent {
		Action a;
		public void AddListener(Action call) { a += call; }
		public void Invoke() { if (a != null) a(); }
	}

	public class UnityEvent<T0> {
		Action<T0> a;
		public void AddListener(Action<T0> call) { a += call; }
		public void Invoke(T0 arg0) { if (a != null) a(arg0); }
	}
}

namespace UnityEngine.EventSystems {
	public class EventSystem : MonoBehaviour {
		public int pixelDragThreshold = 10;
	}

	public interface IPointerDownHandler {
		void OnPointerDown(PointerEventData eventData);
	}

	public class PointerEventData { }
}

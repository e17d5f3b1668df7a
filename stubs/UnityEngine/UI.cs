// Stand-in for the Unity engine (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events; CanvasGroup in UnityEngine): UI components keeping their state, with no layout or drawing.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine {
	public class CanvasGroup : Behaviour {
		float a = 1f;
		public float alpha { get => a; set => a = Mathf.Clamp01(value); }
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable] public class UnityEvent<T0> {
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => calls.Add(call);
		public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
	}
}

namespace UnityEngine.UI {
	public class Graphic : Behaviour {
		public Color color = Color.white;
		public RectTransform rectTransform => transform as RectTransform;
	}

	public class Image : Graphic {
		float fill = 1f;
		public Sprite sprite;
		public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
	}

	public class RawImage : Graphic {
		public Texture texture;
	}

	public class Selectable : Behaviour {
		public bool interactable = true;
		public Image image => GetComponent<Image>();
	}

	/// <summary>
	/// Unity's Button has an onClick event; this stub has none.
	/// </summary>
	public class Button : Selectable { }

	public class Slider : Selectable {
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		float min, max = 1f, val;
		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue { get => min; set { min = value; Set(val); } }
		public float maxValue { get => max; set { max = value; Set(val); } }
		public float value { get => val; set => Set(value); }
		// The value stays within [minValue, maxValue]; listeners hear of each change.
		void Set(float v) {
			v = Mathf.Clamp(v, min, max);
			if (v == val) return;
			val = v;
			onValueChanged.Invoke(v);
		}
	}
}

namespace UnityEngine.EventSystems {
	public class EventSystem : MonoBehaviour {
		public static EventSystem current {
			get {
				foreach (var go in Host.AllObjects)
					if (go.activeInHierarchy)
						foreach (var e in go.GetComponents<EventSystem>()) if (e.enabled) return e;
				return null;
			}
		}
		// Only graphic raycasters over a laid-out canvas could find UI here, and no layout exists: the list comes back empty.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) => raycastResults.Clear();
	}

	public class PointerEventData {
		public Vector2 position;
		public PointerEventData(EventSystem eventSystem) { }
	}

	public struct RaycastResult { }
}

// Stand-in for LeanTween (global namespace, like the real one): tweens of position, anchored position, UI alpha and plain values,
// stepped on the engine's frame loop (Host.OnFrame) with Time.deltaTime and cleared by Host.Reset. Our own code.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType { linear, easeInQuad, easeOutBounce }

public class LTDescr {
	internal GameObject target;
	internal float time, delay, passed;
	internal Func<Action<float>> start;
	Action<float> apply;
	Func<float, float> ease = t => t;
	internal Action<float> onUpdate;
	Action onComplete;

	public LTDescr setEase(LeanTweenType type) { ease = LeanTween.Ease(type); return this; }
	public LTDescr setDelay(float delay) { this.delay = delay; return this; }
	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
	public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }

	// One frame: wait out the delay, take the start value on the first moving frame (as LeanTween does), then apply the eased fraction.
	// Returns true once the tween has finished or its object is gone.
	internal bool Step(float dt) {
		if (target == null) return true;
		if (delay > 0) { delay -= dt; return false; }
		apply ??= start();
		passed += dt;
		float t = time > 0 ? Mathf.Min(passed / time, 1f) : 1f;
		apply(ease(t));
		if (t < 1f) return false;
		onComplete?.Invoke();
		return true;
	}
}

public static class LeanTween {
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static LeanTween() {
		Host.OnFrame += () => { foreach (var d in tweens.ToArray()) if (d.Step(Time.deltaTime)) tweens.Remove(d); };
		Host.OnReset += tweens.Clear;
	}

	internal static Func<float, float> Ease(LeanTweenType type) => type switch {
		LeanTweenType.easeInQuad => t => t * t,
		LeanTweenType.easeOutBounce => t =>
			t < 1 / 2.75f ? 7.5625f * t * t :
			t < 2 / 2.75f ? 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f :
			t < 2.5f / 2.75f ? 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f :
			7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f,
		_ => t => t
	};

	static LTDescr Add(GameObject target, float time, Func<Action<float>> start) {
		var d = new LTDescr { target = target, time = time, start = start };
		tweens.Add(d);
		return d;
	}
	static float Lerp(float a, float b, float e) => a + (b - a) * e;
	static Vector3 Lerp(Vector3 a, Vector3 b, float e) => a + (b - a) * e;

	public static LTDescr moveX(GameObject go, float to, float time) => Add(go, time, () => {
		var t = go.transform; float from = t.position.x;
		return e => { var p = t.position; p.x = Lerp(from, to, e); t.position = p; };
	});
	public static LTDescr moveY(GameObject go, float to, float time) => Add(go, time, () => {
		var t = go.transform; float from = t.position.y;
		return e => { var p = t.position; p.y = Lerp(from, to, e); t.position = p; };
	});
	public static LTDescr moveZ(GameObject go, float to, float time) => Add(go, time, () => {
		var t = go.transform; float from = t.position.z;
		return e => { var p = t.position; p.z = Lerp(from, to, e); t.position = p; };
	});
	public static LTDescr moveLocal(GameObject go, Vector3 to, float time) => Add(go, time, () => {
		var t = go.transform; var from = t.localPosition;
		return e => t.localPosition = Lerp(from, to, e);
	});
	public static LTDescr moveLocalY(GameObject go, float to, float time) => Add(go, time, () => {
		var t = go.transform; float from = t.localPosition.y;
		return e => { var p = t.localPosition; p.y = Lerp(from, to, e); t.localPosition = p; };
	});
	// A RectTransform moves by its anchored position.
	public static LTDescr move(RectTransform rect, Vector3 to, float time) => Add(rect.gameObject, time, () => {
		Vector3 from = rect.anchoredPosition;
		return e => rect.anchoredPosition = Lerp(from, to, e);
	});
	// The alpha of the Graphic on the RectTransform, or else of its CanvasGroup.
	public static LTDescr alpha(RectTransform rect, float to, float time) => Add(rect.gameObject, time, () => {
		var g = rect.GetComponent<Graphic>();
		if (g != null) { float from = g.color.a; return e => g.color.a = Lerp(from, to, e); }
		var cg = rect.GetComponent<CanvasGroup>();
		if (cg != null) { float from = cg.alpha; return e => cg.alpha = Lerp(from, to, e); }
		return e => { };
	});
	public static LTDescr value(GameObject go, float from, float to, float time) {
		LTDescr d = null;
		return d = Add(go, time, () => e => d.onUpdate?.Invoke(Lerp(from, to, e)));
	}
}

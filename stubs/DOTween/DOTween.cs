// Stand-in for DOTween and its Pro DOTweenAnimation: tweens that move values over time, run by one hidden object.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T> ();
	public delegate void DOSetter<in T> (T pNewValue);

	// The hidden, never-destroyed object whose Update advances every tween.
	class DOTweenRunner : MonoBehaviour
	{
		static DOTweenRunner runner;
		internal static readonly List<Tween> tweens = new List<Tween> ();

		internal static void Add (Tween t)
		{
			if (runner == null) {
				// The world was reset: the old tweens went with the old runner.
				tweens.Clear ();
				GameObject go = new GameObject ("[DOTween]");
				Object.DontDestroyOnLoad (go);
				runner = go.AddComponent<DOTweenRunner> ();
			}
			tweens.Add (t);
		}

		void Update ()
		{
			// Tweens made during this update start on the next one.
			for (int i = 0, n = tweens.Count; i < n; i++)
				if (tweens [i].active)
					tweens [i].Step (tweens [i].unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
			tweens.RemoveAll (t => !t.active);
		}
	}

	// A tween of one value of type T, read and written through a getter and a setter.
	class TweenerCore<T> : Tweener
	{
		internal DOGetter<T> getter;
		internal DOSetter<T> setter;
		internal T start, end;
		internal Func<T, T, float, T> lerp;

		internal override void Begin ()
		{
			if (!hasStart)
				start = getter ();
			hasStart = started = true;
			Measure ();
		}

		internal override void Apply (float t) { setter (lerp (start, end, t)); }
		/// <summary>
		/// In this stub the distance reads both ends as a Vector3, so only Vector3 tweens can use
		/// speed-based timing; DOTween also measures the distance of float tweens.
		/// </summary>
		internal override float Distance () { return (((Vector3)(object)end) - (Vector3)(object)start).magnitude; }

		internal override void Change (object newStart, object newEnd, float newDuration)
		{
			if (newStart != null) {
				start = (T)newStart;
				hasStart = true;
			}
			if (newEnd != null)
				end = (T)newEnd;
			if (newDuration > 0)
				duration = newDuration;
			if (started)
				Measure ();
			elapsed = 0;
			loop = 0;
			playing = true;
		}
	}
}

namespace DG.Tweening
{
	public delegate void TweenCallback ();
	public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad, OutQuart, Flash, InFlash, OutFlash, InOutFlash }
	public enum LoopType { Restart, Yoyo, Incremental }
	public enum ScrambleMode { Custom }

	public abstract class Tween
	{
		internal Object target;
		internal bool active = true, playing = true, started, hasStart, unscaled, speedBased, autoKill = true;
		internal float duration, runDuration, delay, elapsed, overshoot = 1.70158f, period;
		internal int loops = 1, loop;
		internal LoopType loopType;
		internal Ease ease;
		internal TweenCallback onComplete, onStepComplete;

		internal abstract void Begin ();
		internal abstract void Apply (float t);
		internal abstract float Distance ();

		// A tween whose target was destroyed dies quietly.
		internal bool Dead { get { return (object)target != null && target == null; } }

		// With SetSpeedBased the duration was a speed in units per second.
		internal void Measure () { runDuration = Mathf.Max (speedBased ? Distance () / duration : duration, 0.0001f); }

		internal void Step (float dt)
		{
			if (Dead) {
				active = false;
				return;
			}
			if (!playing)
				return;
			if (!started) {
				if ((delay -= dt) > 0)
					return;
				dt = -delay;
				Begin ();
			}
			elapsed += dt;
			while (elapsed >= runDuration) {
				if (loops >= 0 && loop + 1 >= loops) {
					Finish ();
					return;
				}
				elapsed -= runDuration;
				loop++;
				if (onStepComplete != null)
					onStepComplete ();
				if (!active || !playing)
					return;
			}
			Show ();
		}

		void Show ()
		{
			float x = elapsed / runDuration;
			if (loopType == LoopType.Yoyo && loop % 2 == 1)
				x = 1 - x;
			float e = Evaluate (ease, x);
			Apply (loopType == LoopType.Incremental ? loop + e : e);
		}

		internal void Finish ()
		{
			loop = loops - 1;
			elapsed = runDuration;
			Show ();
			loop = loops;
			if (autoKill)
				active = false;
			else
				playing = false;
			if (onStepComplete != null)
				onStepComplete ();
			if (onComplete != null)
				onComplete ();
		}

		float Evaluate (Ease e, float x)
		{
			switch (e) {
			case Ease.Linear: return x;
			case Ease.InQuad: return x * x;
			case Ease.InOutQuad: return x < 0.5f ? 2 * x * x : 1 - 2 * (1 - x) * (1 - x);
			case Ease.OutQuart: return 1 - (1 - x) * (1 - x) * (1 - x) * (1 - x);
			case Ease.Flash: case Ease.InFlash: case Ease.OutFlash: case Ease.InOutFlash:
				// overshoot flashes, each a run from one end to the other; an even number ends where it began.
				// period in -1..1: above 0 the flashes weaken with time, below 0 they start weak and grow.
				int n = Math.Max (1, Mathf.RoundToInt (overshoot)), k = Math.Min ((int)(x * n), n - 1);
				float f = x * n - k;
				f = Evaluate (e == Ease.InFlash ? Ease.InQuad : e == Ease.OutFlash ? Ease.OutQuad : e == Ease.InOutFlash ? Ease.InOutQuad : Ease.Linear, f);
				float w = k % 2 == 0 ? f : 1 - f, rest = n % 2, amp = Mathf.Clamp01 (period >= 0 ? 1 - period * x : 1 + period * (1 - x));
				return rest + (w - rest) * amp;
			default: return 1 - (1 - x) * (1 - x); // OutQuad, the default ease
			}
		}
	}

	public abstract class Tweener : Tween
	{
		internal abstract void Change (object newStart, object newEnd, float newDuration);
	}

	public static class DOTween
	{
		public static Tweener To (DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Make (getter, setter, endValue, duration, null);
		}

		public static Tweener To (DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return Make (getter, setter, endValue, duration, null);
		}

		static float Lerp (float a, float b, float t) { return a + (b - a) * t; }

		internal static Tweener Make (DOGetter<float> g, DOSetter<float> s, float end, float duration, Object target)
		{
			return Make (g, s, end, duration, target, Lerp);
		}

		internal static Tweener Make (DOGetter<Color> g, DOSetter<Color> s, Color end, float duration, Object target)
		{
			return Make (g, s, end, duration, target, (a, b, t) => new Color (Lerp (a.r, b.r, t), Lerp (a.g, b.g, t), Lerp (a.b, b.b, t), Lerp (a.a, b.a, t)));
		}

		internal static Tweener Make (DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 end, float duration, Object target)
		{
			return Make (g, s, end, duration, target, (a, b, t) => a + (b - a) * t);
		}

		internal static Tweener Make<T> (DOGetter<T> g, DOSetter<T> s, T end, float duration, Object target, Func<T, T, float, T> lerp)
		{
			TweenerCore<T> t = new TweenerCore<T> { getter = g, setter = s, end = end, duration = duration, target = target, lerp = lerp };
			DOTweenRunner.Add (t);
			return t;
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T> (this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			return t;
		}

		public static T SetEase<T> (this T t, Ease ease, float overshoot, float period) where T : Tween
		{
			t.overshoot = overshoot;
			t.period = period;
			return t.SetEase (ease);
		}

		// 0 plays once, as 1 does; -1 loops forever.
		public static T SetLoops<T> (this T t, int loops, LoopType loopType) where T : Tween
		{
			t.loops = loops == 0 ? 1 : loops;
			t.loopType = loopType;
			return t;
		}

		public static T SetDelay<T> (this T t, float delay) where T : Tween
		{
			t.delay = delay;
			return t;
		}

		public static T SetUpdate<T> (this T t, bool isIndependentUpdate) where T : Tween
		{
			t.unscaled = isIndependentUpdate;
			return t;
		}

		public static T SetSpeedBased<T> (this T t, bool isSpeedBased) where T : Tween
		{
			t.speedBased = isSpeedBased;
			return t;
		}

		public static T SetAutoKill<T> (this T t, bool autoKillOnCompletion) where T : Tween
		{
			t.autoKill = autoKillOnCompletion;
			return t;
		}

		public static T OnComplete<T> (this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		public static T OnStepComplete<T> (this T t, TweenCallback action) where T : Tween
		{
			t.onStepComplete = action;
			return t;
		}
	}

	// Control calls do nothing on a null or dead tween.
	public static class TweenExtensions
	{
		// complete: jump to the end and fire the callbacks first (not for endless loops).
		public static void Kill (this Tween t, bool complete = false)
		{
			if (t == null || !t.active)
				return;
			if (complete && t.loops >= 0 && !t.Dead) {
				if (!t.started)
					t.Begin ();
				t.Finish ();
			}
			t.active = false;
		}

		public static void TogglePause (this Tween t)
		{
			if (t != null)
				t.playing = !t.playing;
		}

		// The Change calls rewind the tween and keep it playing; a newDuration of -1 keeps the duration.
		public static void ChangeStartValue (this Tweener t, object newStartValue, float newDuration = -1)
		{
			if (t != null)
				t.Change (newStartValue, null, newDuration);
		}

		public static void ChangeEndValue (this Tweener t, object newEndValue, float newDuration = -1)
		{
			if (t != null)
				t.Change (null, newEndValue, newDuration);
		}

		public static void ChangeValues (this Tweener t, object newStartValue, object newEndValue, float newDuration = -1)
		{
			if (t != null)
				t.Change (newStartValue, newEndValue, newDuration);
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOScale (this Transform target, float endValue, float duration)
		{
			return target.DOScale (new Vector3 (endValue, endValue, endValue), duration);
		}

		public static Tweener DOScale (this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.Make (() => target.localScale, v => target.localScale = v, endValue, duration, target);
		}

		public static Tweener DOScaleX (this Transform target, float endValue, float duration)
		{
			return DOTween.Make (() => target.localScale.x, x => target.localScale = new Vector3 (x, target.localScale.y, target.localScale.z), endValue, duration, target);
		}

		public static Tweener DOScaleY (this Transform target, float endValue, float duration)
		{
			return DOTween.Make (() => target.localScale.y, y => target.localScale = new Vector3 (target.localScale.x, y, target.localScale.z), endValue, duration, target);
		}

		public static Tweener DOMove (this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.Make (() => target.position, v => target.position = v, endValue, duration, target);
		}

		public static Tweener DOLocalMove (this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			// In this stub snapping is ignored, while DOTween rounds the moved values to whole
			// numbers when it is true.
			return DOTween.Make (() => target.localPosition, v => target.localPosition = v, endValue, duration, target);
		}

		public static Tweener DOLocalMoveX (this Transform target, float endValue, float duration)
		{
			return DOTween.Make (() => target.localPosition.x, x => target.localPosition = new Vector3 (x, target.localPosition.y, target.localPosition.z), endValue, duration, target);
		}

		public static Tweener DOLocalMoveY (this Transform target, float endValue, float duration)
		{
			return DOTween.Make (() => target.localPosition.y, y => target.localPosition = new Vector3 (target.localPosition.x, y, target.localPosition.z), endValue, duration, target);
		}

		// Fades move the alpha alone; the colour channels stay as they are.
		public static Tweener DOFade (this SpriteRenderer target, float endValue, float duration)
		{
			return DOTween.Make (() => target.color.a, a => target.color = new Color (target.color.r, target.color.g, target.color.b, a), endValue, duration, target);
		}

		public static Tweener DOColor (this SpriteRenderer target, Color endValue, float duration)
		{
			return DOTween.Make (() => target.color, c => target.color = c, endValue, duration, target);
		}

		public static Tweener DOColor (this Text target, Color endValue, float duration)
		{
			return DOTween.Make (() => target.color, c => target.color = c, endValue, duration, target);
		}

		// Reveals endValue from the left; the part not yet revealed shows random scrambleChars.
		public static Tweener DOText (this Text target, string endValue, float duration, bool richTextEnabled, ScrambleMode scrambleMode, string scrambleChars)
		{
			// In this stub richTextEnabled and scrambleMode are ignored: tags are revealed
			// character by character, and scrambling depends only on whether scrambleChars is
			// empty. DOTween keeps rich-text tags whole when richTextEnabled is true, and takes
			// the scramble characters from scrambleMode.
			return DOTween.Make (() => target.text, s => target.text = s, endValue, duration, target, (a, b, t) => {
				int n = Math.Clamp (Mathf.RoundToInt (b.Length * t), 0, b.Length);
				string s = b.Substring (0, n);
				if (string.IsNullOrEmpty (scrambleChars))
					return a.Length > n ? s + a.Substring (n) : s;
				for (int i = n; i < b.Length; i++)
					s += scrambleChars [Random.Range (0, scrambleChars.Length)];
				return s;
			});
		}

		public static Tweener DOFade (this AudioSource target, float endValue, float duration)
		{
			return DOTween.Make (() => target.volume, v => target.volume = v, endValue, duration, target);
		}

		public static Tweener DOPitch (this AudioSource target, float endValue, float duration)
		{
			return DOTween.Make (() => target.pitch, p => target.pitch = p, endValue, duration, target);
		}

		// Pauses or resumes the tweens that have this source as their target.
		public static void DOTogglePause (this AudioSource target)
		{
			foreach (Tween t in DOTweenRunner.tweens)
				if (t.target == target)
					t.TogglePause ();
		}
	}

	// The Pro component: its own tween, a fade of its object's SpriteRenderer, made when DOPlayById names its id.
	public class DOTweenAnimation : MonoBehaviour
	{
		public string id;
		public float endValueFloat;
		public float duration = 1;
		public float delay;
		public Ease easeType = Ease.OutQuad;

		public void DOPlayById (string id)
		{
			if (id == this.id)
				GetComponent<SpriteRenderer> ().DOFade (endValueFloat, duration).SetDelay (delay).SetEase (easeType);
		}
	}
}

/*
 * Small working replacement for the DOTween library (not available here): tweens that run on the
 * engine's clock, really move their targets with the eases the game names, loop, wait and call back
 * when they end. A hidden runner object advances them each frame, as DOTween's own does.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {

	/// <summary>
	/// Only four eases exist here; DOTween has many more.
	/// </summary>
	public enum Ease { OutQuad, OutBounce, InOutCubic, InOutSine }

	public enum LoopType { Restart, Yoyo }

	public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }

	public delegate void TweenCallback();

	public class Tween {
		internal float delay, duration, elapsed;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal TweenCallback onComplete;
		internal Action begin;
		internal Action<float> apply;
		bool begun, killed;

		public void Kill(bool complete = false) {
			if (killed) return;
			if (complete) {
				elapsed = delay + duration * loops;
				Step(0);
			}
			killed = true;
		}

		// Advances the tween; false once it has ended or was killed.
		internal bool Step(float dt) {
			if (killed) return false;
			elapsed += dt;
			if (elapsed < delay) return true;
			if (!begun) {
				begun = true;
				if (begin != null) begin();
			}
			float run = elapsed - delay, total = duration * loops;
			bool done = run >= total;
			float t = 1;
			if (duration > 0) {
				run = Math.Min(run, total);
				int loop = Math.Min((int)(run / duration), loops - 1);
				t = (run - loop * duration) / duration;
				if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
			}
			if (apply != null) apply(Evaluate(ease, t));
			if (!done) return true;
			killed = true;
			if (onComplete != null) onComplete();
			return false;
		}

		static float Evaluate(Ease ease, float t) {
			switch (ease) {
			case Ease.InOutCubic:
				return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(2 - 2 * t, 3) / 2;
			case Ease.InOutSine:
				return (1 - (float)Math.Cos(Math.PI * t)) / 2;
			case Ease.OutBounce:
				const float n = 7.5625f, d = 2.75f;
				if (t < 1 / d) return n * t * t;
				if (t < 2 / d) return n * (t -= 1.5f / d) * t + 0.75f;
				if (t < 2.5f / d) return n * (t -= 2.25f / d) * t + 0.9375f;
				return n * (t -= 2.625f / d) * t + 0.984375f;
			default:
				return 1 - (1 - t) * (1 - t);
			}
		}
	}

	public class Tweener : Tween { }

	class DOTweenComponent : MonoBehaviour {
		internal readonly List<Tween> tweens = new List<Tween>();

		void Update() {
			foreach (Tween t in tweens.ToArray()) {
				if (!t.Step(Time.deltaTime)) tweens.Remove(t);
			}
		}
	}

	public static class DOVirtual {
		static DOTweenComponent runner;

		internal static T Add<T>(T tween) where T : Tween {
			if (!runner) runner = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
			runner.tweens.Add(tween);
			return tween;
		}

		/// <summary>
		/// ignoreTimeScale is ignored here; in DOTween it makes the call run on unscaled time.
		/// </summary>
		public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) {
			return Add(new Tween { delay = delay, onComplete = callback });
		}
	}

	public static class TweenExtensions {
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

		/// <summary>
		/// A loops count of -1, which DOTween reads as endless, makes the total length negative
		/// here, so the tween jumps to its end value and ends on its first step after the delay.
		/// </summary>
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween {
			t.loops = loops;
			t.loopType = loopType;
			return t;
		}

		// A tween from the value the target has when the tween begins (after its delay) to the end value.
		static Tweener To<V>(Func<V> get, Action<V> set, Func<V, float, V> at, float duration) {
			Tweener tw = new Tweener { duration = duration };
			V start = default(V);
			tw.begin = () => start = get();
			tw.apply = e => set(at(start, e));
			return DOVirtual.Add(tw);
		}

		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) {
			return To(() => target.anchoredPosition, v => target.anchoredPosition = v, (s, e) => {
				Vector2 v = s + (endValue - s) * e;
				return snapping ? new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)) : v;
			}, duration);
		}

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) {
			return To(() => target.alpha, v => target.alpha = v, (s, e) => s + (endValue - s) * e, duration);
		}

		/// <summary>
		/// elasticity is ignored here, while DOTween uses it to set how far the punch swings back
		/// past the start value.
		/// </summary>
		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) {
			return To(() => target.localScale, v => target.localScale = v,
				(s, e) => s + punch * ((float)Math.Sin(e * Math.PI * (vibrato + 1)) * (1 - e)), duration);
		}

		public static Tweener DOColor(this Light target, Color endValue, float duration) {
			return To(() => target.color, v => target.color = v, (s, e) => Color.Lerp(s, endValue, e), duration);
		}

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) {
			return To(() => target.position, v => target.position = v, (s, e) => s + (endValue - s) * e, duration);
		}

		// Fast takes the shortest way; FastBeyond360 runs the Euler angles as given; LocalAxisAdd turns
		// further by the given angles about the target's own axes.
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
			if (mode == RotateMode.LocalAxisAdd) {
				return To(() => target.localRotation, v => target.localRotation = v, (s, e) => s * Quaternion.Euler(endValue * e), duration);
			}
			if (mode == RotateMode.FastBeyond360) {
				return To(() => target.eulerAngles, v => target.eulerAngles = v, (s, e) => s + (endValue - s) * e, duration);
			}
			return To(() => target.rotation, v => target.rotation = v, (s, e) => Quaternion.Slerp(s, Quaternion.Euler(endValue), e), duration);
		}
	}
}

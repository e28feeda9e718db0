// Replacement for DOTween (DG.Tweening) with only the members the scripts call, written from those
// calls: tweens move their values over their duration with their ease, delay, loops (Yoyo; -1 is
// forever) and OnComplete, ticked by the engine stand-in's frame loop. Start values are taken when a
// tween starts, after its delay; a tween whose target was destroyed is dropped.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease
    {
        Linear,
        InSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        OutCubic,
        InExpo,
        InOutExpo,
        InCirc,
        OutCirc,
        InOutCirc,
        InBack,
        OutElastic,
        OutBounce
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal TweenCallback onComplete;
        internal bool ignoreTimeScale;
        internal Action startup;
        internal Action<float> apply;
        internal bool active = true;
        private bool _started;
        private float _elapsed;
        private float _waited;

        /// <summary>Moves the tween on; returns false once it is over.</summary>
        internal bool Tick(float a_deltaTime)
        {
            if (!active)
            {
                return false;
            }
            if (target is UnityEngine.Object obj && obj == null)
            {
                active = false;
                return false;
            }
            _waited += a_deltaTime;
            if (_waited < delay)
            {
                return true;
            }
            if (!_started)
            {
                _started = true;
                startup?.Invoke();
                a_deltaTime = _waited - delay;
            }
            _elapsed += a_deltaTime;
            int loop = duration > 0 ? (int)(_elapsed / duration) : int.MaxValue;
            if (loops != -1 && loop >= loops)
            {
                Complete();
                return false;
            }
            float t = (_elapsed - loop * duration) / duration;
            apply?.Invoke(DOTween.Evaluate(ease, loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - t : t));
            return true;
        }

        internal void Complete()
        {
            if (!_started)
            {
                _started = true;
                startup?.Invoke();
            }
            active = false;
            bool endsBack = loopType == LoopType.Yoyo && loops != -1 && loops % 2 == 0;
            apply?.Invoke(endsBack ? 0 : 1);
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween
    {
    }

    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();

        internal static Tweener Add(object a_target, float a_duration, Action a_startup, Action<float> a_apply)
        {
            Tweener tween = new Tweener { target = a_target, duration = a_duration, startup = a_startup, apply = a_apply };
            _tweens.Add(tween);
            return tween;
        }

        internal static void Tick(float a_deltaTime, float a_unscaledDeltaTime)
        {
            foreach (Tween tween in _tweens.ToList())
            {
                if (!tween.Tick(tween.ignoreTimeScale ? a_unscaledDeltaTime : a_deltaTime))
                {
                    _tweens.Remove(tween);
                }
            }
        }

        internal static void KillAll()
        {
            _tweens.Clear();
        }

        public static int Kill(object a_target, bool a_complete = false)
        {
            List<Tween> killed = _tweens.Where(t => t.active && ReferenceEquals(t.target, a_target)).ToList();
            foreach (Tween tween in killed)
            {
                tween.Kill(a_complete);
            }
            return killed.Count;
        }

        public static Tweener To(DOGetter<float> a_getter, DOSetter<float> a_setter, float a_endValue, float a_duration)
        {
            // The target stored here is the setter delegate's Target, meaning its closure or
            // instance, so DOTween.Kill on that object stops this tween. DOTween gives a To tween
            // no target unless SetTarget is called.
            return To(a_setter.Target, a_getter, a_setter, a_endValue, a_duration);
        }

        /// <summary>A float from its value at the start to the end value, killed through a_target.</summary>
        internal static Tweener To(object a_target, DOGetter<float> a_getter, DOSetter<float> a_setter, float a_endValue, float a_duration)
        {
            float start = 0;
            return Add(a_target, a_duration, () => start = a_getter(), t => a_setter(start + (a_endValue - start) * t));
        }

        internal static float Evaluate(Ease a_ease, float t)
        {
            const float c1 = 1.70158f;
            switch (a_ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1) / 2;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - Mathf.Pow(-2 * t + 2, 2) / 2;
                case Ease.OutCubic: return 1 - Mathf.Pow(1 - t, 3);
                case Ease.InExpo: return t == 0 ? 0 : Mathf.Pow(2, 10 * t - 10);
                case Ease.InOutExpo: return t == 0 ? 0 : t == 1 ? 1 : t < 0.5f ? Mathf.Pow(2, 20 * t - 10) / 2 : (2 - Mathf.Pow(2, -20 * t + 10)) / 2;
                case Ease.InCirc: return 1 - Mathf.Sqrt(1 - t * t);
                case Ease.OutCirc: return Mathf.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc: return t < 0.5f ? (1 - Mathf.Sqrt(1 - 4 * t * t)) / 2 : (Mathf.Sqrt(1 - Mathf.Pow(-2 * t + 2, 2)) + 1) / 2;
                case Ease.InBack: return (c1 + 1) * t * t * t - c1 * t * t;
                case Ease.OutElastic: return t == 0 ? 0 : t == 1 ? 1 : Mathf.Pow(2, -10 * t) * Mathf.Sin((t * 10 - 0.75f) * (2 * Mathf.PI / 3)) + 1;
                case Ease.OutBounce:
                    const float n1 = 7.5625f;
                    const float d1 = 2.75f;
                    if (t < 1 / d1) return n1 * t * t;
                    if (t < 2 / d1) { t -= 1.5f / d1; return n1 * t * t + 0.75f; }
                    if (t < 2.5f / d1) { t -= 2.25f / d1; return n1 * t * t + 0.9375f; }
                    t -= 2.625f / d1;
                    return n1 * t * t + 0.984375f;
                default: return t;
            }
        }
    }

    public static class DOVirtual
    {
        /// <summary>Calls back after a_delay seconds, in real time unless told otherwise.</summary>
        public static Tween DelayedCall(float a_delay, TweenCallback a_callback, bool a_ignoreTimeScale = true)
        {
            Tweener tween = DOTween.Add(null, a_delay, null, null);
            tween.ease = Ease.Linear;
            tween.ignoreTimeScale = a_ignoreTimeScale;
            tween.onComplete = a_callback;
            return tween;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T a_tween, Ease a_ease) where T : Tween { a_tween.ease = a_ease; return a_tween; }
        public static T SetDelay<T>(this T a_tween, float a_delay) where T : Tween { a_tween.delay = a_delay; return a_tween; }
        public static T SetUpdate<T>(this T a_tween, bool a_isIndependentUpdate) where T : Tween { a_tween.ignoreTimeScale = a_isIndependentUpdate; return a_tween; }
        public static T OnComplete<T>(this T a_tween, TweenCallback a_action) where T : Tween { a_tween.onComplete = a_action; return a_tween; }

        public static T SetLoops<T>(this T a_tween, int a_loops, LoopType a_loopType = LoopType.Restart) where T : Tween
        {
            a_tween.loops = a_loops;
            a_tween.loopType = a_loopType;
            return a_tween;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween; with a_complete it first jumps to its end and calls OnComplete.</summary>
        public static void Kill(this Tween a_tween, bool a_complete = false)
        {
            if (!a_tween.active)
            {
                return;
            }
            if (a_complete)
            {
                a_tween.Complete();
            }
            a_tween.active = false;
        }
    }

    public static class ShortcutExtensions
    {
        private static readonly System.Random _shakeRandom = new System.Random();

        private static Tweener vector(object a_target, float a_duration, Func<Vector3> a_get, Action<Vector3> a_set, Func<Vector3, Vector3> a_end)
        {
            Vector3 start = Vector3.zero;
            Vector3 end = Vector3.zero;
            return DOTween.Add(a_target, a_duration, () => { start = a_get(); end = a_end(start); }, t => a_set(start + (end - start) * t));
        }

        /// <summary>
        /// a_snapping is never read in this stub, here or in the other overloads that take it.
        /// DOTween rounds the tweened values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform a_target, Vector3 a_end, float a_duration, bool a_snapping = false)
        {
            return vector(a_target, a_duration, () => a_target.position, v => a_target.position = v, s => a_end);
        }

        public static Tweener DOMoveY(this Transform a_target, float a_end, float a_duration, bool a_snapping = false)
        {
            return vector(a_target, a_duration, () => a_target.position, v => a_target.position = v, s => new Vector3(s.x, a_end, s.z));
        }

        public static Tweener DOLocalMove(this Transform a_target, Vector3 a_end, float a_duration, bool a_snapping = false)
        {
            return vector(a_target, a_duration, () => a_target.localPosition, v => a_target.localPosition = v, s => a_end);
        }

        public static Tweener DOLocalMoveY(this Transform a_target, float a_end, float a_duration, bool a_snapping = false)
        {
            return vector(a_target, a_duration, () => a_target.localPosition, v => a_target.localPosition = v, s => new Vector3(s.x, a_end, s.z));
        }

        public static Tweener DOScale(this Transform a_target, Vector3 a_end, float a_duration)
        {
            return vector(a_target, a_duration, () => a_target.localScale, v => a_target.localScale = v, s => a_end);
        }

        public static Tweener DOScale(this Transform a_target, float a_end, float a_duration)
        {
            return a_target.DOScale(new Vector3(a_end, a_end, a_end), a_duration);
        }

        public static Tweener DOScaleY(this Transform a_target, float a_end, float a_duration)
        {
            return vector(a_target, a_duration, () => a_target.localScale, v => a_target.localScale = v, s => new Vector3(s.x, a_end, s.z));
        }

        /// <summary>
        /// The Euler angles are interpolated component by component, so 350 to 10 turns back
        /// through 180. DOTween's default RotateMode.Fast takes the shortest way round.
        /// </summary>
        public static Tweener DORotate(this Transform a_target, Vector3 a_end, float a_duration)
        {
            return vector(a_target, a_duration, () => a_target.eulerAngles, v => a_target.eulerAngles = v, s => a_end);
        }

        public static Tweener DOLocalRotate(this Transform a_target, Vector3 a_end, float a_duration)
        {
            return vector(a_target, a_duration, () => a_target.localEulerAngles, v => a_target.localEulerAngles = v, s => a_end);
        }

        public static Tweener DOIntensity(this Light a_target, float a_end, float a_duration)
        {
            return DOTween.To(a_target, () => a_target.intensity, v => a_target.intensity = v, a_end, a_duration);
        }

        /// <summary>Shakes around the start position, ending exactly where it started.</summary>
        public static Tweener DOShakePosition(this Transform a_target, float a_duration, Vector3 a_strength, int a_vibrato = 10, float a_randomness = 90, bool a_snapping = false, bool a_fadeOut = true)
        {
            Vector3 start = Vector3.zero;
            // a_vibrato, a_randomness and a_snapping are ignored here. Each frame takes a fresh
            // random offset in the box given by a_strength, so the shake does not follow DOTween's
            // vibrato-spaced random path.
            return DOTween.Add(a_target, a_duration, () => start = a_target.localPosition, t =>
            {
                float fade = a_fadeOut ? 1 - t : 1;
                Vector3 offset = new Vector3(shake(a_strength.x), shake(a_strength.y), shake(a_strength.z)) * fade;
                a_target.localPosition = t >= 1 ? start : start + offset;
            }).SetEase(Ease.Linear);
        }

        public static Tweener DOShakePosition(this Transform a_target, float a_duration, float a_strength = 1, int a_vibrato = 10, float a_randomness = 90, bool a_snapping = false, bool a_fadeOut = true)
        {
            return a_target.DOShakePosition(a_duration, new Vector3(a_strength, a_strength, 0), a_vibrato, a_randomness, a_snapping, a_fadeOut);
        }

        public static Tweener DOShakePosition(this Camera a_target, float a_duration, float a_strength = 3, int a_vibrato = 10)
        {
            return a_target.transform.DOShakePosition(a_duration, new Vector3(a_strength, a_strength, 0), a_vibrato);
        }

        private static float shake(float a_strength)
        {
            return (float)(_shakeRandom.NextDouble() * 2 - 1) * a_strength;
        }

        public static int DOKill(this Component a_target, bool a_complete = false)
        {
            return DOTween.Kill(a_target, a_complete);
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFillAmount(this Image a_target, float a_end, float a_duration)
        {
            return DOTween.To(a_target, () => a_target.fillAmount, v => a_target.fillAmount = v, a_end, a_duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform a_target, float a_end, float a_duration, bool a_snapping = false)
        {
            Vector2 start = Vector2.zero;
            return DOTween.Add(a_target, a_duration, () => start = a_target.anchoredPosition, t => a_target.anchoredPosition = new Vector2(start.x, start.y + (a_end - start.y) * t));
        }

        public static Tweener DOSizeDelta(this RectTransform a_target, Vector2 a_end, float a_duration, bool a_snapping = false)
        {
            Vector2 start = Vector2.zero;
            return DOTween.Add(a_target, a_duration, () => start = a_target.sizeDelta, t => a_target.sizeDelta = start + (a_end - start) * t);
        }
    }

    public static class DOTweenModuleSprite
    {
        public static Tweener DOFade(this SpriteRenderer a_target, float a_end, float a_duration)
        {
            return DOTween.To(a_target, () => a_target.color.a, v =>
            {
                Color c = a_target.color;
                c.a = v;
                a_target.color = c;
            }, a_end, a_duration);
        }
    }

    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOScale(this TMP_Text a_target, float a_end, float a_duration)
        {
            Transform transform = a_target.transform;
            Vector3 start = Vector3.zero;
            return DOTween.Add(a_target, a_duration, () => start = transform.localScale, t => transform.localScale = start + (new Vector3(a_end, a_end, a_end) - start) * t);
        }
    }

    /// <summary>An animation set up on an object: DOPlay punches its scale, then raises onComplete.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public float duration = 1;
        public UnityEvent onComplete = new UnityEvent();

        /// <summary>
        /// This always plays the same scale pulse: up to 1.1 and back over duration. The
        /// DOTweenAnimation in DOTween Pro plays whatever animation type and values were set on the
        /// component.
        /// </summary>
        public void DOPlay()
        {
            transform.DOScale(1.1f, duration / 2).SetLoops(2, LoopType.Yoyo).OnComplete(onComplete.Invoke);
        }
    }
}

// Stand-in for DOTween (DG.Tweening): each tween changes a value over its duration after its delay (eases are
// applied as linear), loops (Restart/Yoyo, -1 = forever), then calls OnComplete once; Kill/DOKill drop the tweens
// of a target. Engine.Step advances them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only these eases exist here; DOTween's Ease has many more, such as InQuad, OutCubic and
    /// InOutElastic.
    /// </summary>
    public enum Ease { Linear, InOutSine, InExpo, OutExpo, InBack, OutBack, OutBounce }
    public enum LoopType { Restart, Yoyo }
    /// <summary>
    /// DOTween's RotateMode also has WorldAxisAdd, which is missing here.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, waited, elapsed;
        internal int loops = 1, frame;
        internal LoopType loopType;
        internal bool killed, started;
        internal TweenCallback onComplete;
        internal Action begin;
        internal Action<float> apply;
    }

    public sealed class Tweener : Tween
    {
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        /// <summary>
        /// Only targets are matched, by reference; DOTween's Kill also finds tweens by an id set
        /// with SetId, and takes a complete flag, missing here, that sends them to their end before
        /// killing them.
        /// </summary>
        public static int Kill(object targetOrId)
        {
            int n = 0;
            foreach (var t in tweens)
            {
                if (!t.killed && ReferenceEquals(t.target, targetOrId))
                {
                    t.killed = true;
                    n++;
                }
            }
            return n;
        }

        // The start value is read when the tween starts; a zero-duration tween sets its end value at once.
        internal static Tweener To<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default;
            var tw = new Tweener { target = target, duration = duration, frame = Time.frameCount };
            tw.begin = () => start = get();
            tw.apply = p => set(lerp(start, end, p));
            if (duration <= 0)
            {
                tw.begin();
                tw.apply(1);
            }
            tweens.Add(tw);
            return tw;
        }

        internal static void Tick(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.killed || t.frame == Time.frameCount) continue;
                if (t.target is UnityEngine.Object o && o == null)
                {
                    t.killed = true;
                    continue;
                }
                float d = dt;
                if (!t.started)
                {
                    t.waited += d;
                    if (t.waited < t.delay - Engine.Eps) continue;
                    d = Math.Max(0, t.waited - t.delay);
                    t.started = true;
                    if (t.duration <= 0)
                    {
                        if (t.delay > 0) t.apply(1);
                        Finish(t);
                        continue;
                    }
                    t.begin();
                }
                t.elapsed += d;
                int cycle = (int)((t.elapsed + Engine.Eps) / t.duration);
                if (t.loops >= 0 && cycle >= Math.Max(1, t.loops))
                {
                    t.apply(t.loopType == LoopType.Yoyo && t.loops % 2 == 0 ? 0 : 1);
                    Finish(t);
                }
                else
                {
                    float p = Math.Clamp((t.elapsed - cycle * t.duration) / t.duration, 0, 1);
                    t.apply(t.loopType == LoopType.Yoyo && cycle % 2 == 1 ? 1 - p : p);
                }
            }
            tweens.RemoveAll(t => t.killed);
        }

        static void Finish(Tween t)
        {
            t.killed = true;
            if (t.onComplete != null) Engine.Guard(() => t.onComplete());
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        /// <summary>
        /// The flag is ignored here, so tweens follow Engine.Step's time; in DOTween, true makes a
        /// tween ignore Unity's time scale.
        /// </summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween => t;
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(target, () => target.localScale, v => target.localScale = v, endValue, duration, Vector3.LerpUnclamped);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration) =>
            DOTween.To(target, () => target.localScale.x, v => target.localScale = new Vector3(v, target.localScale.y, target.localScale.z), endValue, duration, Mathf.LerpUnclamped);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            DOTween.To(target, () => target.localScale.y, v => target.localScale = new Vector3(target.localScale.x, v, target.localScale.z), endValue, duration, Mathf.LerpUnclamped);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(target, () => target.position, v => target.position = v, endValue, duration, Vector3.LerpUnclamped);

        // Shakes the scale by punch, dying away, and ends on the start scale.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration) =>
            DOTween.To(target, () => target.localScale, v => target.localScale = v, default, duration, (s, e, p) => s + punch * ((1 - p) * MathF.Sin(p * MathF.PI * 5)));

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(target, endValue, duration, mode, false);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotate(target, endValue, duration, mode, true);

        // Euler angles are tweened: Fast takes the shortest way, FastBeyond360 goes to the given angles, the Add modes add them.
        static Tweener Rotate(Transform t, Vector3 end, float duration, RotateMode mode, bool local)
        {
            float Delta(float a, float b)
            {
                float d = (b - a) % 360;
                return d > 180 ? d - 360 : d < -180 ? d + 360 : d;
            }
            return DOTween.To(t, () => local ? t.localEulerAngles : t.eulerAngles, v => { if (local) t.localEulerAngles = v; else t.eulerAngles = v; }, end, duration,
                (s, e, p) => Vector3.LerpUnclamped(s, mode == RotateMode.FastBeyond360 ? e : mode == RotateMode.Fast ? s + new Vector3(Delta(s.x, e.x), Delta(s.y, e.y), Delta(s.z, e.z)) : s + e, p));
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            DOTween.To(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, Vector2.LerpUnclamped);

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration) =>
            DOTween.To(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration, Mathf.LerpUnclamped);

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            DOTween.To(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration, Mathf.LerpUnclamped);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            DOTween.To(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration, Mathf.LerpUnclamped);

        public static Tweener DOFade(this AudioSource target, float endValue, float duration) =>
            DOTween.To(target, () => target.volume, v => target.volume = v, endValue, duration, Mathf.LerpUnclamped);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            DOTween.To(target, () => target.color, c => target.color = c, endValue, duration, Color.LerpUnclamped);

        /// <summary>
        /// DOTween's DOKill also takes a complete flag that sends the killed tweens to their end
        /// values first; this stub has none.
        /// </summary>
        public static int DOKill(this Component target) => DOTween.Kill(target);

        static Color WithAlpha(Color c, float a) => new Color(c.r, c.g, c.b, a);
    }
}

// Stand-in for the DOTween tween library: tweens and sequences advanced each frame by the engine's scaled
// delta time, with delays, loops, eases, OnComplete and kills; only the members the game's scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void DOSetter<T>(T pNewValue);

    public enum Ease { Linear, InOutSine, OutElastic, InBack, OutBack, OutCirc, InOutCubic, OutQuad }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal int loops = 1, loopsDone;
        internal Ease ease = Ease.OutQuad;
        internal float overshoot = 1.70158f;
        internal TweenCallback onComplete;
        internal bool started, killed, inSequence;

        internal bool TargetGone => target is UnityEngine.Object o && !o;

        /// <summary>Advances by dt; returns the time left over once the tween has completed, or -1 while it runs.</summary>
        internal float Advance(float dt)
        {
            if (killed) return 0;
            if (TargetGone) { killed = true; return 0; }
            if (delay > 0)
            {
                delay -= dt;
                if (delay > 0) return -1;
                dt = -delay;
                delay = 0;
            }
            if (!started) { started = true; Begin(); }
            elapsed += dt;
            while (true)
            {
                if (elapsed < duration) { Apply(elapsed / duration); return -1; }
                Apply(1);
                elapsed -= duration;
                if (++loopsDone < loops && duration > 0) { Restart(); continue; }
                killed = true;
                Complete();
                return elapsed;
            }
        }

        internal void Complete()
        {
            if (onComplete == null) return;
            try { onComplete(); } catch (Exception ex) { Console.Error.WriteLine("error: tween callback: " + ex); }
        }

        internal abstract void Begin();
        internal abstract void Apply(float t);
        internal virtual void Restart() { }
    }

    public class Tweener : Tween
    {
        internal Func<Action<float>> begin;
        Action<float> apply;

        internal override void Begin() => apply = begin();
        internal override void Apply(float t)
        {
            if (TargetGone) { killed = true; return; }
            try { apply(Eases.Evaluate(ease, t, overshoot)); }
            catch (Exception) { killed = true; }
        }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<Tween> tweens = new List<Tween>();
        int current;

        internal override void Begin() { }
        internal override void Apply(float t)
        {
            float dt = t * duration - Position();
            while (current < tweens.Count && dt >= 0)
            {
                float left = tweens[current].Advance(dt);
                if (left < 0) return;
                current++;
                dt = left;
            }
        }
        float Position() => tweens.Take(current).Sum(x => x.duration * x.loops) + (current < tweens.Count ? tweens[current].elapsed : 0);
        internal override void Restart()
        {
            current = 0;
            foreach (var tw in tweens) { tw.killed = false; tw.elapsed = 0; tw.loopsDone = 0; }
        }
    }

    static class Eases
    {
        internal static float Evaluate(Ease e, float t, float s)
        {
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1) / 2;
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: { float u = t - 1; return u * u * ((s + 1) * u + s) + 1; }
                case Ease.OutCirc: { float u = t - 1; return Mathf.Sqrt(1 - u * u); }
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 3) / 2;
                case Ease.OutElastic:
                    {
                        if (t <= 0) return 0;
                        if (t >= 1) return 1;
                        const float period = 0.3f;
                        float a = s, shift;
                        if (a < 1) { a = 1; shift = period / 4; }
                        else shift = period / (2 * Mathf.PI) * (float)Math.Asin(1 / a);
                        return a * Mathf.Pow(2, -10 * t) * Mathf.Sin((t - shift) * (2 * Mathf.PI) / period) + 1;
                    }
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();
        static bool hooked;

        internal static T Add<T>(T t) where T : Tween
        {
            if (!hooked) { hooked = true; Engine.AfterUpdate += Update; }
            active.Add(t);
            return t;
        }

        static void Update()
        {
            foreach (var t in active.ToList()) if (!t.inSequence) t.Advance(Time.deltaTime);
            active.RemoveAll(t => t.killed || t.inSequence);
        }

        internal static int Kill(object target, bool complete)
        {
            int n = 0;
            foreach (var t in active.Where(t => t.target == target && !t.killed).ToList()) { t.Kill(complete); n++; }
            return n;
        }

        internal static Tweener Make(object target, float duration, Func<Action<float>> begin)
            => Add(new Tweener { target = target, duration = duration, begin = begin });

        /// <summary>
        /// This stub sets the tween's target to the setter delegate's Target, so DOKill on that
        /// object also kills the tween; in DOTween, a tween made with DOTween.To has no target
        /// until SetTarget is called.
        /// </summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
            => Make(setter.Target, duration, () => v => setter(startValue + (endValue - startValue) * v));

        public static Sequence Sequence() => Add(new Sequence());
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween { t.ease = ease; t.overshoot = overshoot; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops < 0 ? int.MaxValue : Math.Max(1, loops); return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static Sequence Append(this Sequence s, Tween t)
        {
            t.inSequence = true;
            s.tweens.Add(t);
            s.duration += t.delay + t.duration * t.loops;
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t.killed) return;
            t.killed = true;
            if (complete)
            {
                if (!t.started) { t.started = true; t.Begin(); }
                t.Apply(1);
                t.Complete();
            }
        }
    }

    public static class ShortcutExtensions
    {
        static Action<float> Lerp(Vector3 from, Vector3 to, Action<Vector3> set) => v => set(Vector3.LerpUnclamped(from, to, v));

        public static Tweener DOScale(this Transform t, Vector3 end, float duration)
            => DOTween.Make(t, duration, () => Lerp(t.localScale, end, x => t.localScale = x));
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration)
            => DOTween.Make(t, duration, () => Lerp(t.localPosition, end, x => t.localPosition = x));
        public static Tweener DOLocalMoveX(this Transform t, float end, float duration)
            => DOTween.Make(t, duration, () => { float a = t.localPosition.x; return v => { var p = t.localPosition; p.x = a + (end - a) * v; t.localPosition = p; }; });
        public static Tweener DOLocalMoveY(this Transform t, float end, float duration)
            => DOTween.Make(t, duration, () => { float a = t.localPosition.y; return v => { var p = t.localPosition; p.y = a + (end - a) * v; t.localPosition = p; }; });
        public static Tweener DORotateQuaternion(this Transform t, Quaternion end, float duration)
            => DOTween.Make(t, duration, () => { var a = t.rotation; return v => t.rotation = Quaternion.Lerp(a, end, v); });
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(this CanvasGroup g, float end, float duration)
            => DOTween.Make(g, duration, () => { float a = g.alpha; return v => g.alpha = a + (end - a) * v; });
        public static Tweener DOColor(this Image i, Color end, float duration)
            => DOTween.Make(i, duration, () => { var a = i.color; return v => i.color = new Color(a.r + (end.r - a.r) * v, a.g + (end.g - a.g) * v, a.b + (end.b - a.b) * v, a.a + (end.a - a.a) * v); });
        public static Tweener DOFillAmount(this Image i, float end, float duration)
            => DOTween.Make(i, duration, () => { float a = i.fillAmount; return v => i.fillAmount = a + (end - a) * v; });
    }
}

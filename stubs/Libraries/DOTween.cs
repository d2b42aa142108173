// Stand-in for DOTween (DG.Tweening): tweens move their value over their duration with the frame loop
// (Host.OnFrame), then call OnComplete; Kill stops them, and with complete=true jumps to the end first.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    /// <summary>The curves the game sets; a tween with none set eases out.</summary>
    public enum Ease { Linear, InOutQuad }

    public class Tween
    {
        internal float duration, delay, elapsed;
        internal object target;
        internal Ease? ease;
        internal TweenCallback onComplete;
        internal Action start;
        internal Action<float> apply;
        internal bool started, killed;

        public float Duration() { return duration; }

        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete) { Begin(); apply?.Invoke(1f); killed = true; onComplete?.Invoke(); }
            killed = true;
        }

        private void Begin()
        {
            if (started) return;
            started = true;
            start?.Invoke();
        }

        internal void Update(float dt)
        {
            if (killed) return;
            if (delay > 0) { delay -= dt; if (delay > 0) return; dt = -delay; }
            Begin();
            elapsed += dt;
            float t = duration <= 0 ? 1f : Mathf.Clamp01(elapsed / duration);
            apply?.Invoke(Evaluate(t));
            if (t >= 1f && !killed)
            {
                killed = true;
                onComplete?.Invoke();
            }
        }

        private float Evaluate(float t)
        {
            // Only Linear and InOutQuad are evaluated here, while DOTween offers many more ease
            // types. An unset ease falls back to 1-(1-t)^2, DOTween's default OutQuad.
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (-2 * t + 2) * (-2 * t + 2) / 2;
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();

        [ModuleInitializer]
        internal static void Hook()
        {
            Host.OnFrame += () =>
            {
                foreach (var t in _tweens.ToArray()) t.Update(Time.deltaTime);
                _tweens.RemoveAll(t => t.killed);
            };
            Host.ResetHandlers += () => _tweens.Clear();
        }

        internal static Tweener Make<T>(object target, Func<T> getter, Action<T> setter, Func<T, T, float, T> lerp, T end, float duration)
        {
            var tw = new Tweener { target = target, duration = duration };
            T from = default(T);
            tw.start = () => from = getter();
            tw.apply = t =>
            {
                if (target is UnityEngine.Object o && !o) { tw.killed = true; return; }
                setter(t >= 1f ? end : lerp(from, end, t));
            };
            _tweens.Add(tw);
            return tw;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float to, float duration)
        {
            return Make(null, () => getter(), x => setter(x), (a, b, t) => a + (b - a) * t, to, duration);
        }

        public static int Kill(object target, bool complete = false)
        {
            int n = 0;
            foreach (var t in _tweens.ToArray())
                if (!t.killed && Equals(t.target, target)) { t.Kill(complete); n++; }
            return n;
        }
    }

    public static class ShortcutExtensions
    {
        private static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }

        public static Tweener DOMove(this Transform target, Vector3 to, float duration)
        {
            return DOTween.Make(target, () => target.position, v => target.position = v, Lerp, to, duration);
        }

        public static Tweener DOColor(this SpriteRenderer target, Color to, float duration)
        {
            return DOTween.Make(target, () => target.color, v => target.color = v, (a, b, t) => a + (b - a) * t, to, duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float to, float duration)
        {
            return DOTween.Make(target, () => target.anchoredPosition.y,
                y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), (a, b, t) => a + (b - a) * t, to, duration);
        }

        public static Tweener DOFade(this TMP_Text target, float to, float duration)
        {
            return DOTween.Make(target, () => target.alpha, a => target.alpha = a, (a, b, t) => a + (b - a) * t, to, duration);
        }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }
}

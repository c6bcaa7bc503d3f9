// Stand-in for DOTween (DG.Tweening): tweens, their settings, the DOTween/DOVirtual statics and the per-frame runner.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // Only the curves the scripts use (+ OutQuad, the default); formulas in TweenLoop.Evaluate.
    public enum Ease { Linear, InSine, OutSine, InOutSine, OutQuad, InCubic, InQuint, InExpo, OutExpo, OutCirc, OutBounce }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast }

    /// <summary>A running animation: waits its delay, captures the start value, then eases to the end each frame.</summary>
    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, elapsed, delayElapsed;
        internal int loops = 1, loopsDone;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled, started, paused, complete, killed;
        internal TweenCallback onStart, onComplete;
        internal Action startup;               // captures the start value
        internal Action<float, float> apply;   // (eased progress, raw progress) of the current loop

        internal Tween() { }

        internal bool TargetDead => target is UnityEngine.Object o && o == null;

        internal void Advance()
        {
            if (killed || paused) return;
            if (TargetDead) { killed = true; return; }
            float dt = unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            if (!started)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
                Startup();
                if (killed) return;
            }
            elapsed += dt;
            if (duration <= 0f) { Finish(); return; }
            while (elapsed >= duration)
            {
                if (loops >= 0 && loopsDone + 1 >= Math.Max(loops, 1)) { Finish(); return; }
                loopsDone++;
                elapsed -= duration;
            }
            Apply(elapsed / duration);
        }

        void Startup()
        {
            started = true;
            startup?.Invoke();
            onStart?.Invoke();
        }

        void Apply(float p)
        {
            float raw = loopType == LoopType.Yoyo && loopsDone % 2 == 1 ? 1f - p : p;
            apply?.Invoke(TweenLoop.Evaluate(ease, raw), raw);
        }

        void Finish()
        {
            Apply(1f);
            complete = true;
            killed = true;
            onComplete?.Invoke();
        }

        internal void DoKill(bool andComplete)
        {
            if (killed) return;
            if (andComplete && !TargetDead)
            {
                if (!started) Startup();
                if (!killed) Finish();
            }
            killed = true;
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener() { }
    }

    internal sealed class ValueTweener : Tweener { }

    /// <summary>Keeps the live tweens and advances them once a frame from the engine loop's AfterUpdate.</summary>
    internal static class TweenLoop
    {
        internal static readonly List<Tween> live = new List<Tween>();

        static TweenLoop() { EngineLoop.AfterUpdate += Step; }

        internal static T Add<T>(T t) where T : Tween { live.Add(t); return t; }

        static void Step()
        {
            if (live.Count == 0) return;
            foreach (Tween t in live.ToArray())
            {
                try { t.Advance(); }
                catch (Exception e) { t.killed = true; EngineLoop.Report(e); }
            }
            live.RemoveAll(t => t.killed);
        }

        internal static Tweener To<T>(object target, float duration, Func<T> get, Action<T> set, T end, Func<T, T, float, T> lerp)
        {
            var tw = new ValueTweener { target = target, duration = duration };
            T start = default;
            tw.startup = () => start = get();
            tw.apply = (e, raw) => set(lerp(start, end, e));
            return Add(tw);
        }

        internal static float Lerp(float a, float b, float t) => a + (b - a) * t;
        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t) => new Vector2(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t));
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));
        internal static Color Lerp(Color a, Color b, float t) => new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));

        internal static float Evaluate(Ease ease, float t)
        {
            const float halfPi = MathF.PI / 2f;
            switch (ease)
            {
                case Ease.InSine: return 1f - MathF.Cos(t * halfPi);
                case Ease.OutSine: return MathF.Sin(t * halfPi);
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * t) - 1f) / 2f;
                case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
                case Ease.InCubic: return t * t * t;
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.InExpo: return t <= 0f ? 0f : MathF.Pow(2f, 10f * t - 10f);
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
                case Ease.OutCirc: return MathF.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.OutBounce:
                    const float n = 7.5625f, d = 2.75f;
                    if (t < 1f / d) return n * t * t;
                    if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
                    if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
                    t -= 2.625f / d; return n * t * t + 0.984375f;
                default: return t;
            }
        }

        // A GameObject matches tweens on it or on its components; anything else matches by target.
        internal static bool Matches(Tween t, object key)
        {
            if (key == null) return false;
            if (ReferenceEquals(t.target, key)) return true;
            // DOTween itself matches only tweens whose target or id is the given object. A
            // GameObject key there does not reach tweens targeting its Transform or other
            // components, and this stub keeps no id at all.
            return key is GameObject go && t.target is Component c && (c == null || ReferenceEquals(c.gameObject, go));
        }

        internal static int ForEach(object key, Action<Tween> act)
        {
            int n = 0;
            foreach (Tween t in live.ToArray())
                if (!t.killed && (key == null || Matches(t, key))) { act(t); n++; }
            return n;
        }
    }

    public static class DOTween
    {
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            foreach (Tween t in TweenLoop.live)
                if (!t.killed && TweenLoop.Matches(t, targetOrId) && (!alsoCheckIfIsPlaying || !t.paused)) return true;
            return false;
        }

        public static int Kill(object targetOrId, bool complete = false)
            => targetOrId == null ? 0 : TweenLoop.ForEach(targetOrId, t => t.DoKill(complete));

        public static int KillAll(bool complete = false) => TweenLoop.ForEach(null, t => t.DoKill(complete));

        public static int PauseAll() => TweenLoop.ForEach(null, t => t.paused = true);

        public static int PlayAll() => TweenLoop.ForEach(null, t => t.paused = false);
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
            => TweenLoop.Add(new ValueTweener { delay = delay, unscaled = ignoreTimeScale, ease = Ease.Linear, onComplete = callback });
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) => t.DoKill(complete);

        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new WaitTween(t);

        sealed class WaitTween : CustomYieldInstruction
        {
            readonly Tween _t;
            public WaitTween(Tween t) { _t = t; }
            public override bool keepWaiting => _t != null && !_t.killed && !_t.complete;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
    }
}

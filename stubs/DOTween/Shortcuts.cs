// Stand-in for DOTween (DG.Tweening): the shortcut extension methods the scripts call (transform, camera, material, audio, sprite, UI, TMP).
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOColor(this Material target, Color endValue, float duration)
            => TweenLoop.To(target, duration, () => target.color, v => target.color = v, endValue, TweenLoop.Lerp);

        public static Tweener DOFarClipPlane(this Camera target, float endValue, float duration)
            => TweenLoop.To(target, duration, () => target.farClipPlane, v => target.farClipPlane = v, endValue, TweenLoop.Lerp);

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
            => TweenLoop.To(target, duration, () => target.orthographicSize, v => target.orthographicSize = v, endValue, TweenLoop.Lerp);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => TweenLoop.To(target, duration, () => target.localPosition.x,
                v => { Vector3 p = target.localPosition; p.x = snapping ? MathF.Round(v) : v; target.localPosition = p; }, endValue, TweenLoop.Lerp);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => TweenLoop.To(target, duration, () => target.localPosition.y,
                v => { Vector3 p = target.localPosition; p.y = snapping ? MathF.Round(v) : v; target.localPosition = p; }, endValue, TweenLoop.Lerp);

        // Fast: each axis turns the short way (at most 180 degrees) from the current angles to the target angles.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 to = default;
            Func<float, float, float> shortest = (a, b) => a + (((b - a) % 360f + 540f) % 360f - 180f);
            return TweenLoop.To(target, duration, () =>
                {
                    Vector3 from = target.localRotation.eulerAngles;
                    to = new Vector3(shortest(from.x, endValue.x), shortest(from.y, endValue.y), shortest(from.z, endValue.z));
                    return from;
                },
                v => target.localRotation = Quaternion.Euler(v), endValue, (a, b, t) => TweenLoop.Lerp(a, to, t));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => TweenLoop.To(target, duration, () => target.localScale, v => target.localScale = v,
                new Vector3(endValue, endValue, endValue), TweenLoop.Lerp);

        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3, int vibrato = 10, float randomness = 90, bool fadeOut = true)
            => Shake(target, duration, strength, vibrato, randomness, fadeOut, false);

        public static Tweener DOShakeRotation(this Camera target, float duration, float strength = 90, int vibrato = 10, float randomness = 90, bool fadeOut = true)
            => Shake(target, duration, strength, vibrato, randomness, fadeOut, true);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static int DOKill(this Material target, bool complete = false) => DOTween.Kill(target, complete);

        /// <summary>
        /// The shared generator uses a fixed seed, so every run replays the same sequence of shake
        /// offsets. DOTween's shakes draw from Unity's Random and differ from run to run.
        /// </summary>
        static readonly System.Random rng = new System.Random(7);

        // Moves the camera's local position in x/y (or turns it around z) through vibrato-per-second random offsets, each
        // turned about 180 degrees (± randomness) from the last, shrinking when fadeOut, and puts it back at the end.
        static Tweener Shake(Camera cam, float duration, float strength, int vibrato, float randomness, bool fadeOut, bool rotation)
        {
            var tw = new ValueTweener { target = cam, duration = duration };
            Transform tr = null;
            Vector3 startPos = default;
            Quaternion startRot = default;
            float[] ox = null, oy = null;
            tw.startup = () =>
            {
                tr = cam.transform;
                startPos = tr.localPosition;
                startRot = tr.localRotation;
                int n = Math.Max(1, (int)(duration * vibrato));
                ox = new float[n + 1];
                oy = new float[n + 1];
                double angle = rng.NextDouble() * 360.0;
                for (int i = 0; i < n; i++)
                {
                    if (i > 0) angle += 180.0 + (rng.NextDouble() * 2.0 - 1.0) * randomness;
                    float amp = strength * (fadeOut ? 1f - (float)i / n : 1f);
                    ox[i] = amp * (float)Math.Cos(angle * Math.PI / 180.0);
                    oy[i] = amp * (float)Math.Sin(angle * Math.PI / 180.0);
                }
            };
            tw.apply = (e, raw) =>
            {
                if (e >= 1f) { if (rotation) tr.localRotation = startRot; else tr.localPosition = startPos; return; }
                int n = ox.Length - 1;
                float pos = Math.Max(0f, e) * n;
                int k = Math.Min((int)pos, n - 1);
                float f = pos - k;
                float x = TweenLoop.Lerp(ox[k], ox[k + 1], f), y = TweenLoop.Lerp(oy[k], oy[k + 1], f);
                if (rotation) tr.localRotation = startRot * Quaternion.Euler(0f, 0f, x);
                else tr.localPosition = new Vector3(startPos.x + x, startPos.y + y, startPos.z);
            };
            return TweenLoop.Add(tw);
        }
    }

    public static class DOTweenModuleAudio
    {
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
            => TweenLoop.To(target, duration, () => target.volume, v => target.volume = v, Math.Clamp(endValue, 0f, 1f), TweenLoop.Lerp);

        public static Tweener DOSetFloat(this AudioMixer target, string floatName, float endValue, float duration)
            => TweenLoop.To(target, duration, () => target.GetFloat(floatName, out float v) ? v : 0f,
                v => target.SetFloat(floatName, v), endValue, TweenLoop.Lerp);
    }

    public static class DOTweenModuleSprite
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => TweenLoop.To(target, duration, () => target.color.a,
                v => { Color c = target.color; c.a = v; target.color = c; }, endValue, TweenLoop.Lerp);
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => TweenLoop.To(target, duration, () => target.anchoredPosition,
                v => target.anchoredPosition = snapping ? new Vector2(MathF.Round(v.x), MathF.Round(v.y)) : v, endValue, TweenLoop.Lerp);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => TweenLoop.To(target, duration, () => target.anchoredPosition.y,
                v => { Vector2 p = target.anchoredPosition; p.y = snapping ? MathF.Round(v) : v; target.anchoredPosition = p; }, endValue, TweenLoop.Lerp);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => TweenLoop.To(target, duration, () => target.alpha, v => target.alpha = v, endValue, TweenLoop.Lerp);
    }

    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOFade(this TMP_Text target, float endValue, float duration)
            => TweenLoop.To(target, duration, () => target.alpha, v => target.alpha = v, endValue, TweenLoop.Lerp);
    }
}

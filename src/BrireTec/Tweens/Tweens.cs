/*
 * Animates properties of a GameObject over time with a coroutine, moving each requested UI,
 * transform, material or fill value from what it is when the coroutine starts to a target value
 * held on a Tween. The two TweenTo extensions start TweenToCoroutine on a MonoBehaviour and record
 * the returned Coroutine and that behaviour on the Tween, and CancelTween uses those two fields to
 * stop it. The coroutine reads start values and waits an initial delay. It then runs one or more
 * passes: each pass waits a repeat delay, may swap start and target, interpolates frame by frame
 * through the Tween's easing function, and ends by snapping to the exact targets. Callbacks fire
 * at start, on each repeat and at completion, and a stopped coroutine fires none of the remaining
 * ones.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BrireTec.Tweens
{
    /// <summary>
    /// Static holder for the MonoBehaviour extension methods and the coroutine. It keeps no state
    /// of its own, so all per-animation state lives either on the Tween object or in the
    /// coroutine's locals.
    /// </summary>
    public static class Tweens
    {
        /// <summary>
        /// Starts an already built Tween on the given behaviour, so the coroutine's lifetime is
        /// tied to that behaviour's StartCoroutine and StopCoroutine. It returns the same Tween so
        /// the caller can cancel it or chain further work.
        /// </summary>
        public static Tween TweenTo(this MonoBehaviour mb, Tween tween)
        {
            // StartCoroutine runs the coroutine body up to its first yield before returning. With
            // no delays, the start values are read and onStart fires before coroutine and
            // behaviour are assigned here. With no delays, zero time and a single pass, the whole
            // tween, onComplete included, finishes inside this call.
            tween.coroutine = mb.StartCoroutine(TweenToCoroutine(tween));
            // The behaviour is stored so CancelTween(Tween) can call StopCoroutine on the same
            // MonoBehaviour that started the coroutine, which is the one that owns it.
            tween.behaviour = mb;
            return tween;
        }

        /// <summary>
        /// Convenience overload that gathers every tweenable property as an optional argument. The
        /// coroutine animates only the properties whose Tween field is non-null and leaves null
        /// ones untouched. It builds a new Tween from the arguments, then starts it the same way as
        /// the single-argument overload.
        /// </summary>
        public static Tween TweenTo(this MonoBehaviour mb, GameObject gameObject, float time, bool timeScaled = false, Easer ease = null, float? delay = null, float? repeatDelay = null,
            int? repeatCount = null, bool? reverse = null, float? alpha = null,
            float? anchoredX = null, float? anchoredY = null, Vector2? sizeDelta = null,
            float? fillAmount = null, float? scaleX = null, float? scaleY = null,
            float? rotationX = null, float? rotationY = null, float? rotationZ = null,
            float? trRotationX = null, float? trRotationY = null, float? trRotationZ = null,
            Color? materialColor = null, Color? spriteRendererColor = null,
            float? positionX = null, float? positionY = null, float? positionZ = null,
            float? localPositionX = null, float? localPositionY = null, float? localPositionZ = null,
            float? localScaleX = null, float? localScaleY = null, float? localScaleZ = null,
            Vector3? trPositionVector = null, Vector3? trLocalPositionVector = null,
            Quaternion? trRotationQuaternion = null, Quaternion? trLocalRotationQuaternion = null,
            UnityAction onStart = null, UnityAction onRepeat = null, UnityAction onComplete = null)
        {
            // Arguments are passed by position, so their order here has to match the Tween
            // constructor's parameter order. Two swapped floats of the same type would still
            // compile and would drive the wrong property.
            Tween tween = new Tween(gameObject, time, timeScaled, ease, delay, repeatDelay,
            repeatCount, reverse, alpha, anchoredX, anchoredY, sizeDelta, fillAmount, scaleX, scaleY, rotationX, rotationY, rotationZ, trRotationX, trRotationY, trRotationZ, materialColor, spriteRendererColor,
            positionX, positionY, positionZ, localPositionX, localPositionY, localPositionZ, localScaleX, localScaleY, localScaleZ, trPositionVector, trLocalPositionVector,
            trRotationQuaternion, trLocalRotationQuaternion, onStart, onRepeat, onComplete);
            // Same ordering as the other overload: the coroutine may already have run to its first
            // yield, or to completion, before coroutine and behaviour are stored.
            tween.coroutine = mb.StartCoroutine(TweenToCoroutine(tween));
            tween.behaviour = mb;
            return tween;
        }

        /// <summary>
        /// Stops a coroutine by its handle on the given behaviour. Because the coroutine is
        /// abandoned rather than finished, onComplete and onEnd are not invoked. The animated
        /// properties keep whatever intermediate values they last received.
        /// </summary>
        public static void CancelTween(this MonoBehaviour mb, Coroutine co)
        {
            mb.StopCoroutine(co);
        }

        /// <summary>
        /// Cancels through the handles recorded by TweenTo. A null Tween, or one whose coroutine or
        /// behaviour was never set, is ignored rather than raising.
        /// </summary>
        public static void CancelTween(Tween tween)
        {
            // The check covers a null argument and a Tween that was built but never started. It
            // does not tell whether the coroutine is still running.
            if (tween != null && tween.behaviour != null && tween.coroutine != null)
            {
                tween.behaviour.StopCoroutine(tween.coroutine);
            }
        }

        /// <summary>
        /// Coroutine that drives one Tween. It snapshots start values and ranges into locals, waits
        /// tween.delay, fires onStart, then runs repeatCount passes, forever when repeatCount is 0.
        /// Start values are read once here, not before each pass, so later passes reuse them unless
        /// a reverse swap replaces them. When reversing it rewrites the Tween's target fields, so
        /// afterwards the Tween instance holds the last leg's targets.
        /// </summary>
        public static IEnumerator TweenToCoroutine(Tween tween)
        {
            // Time spent in the current pass. It is reset to zero after each pass and compared
            // against tweenTime to decide when the pass ends.
            float elapsed = 0.0f;
            // Pass length in seconds, read once, so changing tween.time after the start has no
            // effect. A value of zero or less skips the per-frame loop, and each pass then jumps
            // straight to the targets.
            float tweenTime = tween.time;
            // Seconds still to wait, counted down in place. Both waits default to 0, so a null
            // tween.delay or tween.repeatDelay means no wait.
            float delay = 0.0f;
            float repeatDelay = 0.0f;
            // Number of finished passes. It is incremented after each pass's final snap, not when
            // the pass begins.
            int count = 0;


            // Marks endless repetition. It is set only when tween.repeatCount is exactly 0.
            bool loop = false;
            // One pass when repeatCount is null. A negative value makes count < repeatCount false
            // from the start, so no pass runs, but onStart and onComplete still fire.
            int repeatCount = 1;
            bool reverse = false;
            if (tween.repeatCount != null)
            {
                repeatCount = tween.repeatCount.Value;
                if (repeatCount == 0)
                {
                    loop = true;
                    // count is still 0 here, so repeatCount becomes 1. After every pass it is
                    // raised to count + 1, so the pass loop's condition never becomes false and
                    // only StopCoroutine ends the tween.
                    repeatCount = count + 1;
                }
            }
            // With reverse, each pass after the first runs back toward the previous pass's start,
            // through the swap block at the top of the pass.
            if (tween.reverse != null)
            {
                reverse = tween.reverse.Value;
            }


            // Scalar properties all follow one pattern: start is the current value and range is
            // target minus start, so a frame's value is start + range * ease(t). Example: alpha at
            // 0.2 with target 1 gives range 0.8, and at ease 0.5 the group shows 0.6. Properties
            // that are not requested keep start and range at 0 and are never written.
            float startAlpha = 0.0f;
            float rangeAlpha = 0.0f;
            if (tween.alpha != null)
            {
                // GetComponent is used without a check, so the object must carry a CanvasGroup
                // when alpha is requested. Otherwise reading alpha throws here, before any delay
                // or callback.
                startAlpha = tween.gameObject.GetComponent<CanvasGroup>().alpha;
                rangeAlpha = tween.alpha.Value - startAlpha;
            }

            float startAnchoredX = 0.0f;
            float rangeAnchoredX = 0.0f;
            if (tween.anchoredX != null)
            {
                // Anchored X and Y are tracked separately so either axis can be animated alone.
                // Each write keeps the other axis at its current value.
                startAnchoredX = tween.gameObject.GetComponent<RectTransform>().anchoredPosition.x;
                rangeAnchoredX = tween.anchoredX.Value - startAnchoredX;
            }

            float startAnchoredY = 0.0f;
            float rangeAnchoredY = 0.0f;
            if (tween.anchoredY != null)
            {
                startAnchoredY = tween.gameObject.GetComponent<RectTransform>().anchoredPosition.y;
                rangeAnchoredY = tween.anchoredY.Value - startAnchoredY;
            }

            // Vector targets use a distance instead of a per-component range. Range is the
            // straight-line distance, and each frame MoveTowards steps that distance times the
            // eased fraction from the start toward the target. Example: start (100, 50) and target
            // (200, 50) give range 100, and at ease 0.25 the size is (125, 50).
            Vector2 startSizeDelta = Vector2.zero;
            float rangeSizeDelta = 0.0f;
            if (tween.sizeDelta != null)
            {
                startSizeDelta = tween.gameObject.GetComponent<RectTransform>().sizeDelta;
                // MoveTowards stops at the target, so an ease value above 1 cannot push sizeDelta
                // past it. The scalar properties, computed as start + range * ease, do extrapolate
                // past their targets in that case.
                rangeSizeDelta = Vector2.Distance(tween.sizeDelta.Value, startSizeDelta);
            }

            float startFillAmount = 0.0f;
            float rangeFillAmount = 0.0f;
            if (tween.fillAmount != null)
            {
                // Needs a UI Image on the object, whose fillAmount is the value being tweened.
                startFillAmount = tween.gameObject.GetComponent<Image>().fillAmount;
                rangeFillAmount = tween.fillAmount.Value - startFillAmount;
            }

            float startScaleX = 0.0f;
            float rangeScaleX = 0.0f;
            if (tween.scaleX != null)
            {
                // scaleX and scaleY go through RectTransform and so need one, while localScaleX,
                // localScaleY and localScaleZ further down use the plain Transform. Both groups
                // read and write the same localScale.
                startScaleX = tween.gameObject.GetComponent<RectTransform>().localScale.x;
                rangeScaleX = tween.scaleX.Value - startScaleX;
            }

            float startScaleY = 0.0f;
            float rangeScaleY = 0.0f;
            if (tween.scaleY != null)
            {
                startScaleY = tween.gameObject.GetComponent<RectTransform>().localScale.y;
                rangeScaleY = tween.scaleY.Value - startScaleY;
            }

            float startRotationX = 0.0f;
            float rangeRotationX = 0.0f;
            if (tween.rotationX != null)
            {
                // Euler angles read back from a rotation come in the 0 to 360 range, and range is
                // the plain difference. So going from a read-back 350 to a target of 10 sweeps
                // through -340 degrees rather than +20.
                startRotationX = tween.gameObject.GetComponent<RectTransform>().localRotation.eulerAngles.x;
                rangeRotationX = tween.rotationX.Value - startRotationX;
            }

            float startRotationY = 0.0f;
            float rangeRotationY = 0.0f;
            if (tween.rotationY != null)
            {
                startRotationY = tween.gameObject.GetComponent<RectTransform>().localRotation.eulerAngles.y;
                rangeRotationY = tween.rotationY.Value - startRotationY;
            }

            float startRotationZ = 0.0f;
            float rangeRotationZ = 0.0f;
            if (tween.rotationZ != null)
            {
                startRotationZ = tween.gameObject.GetComponent<RectTransform>().localRotation.eulerAngles.z;
                rangeRotationZ = tween.rotationZ.Value - startRotationZ;
            }

            float startTrRotationX = 0.0f;
            float rangeTrRotationX = 0.0f;
            if (tween.trRotationX != null)
            {
                // The trRotation X, Y and Z values read the world rotation from
                // transform.rotation, whereas rotationX, rotationY and rotationZ above use the
                // RectTransform's localRotation.
                startTrRotationX = tween.gameObject.transform.rotation.eulerAngles.x;
                rangeTrRotationX = tween.trRotationX.Value - startTrRotationX;
            }

            float startTrRotationY = 0.0f;
            float rangeTrRotationY = 0.0f;
            if (tween.trRotationY != null)
            {
                startTrRotationY = tween.gameObject.transform.rotation.eulerAngles.y;
                rangeTrRotationY = tween.trRotationY.Value - startTrRotationY;
            }

            float startTrRotationZ = 0.0f;
            float rangeTrRotationZ = 0.0f;
            if (tween.trRotationZ != null)
            {
                startTrRotationZ = tween.gameObject.transform.rotation.eulerAngles.z;
                rangeTrRotationZ = tween.trRotationZ.Value - startTrRotationZ;
            }

            // Colors keep no range; each frame uses Color.Lerp between the start color and the
            // target color. White is only the default when the color is not requested, and it is
            // not written in that case.
            Color startMaterialColor = Color.white;
            if (tween.materialColor != null)
            {
                // Accessing Renderer.material gives this renderer its own material instance, so
                // the tween changes only this object's color and not a shared material asset.
                startMaterialColor = tween.gameObject.GetComponent<Renderer>().material.color;
            }

            Color startSpriteRendererColor = Color.white;
            if (tween.spriteRendererColor != null)
            {
                // The sprite color is read from and written to the SpriteRenderer's material
                // color, not to SpriteRenderer.color. A tint set through SpriteRenderer.color is
                // therefore not where this tween starts from.
                startSpriteRendererColor = tween.gameObject.GetComponent<SpriteRenderer>().material.color;
            }

            float startPositionX = 0.0f;
            float rangePositionX = 0.0f;
            if (tween.positionX != null)
            {
                // World position axes. Each write rebuilds the position from the current values of
                // the other two axes, so positionX and positionY tweened together do not overwrite
                // each other within a frame.
                startPositionX = tween.gameObject.GetComponent<Transform>().position.x;
                rangePositionX = tween.positionX.Value - startPositionX;
            }

            float startPositionY = 0.0f;
            float rangePositionY = 0.0f;
            if (tween.positionY != null)
            {
                startPositionY = tween.gameObject.GetComponent<Transform>().position.y;
                rangePositionY = tween.positionY.Value - startPositionY;
            }

            float startPositionZ = 0.0f;
            float rangePositionZ = 0.0f;
            if (tween.positionZ != null)
            {
                startPositionZ = tween.gameObject.GetComponent<Transform>().position.z;
                rangePositionZ = tween.positionZ.Value - startPositionZ;
            }

            float startLocalPositionX = 0.0f;
            float rangeLocalPositionX = 0.0f;
            if (tween.localPositionX != null)
            {
                // Local position axes work like the world ones, but relative to the parent.
                startLocalPositionX = tween.gameObject.GetComponent<Transform>().localPosition.x;
                rangeLocalPositionX = tween.localPositionX.Value - startLocalPositionX;
            }

            float startLocalPositionY = 0.0f;
            float rangeLocalPositionY = 0.0f;
            if (tween.localPositionY != null)
            {
                startLocalPositionY = tween.gameObject.GetComponent<Transform>().localPosition.y;
                rangeLocalPositionY = tween.localPositionY.Value - startLocalPositionY;
            }

            float startLocalPositionZ = 0.0f;
            float rangeLocalPositionZ = 0.0f;
            if (tween.localPositionZ != null)
            {
                startLocalPositionZ = tween.gameObject.GetComponent<Transform>().localPosition.z;
                rangeLocalPositionZ = tween.localPositionZ.Value - startLocalPositionZ;
            }

            float startLocalScaleX = 0.0f;
            float rangeLocalScaleX = 0.0f;
            if (tween.localScaleX != null)
            {
                startLocalScaleX = tween.gameObject.GetComponent<Transform>().localScale.x;
                rangeLocalScaleX = tween.localScaleX.Value - startLocalScaleX;
            }

            float startLocalScaleY = 0.0f;
            float rangeLocalScaleY = 0.0f;
            if (tween.localScaleY != null)
            {
                startLocalScaleY = tween.gameObject.GetComponent<Transform>().localScale.y;
                rangeLocalScaleY = tween.localScaleY.Value - startLocalScaleY;
            }

            float startLocalScaleZ = 0.0f;
            float rangeLocalScaleZ = 0.0f;
            if (tween.localScaleZ != null)
            {
                startLocalScaleZ = tween.gameObject.GetComponent<Transform>().localScale.z;
                rangeLocalScaleZ = tween.localScaleZ.Value - startLocalScaleZ;
            }

            // The whole-vector position tweens use the same distance and MoveTowards scheme as
            // sizeDelta, here in world space.
            Vector3 startTrPositionVector = Vector3.zero;
            float rangeTrPositionVector = 0.0f;
            if (tween.trPositionVector != null)
            {
                startTrPositionVector = tween.gameObject.GetComponent<Transform>().position;
                // A start equal to the target gives distance 0, so every frame writes the start
                // and the final snap writes the same point.
                rangeTrPositionVector = Vector3.Distance(tween.trPositionVector.Value, startTrPositionVector);
            }

            Vector3 startTrLocalPositionVector = Vector3.zero;
            float rangeTrLocalPositionVector = 0.0f;
            if (tween.trLocalPositionVector != null)
            {
                startTrLocalPositionVector = tween.gameObject.GetComponent<Transform>().localPosition;
                rangeTrLocalPositionVector = Vector3.Distance(tween.trLocalPositionVector.Value, startTrLocalPositionVector);
            }

            // Quaternion tweens use the angle in degrees between start and target as the range.
            // RotateTowards then turns from the start by that angle times the eased fraction, and
            // like MoveTowards it does not rotate past the target.
            Quaternion startTrRotationQuaternion = Quaternion.identity;
            float rangeTrRotationQuaternion = 0.0f;
            if (tween.trRotationQuaternion != null)
            {
                startTrRotationQuaternion = tween.gameObject.transform.rotation;
                // Example: a start of identity and a target of 90 degrees about Y give range 90,
                // and at ease 0.5 RotateTowards yields 45 degrees about Y.
                rangeTrRotationQuaternion = Quaternion.Angle(tween.trRotationQuaternion.Value, startTrRotationQuaternion);
            }

            Quaternion startTrLocalRotationQuaternion = Quaternion.identity;
            float rangeTrLocalRotationQuaternion = 0.0f;
            if (tween.trLocalRotationQuaternion != null)
            {
                startTrLocalRotationQuaternion = tween.gameObject.transform.localRotation;
                rangeTrLocalRotationQuaternion = Quaternion.Angle(tween.trLocalRotationQuaternion.Value, startTrLocalRotationQuaternion);
            }

            // Delays are read after the start values are captured. If other code changes a
            // requested property during the delay, the first pass overwrites that change from the
            // captured start.
            if (tween.delay != null)
            {
                delay = tween.delay.Value;
            }

            // repeatDelay is armed here as well, so the first pass waits tween.repeatDelay on top
            // of tween.delay. With delay 1 and repeatDelay 0.5, the motion starts about 1.5
            // seconds after TweenTo.
            if(tween.repeatDelay != null)
            {
                repeatDelay = tween.repeatDelay.Value;
            }

            // Counts down one frame at a time and ends on the first frame where the remainder
            // drops to zero or below, so the real wait is rounded up to whole frames.
            while (delay > 0.0f)
            {
                if (tween.timeScaled)
                {
                    // With timeScaled the wait uses scaled time, so a Time.timeScale of 0 holds
                    // the tween in place. Otherwise it uses unscaled time and keeps running while
                    // the game is paused.
                    delay -= Time.deltaTime;
                }
                else
                {
                    delay -= Time.unscaledDeltaTime;
                }
                // yield return 0 resumes the coroutine on the next frame.
                yield return 0;
            }

            // onStart fires once, after the initial delay and before the first pass's repeat
            // delay, not once per pass.
            if (tween.onStart!=null)
            {
                tween.onStart.Invoke();
            }

            // Each iteration is one pass: repeat-delay wait, onRepeat, reverse or reset check,
            // interpolation loop, final snap, then the counter and delay bookkeeping.
            while (count < repeatCount)
            {
                // The same countdown as the initial delay, with the same time source. It is
                // re-armed at the end of a pass only under the rules further down, so some passes
                // start without any wait.
                while (repeatDelay > 0.0f)
                {
                    if (tween.timeScaled)
                    {
                        repeatDelay -= Time.deltaTime;
                    }
                    else
                    {
                        repeatDelay -= Time.unscaledDeltaTime;
                    }
                    yield return 0;
                }

                // The count > 0 test skips onRepeat on the first pass, so with repeatCount 3 it
                // fires twice, before the second and third passes.
                if (count > 0 && tween.onRepeat != null)
                {
                    tween.onRepeat.Invoke();
                }

                //reverse
                if (tween.alpha != null)
                {
                    // At the start of a pass, a property found exactly at its target is either
                    // reversed or reset. With reverse, the target becomes the old start and the
                    // start becomes the current value, so the pass runs back. Without reverse, the
                    // property snaps to its start so the same leg replays. A property not exactly
                    // at its target, as on a normal first pass, interpolates from its captured
                    // start.
                    CanvasGroup canvasGroup = tween.gameObject.GetComponent<CanvasGroup>();
                    // The float comparison is exact. The previous pass ended by assigning
                    // tween.alpha.Value, so the read-back value normally matches; if other code
                    // changes alpha in between, the match fails and no swap happens.
                    if (canvasGroup.alpha == tween.alpha.Value)
                    {
                        if (reverse)
                        {
                            // Writing the old start into tween.alpha changes the caller's Tween
                            // object. After an odd number of swaps, its alpha field holds the
                            // original start value.
                            tween.alpha = startAlpha;
                            // Order matters here. The target is overwritten from the old start
                            // before the start is replaced, and the range is recomputed last from
                            // the new pair.
                            startAlpha = canvasGroup.alpha;
                            rangeAlpha = tween.alpha.Value - startAlpha;
                        }
                        else
                        {
                            // Without reverse the value is put back to the captured start before
                            // interpolating, and the first frame of the pass then writes start +
                            // range * ease(0).
                            canvasGroup.alpha = startAlpha;
                        }
                    }
                }
                if (tween.anchoredX != null)
                {
                    RectTransform rectTransform = tween.gameObject.GetComponent<RectTransform>();
                    // The anchored, size, fill, scale and rotation blocks below repeat the alpha
                    // pattern, each on its own property. They differ only in which component they
                    // read and which they write back.
                    if (rectTransform.anchoredPosition.x == tween.anchoredX.Value)
                    {
                        if (reverse)
                        {
                            tween.anchoredX = startAnchoredX;
                            startAnchoredX = rectTransform.anchoredPosition.x;
                            rangeAnchoredX = tween.anchoredX.Value - startAnchoredX;
                        }
                        else
                        {
                            // Only the X component is reset; Y keeps its current value and is
                            // handled by its own block.
                            rectTransform.anchoredPosition = new Vector2(startAnchoredX, rectTransform.anchoredPosition.y);
                        }
                    }
                }
                if (tween.anchoredY != null)
                {
                    RectTransform rectTransform = tween.gameObject.GetComponent<RectTransform>();
                    if (rectTransform.anchoredPosition.y == tween.anchoredY.Value)
                    {
                        if (reverse)
                        {
                            tween.anchoredY = startAnchoredY;
                            startAnchoredY = rectTransform.anchoredPosition.y;
                            rangeAnchoredY = tween.anchoredY.Value - startAnchoredY;
                        }
                        else
                        {
                            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, startAnchoredY);
                        }
                    }
                }
                if (tween.sizeDelta != null)
                {
                    RectTransform rectTransform = tween.gameObject.GetComponent<RectTransform>();
                    // Vector2 == in Unity is an approximate comparison, unlike the exact float
                    // checks used for the scalar properties.
                    if (rectTransform.sizeDelta == tween.sizeDelta.Value)
                    {
                        if (reverse)
                        {
                            tween.sizeDelta = startSizeDelta;
                            startSizeDelta = rectTransform.sizeDelta;
                            // The new range is the distance from the swapped-in start back to the
                            // old start.
                            rangeSizeDelta = Vector2.Distance(tween.sizeDelta.Value, startSizeDelta);
                        }
                        else
                        {
                            rectTransform.sizeDelta = startSizeDelta;
                        }
                    }
                }
                if (tween.fillAmount != null)
                {
                    float fillAmount = tween.gameObject.GetComponent<Image>().fillAmount;
                    // fillAmount is read into a local here, and that local becomes the new start
                    // when reversing.
                    if (fillAmount == tween.fillAmount.Value)
                    {
                        if (reverse)
                        {
                            tween.fillAmount = startFillAmount;
                            startFillAmount = fillAmount;
                            rangeFillAmount = tween.fillAmount.Value - startFillAmount;
                        }
                        else
                        {
                            tween.gameObject.GetComponent<Image>().fillAmount = startFillAmount;
                        }
                    }
                }
                if (tween.scaleX != null)
                {
                    RectTransform rectTransform = tween.gameObject.GetComponent<RectTransform>();
                    if (rectTransform.localScale.x == tween.scaleX.Value)
                    {
                        if (reverse)
                        {
                            tween.scaleX = startScaleX;
                            startScaleX = rectTransform.localScale.x;
                            rangeScaleX = tween.scaleX.Value - startScaleX;
                        }
                        else
                        {
                            rectTransform.localScale = new Vector3(startScaleX, rectTransform.localScale.y, rectTransform.localScale.z);
                        }
                    }
                }
                if (tween.scaleY != null)
                {
                    RectTransform rectTransform = tween.gameObject.GetComponent<RectTransform>();
                    if (rectTransform.localScale.y == tween.scaleY.Value)
                    {
                        if (reverse)
                        {
                            tween.scaleY = startScaleY;
                            startScaleY = rectTransform.localScale.y;
                            rangeScaleY = tween.scaleY.Value - startScaleY;
                        }
                        else
                        {
                            rectTransform.localScale = new Vector3(rectTransform.localScale.x, startScaleY, rectTransform.localScale.z);
                        }
                    }
                }
                if (tween.rotationX != null)
                {
                    RectTransform rectTransform = tween.gameObject.GetComponent<RectTransform>();
                    // The check reads the Euler angle back from the stored quaternion, so it
                    // matches only when that read-back value equals the target exactly.
                    if (rectTransform.localRotation.eulerAngles.x == tween.rotationX.Value)
                    {
                        if (reverse)
                        {
                            tween.rotationX = startRotationX;
                            startRotationX = rectTransform.localRotation.eulerAngles.x;
                            rangeRotationX = tween.rotationX.Value - startRotationX;
                        }
                        else
                        {
                            rectTransform.localRotation = Quaternion.Euler(startRotationX, rectTransform.localRotation.eulerAngles.y, rectTransform.localRotation.eulerAngles.z);
                        }
                    }
                }
                if (tween.rotationY != null)
                {
                    RectTransform rectTransform = tween.gameObject.GetComponent<RectTransform>();
                    if (rectTransform.localRotation.eulerAngles.y == tween.rotationY.Value)
                    {
                        if (reverse)
                        {
                            tween.rotationY = startRotationY;
                            startRotationY = rectTransform.localRotation.eulerAngles.y;
                            rangeRotationY = tween.rotationY.Value - startRotationY;
                        }
                        else
                        {
                            rectTransform.localRotation = Quaternion.Euler(rectTransform.localRotation.eulerAngles.x, startRotationY, rectTransform.localRotation.eulerAngles.z);
                        }
                    }
                }
                if (tween.rotationZ != null)
                {
                    RectTransform rectTransform = tween.gameObject.GetComponent<RectTransform>();
                    if (rectTransform.localRotation.eulerAngles.z == tween.rotationZ.Value)
                    {
                        if (reverse)
                        {
                            tween.rotationZ = startRotationZ;
                            startRotationZ = rectTransform.localRotation.eulerAngles.z;
                            rangeRotationZ = tween.rotationZ.Value - startRotationZ;
                        }
                        else
                        {
                            rectTransform.localRotation = Quaternion.Euler(rectTransform.localRotation.eulerAngles.x, rectTransform.localRotation.eulerAngles.y, startRotationZ);
                        }
                    }
                }
                if (tween.trRotationX != null)
                {
                    Transform transform = tween.gameObject.transform;
                    // The world-rotation axes follow the same pattern on transform.rotation.
                    if (transform.rotation.eulerAngles.x == tween.trRotationX.Value)
                    {
                        if (reverse)
                        {
                            tween.trRotationX = startTrRotationX;
                            startTrRotationX = transform.rotation.eulerAngles.x;
                            rangeTrRotationX = tween.trRotationX.Value - startTrRotationX;
                        }
                        else
                        {
                            transform.rotation = Quaternion.Euler(startTrRotationX, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
                        }
                    }
                }
                if (tween.trRotationY != null)
                {
                    Transform transform = tween.gameObject.transform;
                    if (transform.rotation.eulerAngles.y == tween.trRotationY.Value)
                    {
                        if (reverse)
                        {
                            tween.trRotationY = startTrRotationY;
                            startTrRotationY = transform.rotation.eulerAngles.y;
                            rangeTrRotationY = tween.trRotationY.Value - startTrRotationY;
                        }
                        else
                        {
                            transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, startTrRotationY, transform.rotation.eulerAngles.z);
                        }
                    }
                }
                if (tween.trRotationZ != null)
                {
                    Transform transform = tween.gameObject.transform;
                    if (transform.rotation.eulerAngles.z == tween.trRotationZ.Value)
                    {
                        if (reverse)
                        {
                            tween.trRotationZ = startTrRotationZ;
                            startTrRotationZ = transform.rotation.eulerAngles.z;
                            rangeTrRotationZ = tween.trRotationZ.Value - startTrRotationZ;
                        }
                        else
                        {
                            transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, startTrRotationZ);
                        }
                    }
                }
                if (tween.materialColor != null)
                {
                    Color color = tween.gameObject.GetComponent<Renderer>().material.color;
                    // Colors have only the reverse branch. Without reverse nothing is reset here,
                    // and each frame's Lerp starts again from the captured start color.
                    if (color == tween.materialColor.Value)
                    {
                        if (reverse)
                        {
                            tween.materialColor = startMaterialColor;
                            // There is no range to recompute, because Color.Lerp takes both end
                            // colors directly each frame.
                            startMaterialColor = color;
                        }
                    }
                }
                // Same handling for the SpriteRenderer's material color.
                if (tween.spriteRendererColor != null)
                {
                    Color color = tween.gameObject.GetComponent<SpriteRenderer>().material.color;
                    if (color == tween.spriteRendererColor.Value)
                    {
                        if (reverse)
                        {
                            tween.spriteRendererColor = startSpriteRendererColor;
                            startSpriteRendererColor = color;
                        }
                    }
                }
                if (tween.positionX != null)
                {
                    Transform transform = tween.gameObject.GetComponent<Transform>();
                    // The position, local position and local scale axes repeat the scalar pattern
                    // on the Transform.
                    if (transform.position.x == tween.positionX.Value)
                    {
                        if (reverse)
                        {
                            tween.positionX = startPositionX;
                            startPositionX = transform.position.x;
                            rangePositionX = tween.positionX.Value - startPositionX;
                        }
                        else
                        {
                            transform.position = new Vector3(startPositionX, transform.position.y, transform.position.z);
                        }
                    }
                }
                if (tween.positionY != null)
                {
                    Transform transform = tween.gameObject.GetComponent<Transform>();
                    if (transform.position.y == tween.positionY.Value)
                    {
                        if (reverse)
                        {
                            tween.positionY = startPositionY;
                            startPositionY = transform.position.y;
                            rangePositionY = tween.positionY.Value - startPositionY;
                        }
                        else
                        {
                            transform.position = new Vector3(transform.position.x, startPositionY, transform.position.z);
                        }
                    }
                }
                if (tween.positionZ != null)
                {
                    Transform transform = tween.gameObject.GetComponent<Transform>();
                    if (transform.position.z == tween.positionZ.Value)
                    {
                        if (reverse)
                        {
                            tween.positionZ = startPositionZ;
                            startPositionZ = transform.position.z;
                            rangePositionZ = tween.positionZ.Value - startPositionZ;
                        }
                        else
                        {
                            transform.position = new Vector3(transform.position.x, transform.position.y, startPositionZ);
                        }
                    }
                }
                if (tween.localPositionX != null)
                {
                    Transform transform = tween.gameObject.GetComponent<Transform>();
                    if (transform.localPosition.x == tween.localPositionX.Value)
                    {
                        if (reverse)
                        {
                            tween.localPositionX = startLocalPositionX;
                            startLocalPositionX = transform.localPosition.x;
                            rangeLocalPositionX = tween.localPositionX.Value - startLocalPositionX;
                        }
                        else
                        {
                            transform.localPosition = new Vector3(startLocalPositionX, transform.localPosition.y, transform.localPosition.z);
                        }
                    }
                }
                if (tween.localPositionY != null)
                {
                    Transform transform = tween.gameObject.GetComponent<Transform>();
                    if (transform.localPosition.y == tween.localPositionY.Value)
                    {
                        if (reverse)
                        {
                            tween.localPositionY = startLocalPositionY;
                            startLocalPositionY = transform.localPosition.y;
                            rangeLocalPositionY = tween.localPositionY.Value - startLocalPositionY;
                        }
                        else
                        {
                            transform.localPosition = new Vector3(transform.localPosition.x, startLocalPositionY, transform.localPosition.z);
                        }
                    }
                }
                if (tween.localPositionZ != null)
                {
                    Transform transform = tween.gameObject.GetComponent<Transform>();
                    if (transform.localPosition.z == tween.localPositionZ.Value)
                    {
                        if (reverse)
                        {
                            tween.localPositionZ = startLocalPositionZ;
                            startLocalPositionZ = transform.localPosition.z;
                            rangeLocalPositionZ = tween.localPositionZ.Value - startLocalPositionZ;
                        }
                        else
                        {
                            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, startLocalPositionZ);
                        }
                    }
                }
                if (tween.localScaleX != null)
                {
                    Transform transform = tween.gameObject.GetComponent<Transform>();
                    if (transform.localScale.x == tween.localScaleX.Value)
                    {
                        if (reverse)
                        {
                            tween.localScaleX = startLocalScaleX;
                            startLocalScaleX = transform.localScale.x;
                            rangeLocalScaleX = tween.localScaleX.Value - startLocalScaleX;
                        }
                        else
                        {
                            transform.localScale = new Vector3(startLocalScaleX, transform.localScale.y, transform.localScale.z);
                        }
                    }
                }
                if (tween.localScaleY != null)
                {
                    Transform transform = tween.gameObject.GetComponent<Transform>();
                    if (transform.localScale.y == tween.localScaleY.Value)
                    {
                        if (reverse)
                        {
                            tween.localScaleY = startLocalScaleY;
                            startLocalScaleY = transform.localScale.y;
                            rangeLocalScaleY = tween.localScaleY.Value - startLocalScaleY;
                        }
                        else
                        {
                            transform.localScale = new Vector3(transform.localScale.x, startLocalScaleY, transform.localScale.z);
                        }
                    }
                }
                if (tween.localScaleZ != null)
                {
                    Transform transform = tween.gameObject.GetComponent<Transform>();
                    if (transform.localScale.z == tween.localScaleZ.Value)
                    {
                        if (reverse)
                        {
                            tween.localScaleZ = startLocalScaleZ;
                            startLocalScaleZ = transform.localScale.z;
                            rangeLocalScaleZ = tween.localScaleZ.Value - startLocalScaleZ;
                        }
                        else
                        {
                            transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, startLocalScaleZ);
                        }
                    }
                }
                if (tween.trPositionVector != null)
                {
                    Transform transform = tween.gameObject.GetComponent<Transform>();
                    // Equals receives the nullable field, which boxes to a Vector3 when it has a
                    // value. This makes it an exact per-component comparison rather than Unity's
                    // approximate Vector3 ==.
                    if (transform.position.Equals(tween.trPositionVector))
                    {
                        if (reverse)
                        {
                            tween.trPositionVector = startTrPositionVector;
                            startTrPositionVector = transform.position;
                            // The range is recomputed as the distance from the new start to the
                            // new target, which equals the previous leg's distance.
                            rangeTrPositionVector = Vector3.Distance(startTrPositionVector, tween.trPositionVector.Value);
                        }
                        else
                        {
                            transform.position = startTrPositionVector;
                        }
                    }
                }
                if (tween.trLocalPositionVector != null)
                {
                    Transform transform = tween.gameObject.GetComponent<Transform>();
                    if (transform.localPosition.Equals(tween.trLocalPositionVector))
                    {
                        if (reverse)
                        {
                            tween.trLocalPositionVector = startTrLocalPositionVector;
                            startTrLocalPositionVector = transform.localPosition;
                            rangeTrLocalPositionVector = Vector3.Distance(startTrLocalPositionVector, tween.trLocalPositionVector.Value);
                        }
                        else
                        {
                            transform.localPosition = startTrLocalPositionVector;
                        }
                    }
                }
                if (tween.trRotationQuaternion != null)
                {
                    Transform transform = tween.gameObject.transform;
                    // Quaternion.Equals is likewise exact, component by component. A rotation left
                    // by the final snap matches, while one nudged by other code does not.
                    if (transform.rotation.Equals(tween.trRotationQuaternion))
                    {
                        if (reverse)
                        {
                            tween.trRotationQuaternion = startTrRotationQuaternion;
                            startTrRotationQuaternion = tween.gameObject.transform.rotation;
                            // The angle equals the previous leg's, since start and target are only
                            // exchanged.
                            rangeTrRotationQuaternion = Quaternion.Angle(startTrRotationQuaternion, tween.trRotationQuaternion.Value);
                        }
                        else
                        {
                            tween.gameObject.transform.rotation = startTrRotationQuaternion;
                        }
                    }
                }
                if (tween.trLocalRotationQuaternion != null)
                {
                    Transform transform = tween.gameObject.transform;
                    if (transform.localRotation.Equals(tween.trLocalRotationQuaternion))
                    {
                        if (reverse)
                        {
                            tween.trLocalRotationQuaternion = startTrLocalRotationQuaternion;
                            startTrLocalRotationQuaternion = tween.gameObject.transform.localRotation;
                            rangeTrLocalRotationQuaternion = Quaternion.Angle(startTrLocalRotationQuaternion, tween.trLocalRotationQuaternion.Value);
                        }
                        else
                        {
                            tween.gameObject.transform.localRotation = startTrLocalRotationQuaternion;
                        }
                    }
                }

                // Interpolation loop for one pass: each iteration writes every requested property
                // for the current elapsed time, then advances elapsed and waits a frame. Each
                // frame's value uses elapsed before that frame's delta is added, so progress
                // starts at 0 and never reaches 1 inside the loop. The exact targets are written
                // after the loop.
                while (elapsed < tweenTime)
                {
                    // The time source per frame matches the delay waits: scaled when
                    // tween.timeScaled is set, unscaled otherwise.
                    float timeDelta = 0.0f;
                    if (tween.timeScaled)
                    {
                        timeDelta = Time.deltaTime;
                    }
                    else
                    {
                        timeDelta = Time.unscaledDeltaTime;
                    }
                    // Clamping keeps elapsed from passing tweenTime. With time 1 and frames of
                    // 0.4, elapsed goes 0, 0.4, 0.8 and then 1.0 instead of 1.2, and the loop
                    // exits.
                    if (elapsed + timeDelta > tweenTime)
                    {
                        timeDelta = tweenTime - elapsed;
                    }
                    if (tween.alpha != null)
                    {
                        CanvasGroup canvasGroup = tween.gameObject.GetComponent<CanvasGroup>();
                        // elapsed / tweenTime is the linear progress, from 0 up to just below 1,
                        // and tween.ease maps it to the eased fraction. ease is called directly,
                        // once per property per frame, so it must be non-null when a pass with
                        // positive time runs.
                        canvasGroup.alpha = startAlpha + rangeAlpha * tween.ease(elapsed / tweenTime);
                    }
                    if (tween.anchoredX != null)
                    {
                        RectTransform rectTransform = tween.gameObject.GetComponent<RectTransform>();
                        float anchoredX = startAnchoredX + rangeAnchoredX * tween.ease(elapsed / tweenTime);
                        rectTransform.anchoredPosition = new Vector2(anchoredX, rectTransform.anchoredPosition.y);
                    }
                    if (tween.anchoredY != null)
                    {
                        RectTransform rectTransform = tween.gameObject.GetComponent<RectTransform>();
                        float anchoredY = startAnchoredY + rangeAnchoredY * tween.ease(elapsed / tweenTime);
                        rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, anchoredY);
                    }
                    if (tween.sizeDelta != null)
                    {
                        RectTransform rectTransform = tween.gameObject.GetComponent<RectTransform>();
                        // MoveTowards starts from the fixed start, not from the current size, so
                        // each frame's value depends only on progress and not on earlier frames.
                        rectTransform.sizeDelta = Vector2.MoveTowards(startSizeDelta, tween.sizeDelta.Value, rangeSizeDelta * tween.ease(elapsed / tweenTime));
                    }
                    if (tween.fillAmount != null)
                    {
                        tween.gameObject.GetComponent<Image>().fillAmount = startFillAmount + rangeFillAmount * tween.ease(elapsed / tweenTime);
                    }
                    if (tween.scaleX != null)
                    {
                        RectTransform rectTransform = tween.gameObject.GetComponent<RectTransform>();
                        // The other axes are read from the current localScale each frame, so
                        // scaleX and scaleY tweens running at once do not overwrite each other.
                        float scaleX = startScaleX + rangeScaleX * tween.ease(elapsed / tweenTime);
                        rectTransform.localScale = new Vector3(scaleX, rectTransform.localScale.y, rectTransform.localScale.z);
                    }
                    if (tween.scaleY != null)
                    {
                        RectTransform rectTransform = tween.gameObject.GetComponent<RectTransform>();
                        float scaleY = startScaleY + rangeScaleY * tween.ease(elapsed / tweenTime);
                        rectTransform.localScale = new Vector3(rectTransform.localScale.x, scaleY, rectTransform.localScale.z);
                    }
                    if (tween.rotationX != null)
                    {
                        RectTransform rectTransform = tween.gameObject.GetComponent<RectTransform>();
                        // Each frame rebuilds the rotation from Euler angles, taking the other two
                        // axes from the current rotation's read-back angles.
                        float rotationX = startRotationX + rangeRotationX * tween.ease(elapsed / tweenTime);
                        rectTransform.localRotation = Quaternion.Euler(rotationX, rectTransform.localRotation.eulerAngles.y, rectTransform.localRotation.eulerAngles.z);
                    }
                    if (tween.rotationY != null)
                    {
                        RectTransform rectTransform = tween.gameObject.GetComponent<RectTransform>();
                        float rotationY = startRotationY + rangeRotationY * tween.ease(elapsed / tweenTime);
                        rectTransform.localRotation = Quaternion.Euler(rectTransform.localRotation.eulerAngles.x, rotationY, rectTransform.localRotation.eulerAngles.z);
                    }
                    if (tween.rotationZ != null)
                    {
                        RectTransform rectTransform = tween.gameObject.GetComponent<RectTransform>();
                        float rotationZ = startRotationZ + rangeRotationZ * tween.ease(elapsed / tweenTime);
                        rectTransform.localRotation = Quaternion.Euler(rectTransform.localRotation.eulerAngles.x, rectTransform.localRotation.eulerAngles.y, rotationZ);
                    }
                    if (tween.trRotationX != null)
                    {
                        Transform transform = tween.gameObject.transform;
                        float rotationX = startTrRotationX + rangeTrRotationX * tween.ease(elapsed / tweenTime);
                        transform.rotation = Quaternion.Euler(rotationX, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
                    }
                    if (tween.trRotationY != null)
                    {
                        Transform transform = tween.gameObject.transform;
                        float rotationY = startTrRotationY + rangeTrRotationY * tween.ease(elapsed / tweenTime);
                        transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, rotationY, transform.rotation.eulerAngles.z);
                    }
                    if (tween.trRotationZ != null)
                    {
                        Transform transform = tween.gameObject.transform;
                        float rotationZ = startTrRotationZ + rangeTrRotationZ * tween.ease(elapsed / tweenTime);
                        transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, rotationZ);
                    }
                    if (tween.materialColor != null)
                    {
                        // Color.Lerp clamps its fraction to 0..1, so an easing function that
                        // overshoots does not push the color beyond either end color.
                        tween.gameObject.GetComponent<Renderer>().material.color = Color.Lerp(startMaterialColor, tween.materialColor.Value, tween.ease(elapsed / tweenTime));
                    }
                    if (tween.spriteRendererColor != null)
                    {
                        // Writes the SpriteRenderer's material color, matching what was read as
                        // the start.
                        tween.gameObject.GetComponent<SpriteRenderer>().material.color = Color.Lerp(startSpriteRendererColor, tween.spriteRendererColor.Value, tween.ease(elapsed / tweenTime));
                    }
                    if (tween.positionX != null)
                    {
                        Transform transform = tween.gameObject.GetComponent<Transform>();
                        float positionX = startPositionX + rangePositionX * tween.ease(elapsed / tweenTime);
                        transform.position = new Vector3(positionX, transform.position.y, transform.position.z);
                    }
                    if (tween.positionY != null)
                    {
                        Transform transform = tween.gameObject.GetComponent<Transform>();
                        float positionY = startPositionY + rangePositionY * tween.ease(elapsed / tweenTime);
                        transform.position = new Vector3(transform.position.x, positionY, transform.position.z);
                    }
                    if (tween.positionZ != null)
                    {
                        Transform transform = tween.gameObject.GetComponent<Transform>();
                        float positionZ = startPositionZ + rangePositionZ * tween.ease(elapsed / tweenTime);
                        transform.position = new Vector3(transform.position.x, transform.position.y, positionZ);
                    }
                    if (tween.localPositionX != null)
                    {
                        Transform transform = tween.gameObject.GetComponent<Transform>();
                        float localPositionX = startLocalPositionX + rangeLocalPositionX * tween.ease(elapsed / tweenTime);
                        transform.localPosition = new Vector3(localPositionX, transform.localPosition.y, transform.localPosition.z);
                    }
                    if (tween.localPositionY != null)
                    {
                        Transform transform = tween.gameObject.GetComponent<Transform>();
                        float localPositionY = startLocalPositionY + rangeLocalPositionY * tween.ease(elapsed / tweenTime);
                        transform.localPosition = new Vector3(transform.localPosition.x, localPositionY, transform.localPosition.z);
                    }
                    if (tween.localPositionZ != null)
                    {
                        Transform transform = tween.gameObject.GetComponent<Transform>();
                        float localPositionZ = startLocalPositionZ + rangeLocalPositionZ * tween.ease(elapsed / tweenTime);
                        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, localPositionZ);
                    }
                    if (tween.localScaleX != null)
                    {
                        Transform transform = tween.gameObject.GetComponent<Transform>();
                        float localScaleX = startLocalScaleX + rangeLocalScaleX * tween.ease(elapsed / tweenTime);
                        transform.localScale = new Vector3(localScaleX, transform.localScale.y, transform.localScale.z);
                    }
                    if (tween.localScaleY != null)
                    {
                        Transform transform = tween.gameObject.GetComponent<Transform>();
                        float localScaleY = startLocalScaleY + rangeLocalScaleY * tween.ease(elapsed / tweenTime);
                        transform.localScale = new Vector3(transform.localScale.x, localScaleY, transform.localScale.z);
                    }
                    if (tween.localScaleZ != null)
                    {
                        Transform transform = tween.gameObject.GetComponent<Transform>();
                        float localScaleZ = startLocalScaleZ + rangeLocalScaleZ * tween.ease(elapsed / tweenTime);
                        transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, localScaleZ);
                    }
                    if (tween.trPositionVector != null)
                    {
                        Transform transform = tween.gameObject.GetComponent<Transform>();
                        // Vector3.MoveTowards stops at the target, so ease values above 1 hold the
                        // position at the target instead of overshooting.
                        transform.position = Vector3.MoveTowards(startTrPositionVector, tween.trPositionVector.Value, rangeTrPositionVector * tween.ease(elapsed / tweenTime));
                    }
                    if (tween.trLocalPositionVector != null)
                    {
                        Transform transform = tween.gameObject.GetComponent<Transform>();
                        transform.localPosition = Vector3.MoveTowards(startTrLocalPositionVector, tween.trLocalPositionVector.Value, rangeTrLocalPositionVector * tween.ease(elapsed / tweenTime));
                    }
                    if (tween.trRotationQuaternion != null)
                    {
                        // RotateTowards turns from the fixed start by a share of the total angle.
                        // At ease 1 it reaches the target, and larger values stay there.
                        tween.gameObject.transform.rotation = Quaternion.RotateTowards(startTrRotationQuaternion, tween.trRotationQuaternion.Value, rangeTrRotationQuaternion * tween.ease(elapsed / tweenTime));
                    }
                    if (tween.trLocalRotationQuaternion != null)
                    {
                        tween.gameObject.transform.localRotation = Quaternion.RotateTowards(startTrLocalRotationQuaternion, tween.trLocalRotationQuaternion.Value, rangeTrLocalRotationQuaternion * tween.ease(elapsed / tweenTime));
                    }

                    // elapsed advances only after the writes, so the first frame of every pass
                    // shows progress 0.
                    elapsed += timeDelta;
                    // Control returns to Unity here until the next frame; these yields are the
                    // points where StopCoroutine can end the tween.
                    yield return 0;
                }
                // After the loop, every requested property is set to its exact target, so the pass
                // ends on the target whatever the frame timing or the easing value near the end.
                // When tweenTime is zero or negative, this snap is the whole pass.
                if (tween.alpha != null)
                {
                    CanvasGroup canvasGroup = tween.gameObject.GetComponent<CanvasGroup>();
                    // This exact assignment is what lets the next pass's equality check see the
                    // property as being at its target.
                    canvasGroup.alpha = tween.alpha.Value;
                }
                if (tween.anchoredX != null)
                {
                    RectTransform rectTransform = tween.gameObject.GetComponent<RectTransform>();
                    rectTransform.anchoredPosition = new Vector2(tween.anchoredX.Value, rectTransform.anchoredPosition.y);
                }
                if (tween.anchoredY != null)
                {
                    RectTransform rectTransform = tween.gameObject.GetComponent<RectTransform>();
                    rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, tween.anchoredY.Value);
                }
                if (tween.sizeDelta != null)
                {
                    RectTransform rectTransform = tween.gameObject.GetComponent<RectTransform>();
                    // For the vector and quaternion properties, the snap also makes up for
                    // MoveTowards or RotateTowards stopping short while ease stayed below 1.
                    rectTransform.sizeDelta = tween.sizeDelta.Value;
                }
                if (tween.fillAmount != null)
                {
                    tween.gameObject.GetComponent<Image>().fillAmount = tween.fillAmount.Value;
                }
                if (tween.scaleX != null)
                {
                    RectTransform rectTransform = tween.gameObject.GetComponent<RectTransform>();
                    rectTransform.localScale = new Vector3(tween.scaleX.Value, rectTransform.localScale.y, rectTransform.localScale.z);
                }
                if (tween.scaleY != null)
                {
                    RectTransform rectTransform = tween.gameObject.GetComponent<RectTransform>();
                    rectTransform.localScale = new Vector3(rectTransform.localScale.x, tween.scaleY.Value, rectTransform.localScale.z);
                }
                if (tween.rotationX != null)
                {
                    RectTransform rectTransform = tween.gameObject.GetComponent<RectTransform>();
                    rectTransform.localRotation = Quaternion.Euler(tween.rotationX.Value, rectTransform.localRotation.eulerAngles.y, rectTransform.localRotation.eulerAngles.z);
                }
                if (tween.rotationY != null)
                {
                    RectTransform rectTransform = tween.gameObject.GetComponent<RectTransform>();
                    rectTransform.localRotation = Quaternion.Euler(rectTransform.localRotation.eulerAngles.x, tween.rotationY.Value, rectTransform.localRotation.eulerAngles.z);
                }
                if (tween.rotationZ != null)
                {
                    RectTransform rectTransform = tween.gameObject.GetComponent<RectTransform>();
                    rectTransform.localRotation = Quaternion.Euler(rectTransform.localRotation.eulerAngles.x, rectTransform.localRotation.eulerAngles.y, tween.rotationZ.Value);
                }
                if (tween.trRotationX != null)
                {
                    Transform transform = tween.gameObject.transform;
                    transform.rotation = Quaternion.Euler(tween.trRotationX.Value, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
                }
                if (tween.trRotationY != null)
                {
                    Transform transform = tween.gameObject.transform;
                    transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, tween.trRotationY.Value, transform.rotation.eulerAngles.z);
                }
                if (tween.trRotationZ != null)
                {
                    Transform transform = tween.gameObject.transform;
                    transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, tween.trRotationZ.Value);
                }
                if (tween.materialColor != null)
                {
                    // The color is set to the exact target, which is the value the next pass's
                    // reverse check compares against.
                    tween.gameObject.GetComponent<Renderer>().material.color = tween.materialColor.Value;
                }
                if (tween.spriteRendererColor != null)
                {
                    tween.gameObject.GetComponent<SpriteRenderer>().material.color = tween.spriteRendererColor.Value;
                }
                if (tween.positionX != null)
                {
                    Transform transform = tween.gameObject.GetComponent<Transform>();
                    transform.position = new Vector3(tween.positionX.Value, transform.position.y, transform.position.z);
                }
                if (tween.positionY != null)
                {
                    Transform transform = tween.gameObject.GetComponent<Transform>();
                    transform.position = new Vector3(transform.position.x, tween.positionY.Value, transform.position.z);
                }
                if (tween.positionZ != null)
                {
                    Transform transform = tween.gameObject.GetComponent<Transform>();
                    transform.position = new Vector3(transform.position.x, transform.position.y, tween.positionZ.Value);
                }
                if (tween.localPositionX != null)
                {
                    Transform transform = tween.gameObject.GetComponent<Transform>();
                    transform.localPosition = new Vector3(tween.localPositionX.Value, transform.localPosition.y, transform.localPosition.z);
                }
                if (tween.localPositionY != null)
                {
                    Transform transform = tween.gameObject.GetComponent<Transform>();
                    transform.localPosition = new Vector3(transform.localPosition.x, tween.localPositionY.Value, transform.localPosition.z);
                }
                if (tween.localPositionZ != null)
                {
                    Transform transform = tween.gameObject.GetComponent<Transform>();
                    transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, tween.localPositionZ.Value);
                }
                if (tween.localScaleX != null)
                {
                    Transform transform = tween.gameObject.GetComponent<Transform>();
                    transform.localScale = new Vector3(tween.localScaleX.Value, transform.localScale.y, transform.localScale.z);
                }
                if (tween.localScaleY != null)
                {
                    Transform transform = tween.gameObject.GetComponent<Transform>();
                    transform.localScale = new Vector3(transform.localScale.x, tween.localScaleY.Value, transform.localScale.z);
                }
                if (tween.localScaleZ != null)
                {
                    Transform transform = tween.gameObject.GetComponent<Transform>();
                    transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, tween.localScaleZ.Value);
                }
                if (tween.trPositionVector != null)
                {
                    // Whole-vector targets are assigned through the transform property rather than
                    // GetComponent<Transform>(); both reach the same Transform.
                    tween.gameObject.transform.position = tween.trPositionVector.Value;
                }
                if (tween.trLocalPositionVector != null)
                {
                    tween.gameObject.transform.localPosition = tween.trLocalPositionVector.Value;
                }
                if (tween.trRotationQuaternion != null)
                {
                    tween.gameObject.transform.rotation = tween.trRotationQuaternion.Value;
                }
                if (tween.trLocalRotationQuaternion != null)
                {
                    tween.gameObject.transform.localRotation = tween.trLocalRotationQuaternion.Value;
                }
                
                // count rises only after the final snap, so a coroutine stopped mid-pass never
                // counts that pass.
                count++;
                if (loop)
                {
                    // Keeps the limit one ahead of count for endless tweens. As a result,
                    // repeatCount alternates between even and odd, which the reverse check below
                    // sees.
                    repeatCount = count + 1;
                }

                if (reverse)
                {
                    // With reverse, the repeat delay is re-armed only when repeatCount is odd; it
                    // tests the total, not count. So repeatCount 2 waits only before the first
                    // pass, while repeatCount 3 waits before every pass. For an endless tween
                    // repeatCount is 2 after pass 1 and 3 after pass 2, so the wait comes before
                    // passes 1, 3, 5 and so on, the forward legs.
                    if(repeatCount % 2 != 0)
                    {
                        if (tween.repeatDelay != null)
                        {
                            repeatDelay = tween.repeatDelay.Value;
                        }
                    }
                }
                else
                {
                    // Without reverse, every following pass waits the full repeat delay. It is
                    // also armed after the last pass, where the value is never used.
                    if (tween.repeatDelay != null)
                    {
                        repeatDelay = tween.repeatDelay.Value;
                    }
                }

                // elapsed restarts at zero so the next pass runs for the full tweenTime.
                elapsed = 0.0f;
            }

            // Reached only when a finite number of passes finish; an endless tween or a stopped
            // coroutine never gets here.
            if (tween.onComplete != null)
            {
                tween.onComplete.Invoke();
            }

            // onEnd receives the Tween itself and runs after onComplete. It is not among the
            // TweenTo arguments, so other code has to set it on the Tween.
            if(tween.onEnd!=null)
            {
                tween.onEnd.Invoke(tween);
            }
        }
    }
}

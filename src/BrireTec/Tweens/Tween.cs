using UnityEngine;
using UnityEngine.Events;
using BrireTec.Tweens;

namespace BrireTec
{
    /// <summary>
    /// The data of one tween run by Tweens.TweenToCoroutine. It lives in namespace BrireTec, not
    /// BrireTec.Tweens, so files that import both DG.Tweening and BrireTec.Tweens still mean
    /// DOTween's Tween when they write Tween. Every field is writable because a reverse pass
    /// writes the swapped targets back into the tween.
    /// </summary>
    public class Tween
    {
        public GameObject gameObject;
        public float time;
        public bool timeScaled;
        public Easer ease;
        public float? delay;
        public float? repeatDelay;
        public int? repeatCount;
        public bool? reverse;
        public float? alpha;
        public float? anchoredX;
        public float? anchoredY;
        public Vector2? sizeDelta;
        public float? fillAmount;
        public float? scaleX;
        public float? scaleY;
        public float? rotationX;
        public float? rotationY;
        public float? rotationZ;
        public float? trRotationX;
        public float? trRotationY;
        public float? trRotationZ;
        public Color? materialColor;
        public Color? spriteRendererColor;
        public float? positionX;
        public float? positionY;
        public float? positionZ;
        public float? localPositionX;
        public float? localPositionY;
        public float? localPositionZ;
        public float? localScaleX;
        public float? localScaleY;
        public float? localScaleZ;
        public Vector3? trPositionVector;
        public Vector3? trLocalPositionVector;
        public Quaternion? trRotationQuaternion;
        public Quaternion? trLocalRotationQuaternion;
        public UnityAction onStart;
        public UnityAction onRepeat;
        public UnityAction onComplete;

        /// <summary>
        /// Raised after onComplete with the tween itself. It is not a constructor argument; the
        /// code that starts the tween sets it for its own bookkeeping (Juggler uses it).
        /// </summary>
        public UnityAction<Tween> onEnd;

        // Set by Tweens.TweenTo. A coroutine can only be stopped on the MonoBehaviour that
        // started it, so both are kept.
        public Coroutine coroutine;
        public MonoBehaviour behaviour;

        /// <summary>
        /// Takes the values in the order of Tweens.TweenTo's parameters. A null ease becomes
        /// Ease.Linear, because the coroutine calls ease without checking it.
        /// </summary>
        public Tween(GameObject gameObject, float time, bool timeScaled, Easer ease, float? delay, float? repeatDelay,
            int? repeatCount, bool? reverse, float? alpha,
            float? anchoredX, float? anchoredY, Vector2? sizeDelta,
            float? fillAmount, float? scaleX, float? scaleY,
            float? rotationX, float? rotationY, float? rotationZ,
            float? trRotationX, float? trRotationY, float? trRotationZ,
            Color? materialColor, Color? spriteRendererColor,
            float? positionX, float? positionY, float? positionZ,
            float? localPositionX, float? localPositionY, float? localPositionZ,
            float? localScaleX, float? localScaleY, float? localScaleZ,
            Vector3? trPositionVector, Vector3? trLocalPositionVector,
            Quaternion? trRotationQuaternion, Quaternion? trLocalRotationQuaternion,
            UnityAction onStart, UnityAction onRepeat, UnityAction onComplete)
        {
            this.gameObject = gameObject;
            this.time = time;
            this.timeScaled = timeScaled;
            this.ease = ease ?? Ease.Linear;
            this.delay = delay;
            this.repeatDelay = repeatDelay;
            this.repeatCount = repeatCount;
            this.reverse = reverse;
            this.alpha = alpha;
            this.anchoredX = anchoredX;
            this.anchoredY = anchoredY;
            this.sizeDelta = sizeDelta;
            this.fillAmount = fillAmount;
            this.scaleX = scaleX;
            this.scaleY = scaleY;
            this.rotationX = rotationX;
            this.rotationY = rotationY;
            this.rotationZ = rotationZ;
            this.trRotationX = trRotationX;
            this.trRotationY = trRotationY;
            this.trRotationZ = trRotationZ;
            this.materialColor = materialColor;
            this.spriteRendererColor = spriteRendererColor;
            this.positionX = positionX;
            this.positionY = positionY;
            this.positionZ = positionZ;
            this.localPositionX = localPositionX;
            this.localPositionY = localPositionY;
            this.localPositionZ = localPositionZ;
            this.localScaleX = localScaleX;
            this.localScaleY = localScaleY;
            this.localScaleZ = localScaleZ;
            this.trPositionVector = trPositionVector;
            this.trLocalPositionVector = trLocalPositionVector;
            this.trRotationQuaternion = trRotationQuaternion;
            this.trLocalRotationQuaternion = trLocalRotationQuaternion;
            this.onStart = onStart;
            this.onRepeat = onRepeat;
            this.onComplete = onComplete;
        }
    }
}

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace BrireTec.Tweens
{
    /// <summary>
    /// Static front for tweens that do not belong to any game behaviour. They run through
    /// Tweens.TweenTo on one hidden host that survives scene loads, and a registry keeps the
    /// running tweens of each GameObject so they can be cancelled together.
    /// </summary>
    public static class Juggler
    {
        // The host that owns every Juggler coroutine. It is created on first use and again if
        // it has been destroyed (for example when the engine clears all objects).
        private static JugglerHost _host;

        // Running tweens per target. Keys are compared by reference, so a destroyed GameObject
        // (which compares equal to null) still finds its own entry.
        private static readonly Dictionary<GameObject, List<Tween>> _running =
            new Dictionary<GameObject, List<Tween>>(ReferenceEqualityComparer.Instance);

        /// <summary>
        /// Same options as Tweens.TweenTo, but the ease comes before timeScaled. fx, fy and fz
        /// are the world position targets (Tween.positionX/Y/Z). A repeatCount of 0 loops until
        /// CancelTweens.
        /// </summary>
        public static Tween TweenTo(GameObject gameObject, float time, Easer ease, bool timeScaled, float? delay = null, float? repeatDelay = null,
            int? repeatCount = null, bool? reverse = null, float? alpha = null,
            float? anchoredX = null, float? anchoredY = null, Vector2? sizeDelta = null,
            float? fillAmount = null, float? scaleX = null, float? scaleY = null,
            float? rotationX = null, float? rotationY = null, float? rotationZ = null,
            float? trRotationX = null, float? trRotationY = null, float? trRotationZ = null,
            Color? materialColor = null, Color? spriteRendererColor = null,
            float? fx = null, float? fy = null, float? fz = null,
            float? localPositionX = null, float? localPositionY = null, float? localPositionZ = null,
            float? localScaleX = null, float? localScaleY = null, float? localScaleZ = null,
            Vector3? trPositionVector = null, Vector3? trLocalPositionVector = null,
            Quaternion? trRotationQuaternion = null, Quaternion? trLocalRotationQuaternion = null,
            UnityAction onStart = null, UnityAction onRepeat = null, UnityAction onComplete = null)
        {
            Tween tween = new Tween(gameObject, time, timeScaled, ease, delay, repeatDelay,
            repeatCount, reverse, alpha, anchoredX, anchoredY, sizeDelta, fillAmount, scaleX, scaleY, rotationX, rotationY, rotationZ, trRotationX, trRotationY, trRotationZ, materialColor, spriteRendererColor,
            fx, fy, fz, localPositionX, localPositionY, localPositionZ, localScaleX, localScaleY, localScaleZ, trPositionVector, trLocalPositionVector,
            trRotationQuaternion, trLocalRotationQuaternion, onStart, onRepeat, onComplete);

            // The host is fetched first, because a new host starts with an empty registry.
            JugglerHost host = GetHost();
            // Registered before it starts: a tween with no delay and time 0 ends inside
            // TweenTo, and its onEnd must find the entry.
            if ((object)gameObject != null)
            {
                tween.onEnd = Unregister;
                if (!_running.TryGetValue(gameObject, out List<Tween> list))
                {
                    list = new List<Tween>();
                    _running.Add(gameObject, list);
                }
                list.Add(tween);
            }

            return host.TweenTo(tween);
        }

        /// <summary>
        /// Calls action after delay seconds. It is a DOTween delayed call, so it is returned as a
        /// DG.Tweening.Tween that game fields of that type can keep and CancelTween can kill.
        /// timeScaled makes the wait follow Time.timeScale; by default it runs on unscaled time,
        /// like Juggler's tweens.
        /// </summary>
        public static DG.Tweening.Tween DelayCall(UnityAction action, float delay, bool timeScaled = false)
        {
            return DG.Tweening.DOVirtual.DelayedCall(delay, () => action(), !timeScaled);
        }

        /// <summary>
        /// Kills a delayed call so its action never runs. A null tween is ignored.
        /// </summary>
        public static void CancelTween(DG.Tweening.Tween tween)
        {
            if (tween != null)
            {
                DG.Tweening.TweenExtensions.Kill(tween);
            }
        }

        /// <summary>
        /// Stops every running tween of gameObject at once, leaving its properties where they
        /// are; their onComplete is not raised. Safe on a destroyed object and when the host is
        /// already gone.
        /// </summary>
        public static void CancelTweens(GameObject gameObject)
        {
            if ((object)gameObject == null || !_running.TryGetValue(gameObject, out List<Tween> list))
            {
                return;
            }
            _running.Remove(gameObject);
            foreach (Tween tween in list)
            {
                // Tolerates a destroyed host: Tweens.CancelTween checks it against null.
                Tweens.CancelTween(tween);
            }
        }

        private static void Unregister(Tween tween)
        {
            if (_running.TryGetValue(tween.gameObject, out List<Tween> list))
            {
                list.Remove(tween);
                if (list.Count == 0)
                {
                    _running.Remove(tween.gameObject);
                }
            }
        }

        private static JugglerHost GetHost()
        {
            if (_host == null)
            {
                // A destroyed host took its coroutines with it, so nothing registered is running.
                _running.Clear();
                GameObject go = new GameObject("Juggler");
                Object.DontDestroyOnLoad(go);
                _host = go.AddComponent<JugglerHost>();
            }
            return _host;
        }

        /// <summary>
        /// Runs the coroutines. Each frame, before the coroutines step, it cancels the tweens of
        /// targets that have been destroyed, so no tween touches a dead object.
        /// </summary>
        private sealed class JugglerHost : MonoBehaviour
        {
            private readonly List<GameObject> _dead = new List<GameObject>();

            private void Update()
            {
                foreach (GameObject target in _running.Keys)
                {
                    if (target == null)
                    {
                        _dead.Add(target);
                    }
                }
                foreach (GameObject target in _dead)
                {
                    CancelTweens(target);
                }
                _dead.Clear();
            }
        }
    }
}

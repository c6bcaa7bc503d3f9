// Stand-in for DOTween Pro's animation component (DG.Tweening.DOTweenAnimation): a tween described by fields, built by CreateTween.
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class ABSAnimationComponent : MonoBehaviour
    {
        public Tween tween;
    }

    public class DOTweenAnimation : ABSAnimationComponent
    {
        public enum AnimationType { None, Fade, Scale, LocalMove }

        public AnimationType animationType;
        public Component target;            // null: this object (Fade looks for a CanvasGroup, SpriteRenderer, TMP_Text or AudioSource)
        public float duration = 1f;
        public float delay;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;               // -1: for ever
        public LoopType loopType = LoopType.Restart;
        public float endValueFloat;         // Fade, Scale
        public Vector3 endValueV3;          // LocalMove

        public void CreateTween()
        {
            Transform tr = target != null ? target.transform : transform;
            Tweener tw = null;
            switch (animationType)
            {
                case AnimationType.Fade:
                    if (Find<CanvasGroup>() is CanvasGroup cg && cg != null) tw = cg.DOFade(endValueFloat, duration);
                    else if (Find<SpriteRenderer>() is SpriteRenderer sr && sr != null) tw = sr.DOFade(endValueFloat, duration);
                    else if (Find<TMP_Text>() is TMP_Text tx && tx != null) tw = tx.DOFade(endValueFloat, duration);
                    else if (Find<AudioSource>() is AudioSource au && au != null) tw = au.DOFade(endValueFloat, duration);
                    break;
                case AnimationType.Scale:
                    tw = tr.DOScale(endValueFloat, duration);
                    break;
                case AnimationType.LocalMove:
                    tw = TweenLoop.To(tr, duration, () => tr.localPosition, v => tr.localPosition = v, endValueV3, TweenLoop.Lerp);
                    break;
            }
            if (tw != null) tween = tw.SetDelay(delay).SetEase(easeType).SetLoops(loops, loopType);
        }

        T Find<T>() where T : Component
        {
            if (target is T t) return t;
            return target != null ? target.GetComponent<T>() : GetComponent<T>();
        }
    }
}

// Stand-in for DOTween Pro's animation component (DG.Tweening.DOTweenAnimation): a tween described by fields, built by CreateTween.
using UnityEngine;

namespace DG.Tweening
{
    public abstract class ABSAnimationComponent : MonoBehaviour
    {
        public Tween tween;
    }

    public class DOTweenAnimation : ABSAnimationComponent
    {
        public enum AnimationType { None, Fade }

        public AnimationType animationType;
        public float duration = 1f;
        public int loops = 1;               // -1: for ever
        public LoopType loopType = LoopType.Restart;
        public float endValueFloat;         // Fade: this object's CanvasGroup

        public void CreateTween()
        {
            if (animationType == AnimationType.Fade && GetComponent<CanvasGroup>() is CanvasGroup cg && cg != null)
                tween = cg.DOFade(endValueFloat, duration).SetLoops(loops, loopType);
        }
    }
}

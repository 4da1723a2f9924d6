// Stand-in for DOTween: the UI shortcut that fades a Text.
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            Tweener tween = new Tweener(target, endValue, duration);
            DOTweenComponent.Add(tween);
            return tween;
        }
    }
}

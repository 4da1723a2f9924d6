// Stand-in for DOTween: a fade of a Text's alpha over engine time, after an optional delay.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class Tweener
    {
        internal float delay;
        internal TweenCallback onComplete;

        readonly Text target;
        readonly float endAlpha;
        readonly float duration;
        float elapsed;
        float startAlpha;
        bool started;

        internal Tweener(Text target, float endAlpha, float duration)
        {
            this.target = target;
            this.endAlpha = endAlpha;
            this.duration = duration;
        }

        // Advances by deltaTime; true once done. A destroyed target ends the tween without OnComplete.
        internal bool Step(float deltaTime)
        {
            if (target == null)
            {
                return true;
            }
            elapsed += deltaTime;
            if (elapsed < delay)
            {
                return false;
            }
            if (!started)
            {
                started = true;
                startAlpha = target.color.a;
            }
            float t = duration > 0f ? System.Math.Min(1f, (elapsed - delay) / duration) : 1f;
            Color color = target.color;
            color.a = startAlpha + (endAlpha - startAlpha) * t;
            target.color = color;
            if (t < 1f)
            {
                return false;
            }
            if (onComplete != null)
            {
                onComplete();
            }
            return true;
        }
    }
}

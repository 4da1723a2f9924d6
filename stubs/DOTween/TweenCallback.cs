// Stand-in for DOTween: the action run when a tween ends.
namespace DG.Tweening
{
    public delegate void TweenCallback();
}

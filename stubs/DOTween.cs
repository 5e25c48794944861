// Stand-in for DOTween, which can't be had here: GameplaySceneLoader's using needs the namespace only.
namespace DG.Tweening
{
}

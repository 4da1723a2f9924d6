// Stand-in for Energy Bar Toolkit: the bundled Mad2D namespace, imported but not used by the game.
namespace Mad2D
{
}

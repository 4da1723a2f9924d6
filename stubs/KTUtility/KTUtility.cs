// Stand-in for the KTUtility library: imported but not used by the game.
namespace KTUtility
{
}

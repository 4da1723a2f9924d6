// Stand-in for UGUI MiniMap: the icon's animation.
public enum ItemEffect
{
    None
}

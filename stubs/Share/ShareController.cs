// Stand-in for the iOS share plugin: prints the text it is asked to share.
using UnityEngine;

public class ShareController
{
    static readonly ShareController instance = new ShareController();

    public static ShareController SharedController()
    {
        return instance;
    }

    public void ShowView(string text, object image, int x, int y)
    {
        Debug.Log("Share: " + text);
    }
}

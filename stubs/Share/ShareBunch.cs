// Stand-in for the Android share plugin: prints the text it is asked to share.
using UnityEngine;

public class ShareBunch
{
    static readonly ShareBunch instance = new ShareBunch();

    public static ShareBunch GetInstance()
    {
        return instance;
    }

    public void ShareText(string text)
    {
        Debug.Log("Share: " + text);
    }
}

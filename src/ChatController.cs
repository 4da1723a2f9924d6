using System;
using UnityEngine;

/// <summary>
/// Chat room of the current game in this process: messages sent while in a room reach the
/// registered panels.
/// </summary>
public class ChatController : MonoBehaviour
{
    public Action<string, string> onMessageReceived;

    private static ChatController sharedInstance;
    private string roomName;

    public static ChatController SharedController()
    {
        if (!sharedInstance)
        {
            sharedInstance = FindObjectOfType<ChatController>();
            if (!sharedInstance)
            {
                sharedInstance = new GameObject("ChatController").AddComponent<ChatController>();
                DontDestroyOnLoad(sharedInstance.gameObject);
            }
        }
        return sharedInstance;
    }

    public void JoinChatRoom(string roomName)
    {
        this.roomName = roomName;
        print("Joined chat room " + roomName);
    }

    public void LeaveChatRoom()
    {
        if (roomName != null)
        {
            print("Left chat room " + roomName);
            roomName = null;
        }
    }
}

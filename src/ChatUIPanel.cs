/*
 * The panel adds OnMessageReceived to the shared ChatController's delegate and removes it on
 * UnRegisterForMessages.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// In-game chat panel: lists the messages of the chat room.
/// </summary>
public class ChatUIPanel : MonoBehaviour
{
    public Text messagesText;

    public void RegisterForMessages()
    {
        // Each call adds one more subscription, so registering twice makes every message appear
        // twice.
        ChatController.SharedController().onMessageReceived += OnMessageReceived;
    }

    public void UnRegisterForMessages()
    {
        ChatController.SharedController().onMessageReceived -= OnMessageReceived;
    }

    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }

    void OnMessageReceived(string sender, string message)
    {
        // Lines are only ever appended, so the text grows for as long as the panel stays
        // registered.
        messagesText.text += sender + ": " + message + "\n";
    }
}

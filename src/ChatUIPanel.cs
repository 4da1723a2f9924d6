using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// In-game chat panel: lists the messages of the chat room and sends what is typed in its field.
/// </summary>
public class ChatUIPanel : MonoBehaviour
{
    public Text messagesText;
    public InputField messageInputField;

    public void RegisterForMessages()
    {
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

    /// <summary>
    /// Listener of the input field's end edit; empty messages are not sent.
    /// </summary>
    public void OnMessageSubmitted(string message)
    {
        if (message != null && message != string.Empty)
        {
            ChatController.SharedController().SendChatMessage(message);
            messageInputField.text = string.Empty;
        }
    }

    void OnMessageReceived(string sender, string message)
    {
        messagesText.text += sender + ": " + message + "\n";
    }
}

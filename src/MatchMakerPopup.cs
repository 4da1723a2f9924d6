/*
 * Drives a popup with a message, three buttons that can each be shown or hidden, and a countdown.
 * Enabling the object, for example by Show on a hidden popup, resets the countdown to
 * timerDuration. Update counts it down and calls onTimerEnd when it reaches zero. The close button
 * hides the popup before calling onCloseButtonPressed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Online matchmaking popup: a message, close/leave/refresh buttons and a countdown that starts
/// when the popup opens and raises onTimerEnd when it runs out.
/// </summary>
public class MatchMakerPopup : MonoBehaviour
{
    public Text messageText;
    public Text timerText;
    public Button closeButton;
    public Button leaveButton;
    public Button refreshButton;
    public float timerDuration = 60f;

    public Action onCloseButtonPressed;
    public Action onTimerEnd;

    private float timeLeft;

    void OnEnable()
    {
        timeLeft = timerDuration;
    }

    void Update()
    {
        if (timeLeft > 0f)
        {
            // Unscaled time is not affected by Time.timeScale, so the countdown still runs while
            // timeScale is 0.
            timeLeft -= Time.unscaledDeltaTime;
            // Rounded up, so 59.2 seconds left shows 60, the last second shows 1, and 0 appears
            // only at the end.
            timerText.text = ((int)Math.Ceiling(Math.Max(timeLeft, 0f))).ToString();
            // Runs once, because on the next frame timeLeft is no longer above zero and the whole
            // block is skipped.
            if (timeLeft <= 0f && onTimerEnd != null)
            {
                onTimerEnd();
            }
        }
    }

    public void Show(string message)
    {
        messageText.text = message;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public bool IsVisible()
    {
        return gameObject.activeSelf;
    }

    public void ShowCloseButton(bool show)
    {
        closeButton.gameObject.SetActive(show);
    }

    public void ShowLeaveButton(bool show)
    {
        leaveButton.gameObject.SetActive(show);
    }

    public void ShowRefreshButton(bool show)
    {
        refreshButton.gameObject.SetActive(show);
    }

    public void OnCloseButtonPressed()
    {
        Hide();
        if (onCloseButtonPressed != null)
        {
            onCloseButtonPressed();
        }
    }
}

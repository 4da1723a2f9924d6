using UnityEngine;

/// <summary>
/// Shows the notification object for showDuration seconds; a new call restarts the time.
/// </summary>
public class EnemyAttackNotification : MonoBehaviour
{
	public GameObject notification;
	public float showDuration = 3f;

	public void ShowNotification()
	{
		notification.SetActive(true);
		CancelInvoke("HideNotification");
		Invoke("HideNotification", showDuration);
	}

	void HideNotification()
	{
		notification.SetActive(false);
	}
}

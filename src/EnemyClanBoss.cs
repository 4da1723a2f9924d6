using UnityEngine;

public class EnemyClanBoss : MonoBehaviour
{
	public int enemyClanNumber;
	public AudioSource bossSource;

	/// <summary>
	/// A clan already defeated in an earlier game is hidden.
	/// </summary>
	public void CheckIfKilled()
	{
		if (Controller.IsEnemyClanKilled(enemyClanNumber))
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Enemy.KillEnemyClan records the clan in Controller and announces it.
	/// </summary>
	public void Killed()
	{
		SendMessage("KillEnemyClan", enemyClanNumber);
	}

	public void PlayBossSound()
	{
		if (bossSource && !bossSource.isPlaying)
		{
			bossSource.volume = Controller.GetSFXValue();
			bossSource.Play();
		}
	}
}

using UnityEngine;

public class EnemyBoss : MonoBehaviour
{
	public Constants.BossCategory bossCategory;
	public Constants.EnemyBossType bossType;
	public AudioSource bossSource;

	bool IsKilled()
	{
		if (bossCategory == Constants.BossCategory.kBossSuper)
		{
			return Controller.IsSuperBossKilled(bossType);
		}
		return Controller.IsBossKilled(bossType);
	}

	/// <summary>
	/// A boss already defeated in an earlier game is hidden.
	/// </summary>
	public void CheckIfKilled()
	{
		if (IsKilled())
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Controller records the kill and itself announces when all bosses are down and when the
	/// game is won; a single defeat is announced here.
	/// </summary>
	public void Killed()
	{
		bool allDefeated;
		if (bossCategory == Constants.BossCategory.kBossSuper)
		{
			allDefeated = Controller.KillSuperBoss(bossType);
		}
		else
		{
			allDefeated = Controller.KillBoss(bossType);
		}

		if (!allDefeated)
		{
			GameController.SharedController().ShowMessage("Boss Defeated!", 3);
			GameController.SharedController().soundManager.PlayClanBossDefeatSound();
		}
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

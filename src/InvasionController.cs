/*
 * Spawns one wave of invading enemies behind the player and counts their deaths. When the count
 * reaches the wave size, it advances the stage to bosses and destroys itself. Init must run right
 * after creation, since it sets totalCount and subscribes to each enemy's OnDeath; with totalCount
 * 0, nothing ever spawns or triggers the change.
 */
using UnityEngine;

public class InvasionController : MonoBehaviour 
{
	private int totalCount;
	private int deathCount;

	// Use this for initialization
	void Start () 
	{
	
	}

	private void UpdateDeathCount(InvadingEnemy enemy)
	{
		// A root transform has no parent, so this detaches the enemy to the scene root and the
		// Destroy below does not take it along. Unsubscribing makes each enemy count only once.
		enemy.transform.parent = transform.root.parent;

		enemy.OnDeath -= UpdateDeathCount;

		deathCount ++;

		if(deathCount >= totalCount)
		{
			// Clan bosses come next if all regular bosses are defeated; otherwise the next regular
			// boss does.
			if(Controller.AreAllBossesDefeated())
			{
				// clan activate bosses
				Controller.SetMessageType(KTMessageType.kClanBosses);
				
				GameController.SharedController ().ShowInstructions();

				int clanNumber = GameController.SharedController ().messageController.GetNextClanNumber();

				Controller.SetUnlockClanBoss(clanNumber);

				GameController.SharedController ().workersController.ActivateClanBoss(clanNumber);
			}
			else
			{
				// normal activate bosses
				Controller.SetMessageType(KTMessageType.kBosses);
				
				GameController.SharedController ().ShowInstructions();
				
				Constants.EnemyBossType bossType = GameController.SharedController ().messageController.GetNextBossType();
				
				Controller.SetUnlockBoss(bossType);
				
				GameController.SharedController ().workersController.ActivateBoss(bossType);
			}
			
			Destroy(this.gameObject);
		}
	}

	private Vector3 GetEnemyPosition(float zPosDiff, float yPos, int enemyNum)
	{
		var player = GameController.SharedController ().player;

		float xPosDiff = 0;

		// There are six slots across behind the player, and any other number sits centred. Enemy 1
		// with zPosDiff 8 lands at local (-5.6, 0, -8).
		switch (enemyNum) 
		{
			case 1:
				xPosDiff = -0.7f;
				break;
				
			case 2:
				xPosDiff = -0.5f;
				break;
				
			case 3:
				xPosDiff = -0.3f;
				break;
				
			case 4:
				xPosDiff = -0.1f;
				break;
				
			case 5:
				xPosDiff = 0.1f;
				break;

			case 6:
				xPosDiff = 0.3f;
				break;
		}
		
		Vector3 pos = player.transform.TransformPoint (new Vector3 (xPosDiff, 0, -1) * zPosDiff);
		
		pos.y = yPos;
		
		return pos;
	}

	public void Init(Enemy enemyPrefab, int totalCount)
	{
		this.totalCount = totalCount;

		for (int i = 0; i < totalCount; i++) 
		{
			Enemy enemy = Instantiate(enemyPrefab) as Enemy;

			enemy.Reset();

			enemy.EnableComponents(true);

			enemy.gameObject.SetActive(true);

			enemy.isColliderTriggerEnemy = true;

			enemy.canColliderTriggerEnemyBeAttacked = true;

			// Spawns a quarter of placementDifference behind the player, dropped by a ray from 5
			// units above the player, or left at that height if the ray misses.
			var pos = GetEnemyPosition(GameController.SharedController().enemyGenerator.placementDifference * 0.25f, GameController.SharedController ().player.transform.position.y + 5, i + 1);

			RaycastHit hit;
			
			if (Physics.Raycast (pos, Vector3.down, out hit)) 
			{
				enemy.transform.position = hit.point;
			}
			else
			{
				enemy.transform.position = pos;
			}

			InvadingEnemy invadingEnemy = enemy.gameObject.AddComponent<InvadingEnemy>();

			invadingEnemy.OnDeath += UpdateDeathCount;

			enemy.transform.parent = transform;
		}
	}
}

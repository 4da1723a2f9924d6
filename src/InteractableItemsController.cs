/*
 * Holds the scene's worker and soldier groups, the queen, enemies and boss groups, and turns them
 * on as saved progress requires. Start reads the message stage once and then activates the
 * matching bosses or schedules an invasion. The public methods are called from Helper and
 * InvasionController as milestones are reached, and they find groups by their category number.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Pairs a category number with its helpers so groups can be looked up by category.
/// </summary>
[System.Serializable]
public class HelperData
{
	public int category;
	public Helper [] workers;
}

public class InteractableItemsController : MonoBehaviour 
{
	public HelperData [] workerData;
	public HelperData [] soliderData;
	public Helper queen;
	public Enemy ant;
	public Enemy spider;
	public Enemy [] invadingEnemyPrefabs;
	public Enemy[] invadingClanPrefabs;
	public BossGroup [] bossGroups;
	public ClanGroup[] clanGroups;
	public GameObject[] superBossesGroups;

	// Use this for initialization
	void Start () 
	{
		KTMessageType messageType = Controller.GetMessageType ();

		if(messageType == KTMessageType.kBosses)
		{
			ActivateBoss (Controller.GetUnlockBoss());
		}
		else if(messageType == KTMessageType.kClanBosses)
		{
			ActivateClanBoss(Controller.GetUnlockClanBoss());
		}
		else if(messageType == KTMessageType.kSuperBosses)
		{
			ActivateSuperBosses();
		}
		else if(messageType == KTMessageType.kInvasion)
		{
			// An invasion stage schedules its wave 12 seconds after scene start.
			CheckForInvasion(12);
		}
	}

	IEnumerator SetupInvasion (float delay, Constants.EnemyType type, int totalCount, int clanNumber) {

		yield return new WaitForSeconds(delay);

		Enemy prefabToSend = null;

		// A clan number below 1 uses the first regular prefab whose type matches.
		if(clanNumber < 1)
		{
			// normal
			
			for (int i = 0; i < invadingEnemyPrefabs.Length; i++) 
			{
				Enemy enemy = invadingEnemyPrefabs[i];

				if(enemy.type == type)
				{
					prefabToSend = enemy;
					break;
				}
			}
		}
		else
		{
			// clan
			
			for (int i = 0; i < invadingClanPrefabs.Length; i++) 
			{
				Enemy enemy = invadingClanPrefabs[i];

				// The clan number is read from the last character of the prefab's name, so a name
				// ending in 3 matches clan 3, and a non-digit parses to 0.
				string clanNameLast = enemy.transform.name.Substring(enemy.transform.name.Length - 1, 1);

				int clanNum = 0;

				int.TryParse(clanNameLast, out clanNum);

				if(clanNum == clanNumber)
				{
					prefabToSend = enemy;
					break;
				}
			}
		}

		// If no prefab matches, no invasion is created. Otherwise a standalone object owns the
		// InvasionController, which spawns the enemies.
		if(prefabToSend != null)
		{
			GameObject invasionObject = new GameObject{name = "InvasionController"};

			InvasionController invasionController = invasionObject.AddComponent<InvasionController>();

			invasionController.Init(prefabToSend, totalCount);
		}

	}


	public void ActivateWorkers()
	{
		// The message stage, cast to int, is used as the worker category; only the first matching
		// group is shown.
		var messageType = (int)Controller.GetMessageType ();

		for (int i = 0; i < workerData.Length; i++) {
			
			if(messageType == workerData[i].category)
			{
				for (int j = 0; j < workerData[i].workers.Length; j++) {
					
					workerData[i].workers[j].Show();
					
				}
				break;
			}
		}
	}

	public void ActivateQueen()
	{
		Controller.UnlockQueen ();

		GameController.SharedController ().uiController.SetupQueenSlider ();

		this.queen.Show ();

		this.queen.StartMoveTowardsCave ();
	}

	public void ActivateSoliders()
	{
		int currentState = 0;

		// kSoliders1 maps to soliderData[0] and kSoliders2 to soliderData[1], by position rather
		// than category; any other stage shows nothing.
		if(Controller.GetMessageType() == KTMessageType.kSoliders1)
			currentState = 1;
		else if(Controller.GetMessageType() == KTMessageType.kSoliders2)
			currentState = 2;

		if(currentState > 0)
		{
			for (int i = 0; i < soliderData[currentState - 1].workers.Length; i++) 
			{
				soliderData[currentState - 1].workers[i].Show();
			}
		}
	}

	public void MoveWorkersToCave(int workerCategory)
	{
		HelperData data = null;
		
		// Matches by category rather than index; an unknown category does nothing.
		for (int i = 0; i < workerData.Length; i++) 
		{
			if(workerData[i].category == workerCategory)
			{
				data = workerData[i];
				break;
			}
		}
		
		if(data != null)
		{
			for (int i = 0; i < data.workers.Length; i++) 
			{
				data.workers[i].StartMoveTowardsCave();
			}
		}
	}

	public void MakeWorkersWorkForQueen()
	{
		for (int i = 0; i < workerData.Length; i++)
		{
			for (int j = 0; j < workerData[i].workers.Length; j++) 
			{
				workerData[i].workers[j].WorkForQueen();
			}
		}
	}

	public void ActivateAnt()
	{
		ant.gameObject.SetActive (true);

		ant.Init ();
	}

	public void ActivateSpider()
	{
		spider.gameObject.SetActive (true);
		
		spider.Init ();
	}

	public void ActivateBoss(Constants.EnemyBossType bossType)
	{
		// normal
		for (int i = 0; i < bossGroups.Length; i++) 
		{
			if(bossGroups[i].GetBossType() == bossType)
			{
				bossGroups[i].gameObject.SetActive(true);
				break;
			}
		}
	}

	public void ActivateSuperBosses()
	{
		// normal
		for (int i = 0; i < superBossesGroups.Length; i++) 
		{
			superBossesGroups[i].SetActive(true);
		}
	}

	public void ActivateClanBoss(int clanNumber)
	{
		// clan
		for (int i = 0; i < clanGroups.Length; i++) 
		{
			if(clanGroups[i].GetClanNumber() == clanNumber)
			{
				clanGroups[i].gameObject.SetActive(true);
				break;
			}
		}
	}

	public void CheckForInvasion(float delay)
	{
		var invasionData = GameController.SharedController().messageController.GetInvasionData();
		
		// Nothing happens when there is no invasion data.
		if(invasionData != null)
		{
			print("setup invasion for " + invasionData.enemyType + " clan= " + invasionData.invadingClanNumber + " count= " + invasionData.invasionCount);
			
			StartCoroutine(SetupInvasion (delay, invasionData.enemyType, invasionData.invasionCount, invasionData.invadingClanNumber));
		}
	}
}

/*
 * Spawns the room's enemies as Photon scene objects and registers each one with PhotonMatchMaker,
 * which later replays their state to late joiners. GenerateEnemies first places one giant per
 * giant spawn point. It then activates a random half of the surprise-object children and puts a
 * random normal enemy on each child it activates.
 */
using UnityEngine;

public class NetworkEnemyGenerator : MonoBehaviour {

    public int maxNormalEnemies;
    public Transform[] giantSpawnPoints;
    public Transform[] giantSpawnNearerPoints;

    void GenerateGiantEnemies()
    {
        Transform spawnPoint;

        for (int i = 0; i < giantSpawnPoints.Length; i++)
        {
            spawnPoint = giantSpawnPoints[i];

            Vector3 position = spawnPoint.position;
            // Prefab names follow the spawn point's index: point 0 uses GiantBosses/Giant_1, so
            // each point needs its own Giant_N prefab.
            GameObject enemyObj = PhotonNetwork.InstantiateSceneObject("GiantBosses/Giant_" + (i + 1).ToString(), position, Quaternion.identity, 0, null);
            PhotonMatchMaker.SharedInstance().AddEnemy(enemyObj.GetComponent<NetworkEnemy>());
        }
    }

    void GenerateNormalEnemies()
    {
		Transform surprisePoints = GameController.SharedController().surpriseObjectController.transform;
		// With 9 children this asks for 9/2 = 4 unique indexes, because of integer division.
		int[] availableObjectIndexes = GameController.SharedController ().surpriseObjectController.GetRandomUniqueIndexes (surprisePoints.childCount, surprisePoints.childCount / 2);
		for (int i = 0; i < availableObjectIndexes.Length; i++) {
			Transform enabledChild = surprisePoints.GetChild(availableObjectIndexes[i]);

			// Children that are already active are skipped, so fewer than half of the points may
			// get an enemy.
			if (!enabledChild.gameObject.activeSelf) {
				enabledChild.gameObject.SetActive (true);

				if (enabledChild.GetComponent<ParticleSystem>()) {
					Destroy (enabledChild.GetComponent<ParticleSystem>());
				}

				Vector3 position = enabledChild.position;
				// Random.Range with ints excludes the maximum, so with maxNormalEnemies 3 the
				// result is 1 to 3 after adding one.
				int randomIndex = UnityEngine.Random.Range(0, maxNormalEnemies) + 1;
				GameObject enemyObj = PhotonNetwork.InstantiateSceneObject("NormalEnemies/Enemy_" + randomIndex, position, Quaternion.identity, 0, null);
				PhotonMatchMaker.SharedInstance().AddEnemy(enemyObj.GetComponent<NetworkEnemy>());
			}
		}
    }

    public void GenerateEnemies()
    {
        GenerateGiantEnemies();
        GenerateNormalEnemies();
    }
}

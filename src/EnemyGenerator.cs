using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Offline enemy spawner. Its object follows the player (SmoothFollow) and carries the
/// "EnemyGeneratorTrigger" collider that provokes enemies coming near. While an offline adventure
/// runs it places an enemy ahead of the player every placementInterval seconds, up to maxEnemies
/// living ones, on the ground found on enemyPlacementLayer.
/// </summary>
public class EnemyGenerator : MonoBehaviour
{
    public Enemy[] enemyPrefabs;
    public int maxEnemies = 10;
    public float placementInterval = 5f;
    public float placementDifference = 100f;
    public LayerMask enemyPlacementLayer;

    private List<Enemy> enemies = new List<Enemy>();
    private float placementTimer;

    public bool CanPlaceEnemies { get; set; } = true;

    public bool IsInCave { get; set; }

    void Update()
    {
        GameController gameController = GameController.SharedController();
        if (!gameController.HasGameStarted || Controller.gameModeType != GameModeType.kOffline || Controller.isBattlesMode)
        {
            return;
        }

        placementTimer += Time.deltaTime;
        if (placementTimer >= placementInterval)
        {
            placementTimer = 0f;
            if (CanPlaceEnemies && !IsInCave)
            {
                PlaceEnemy(gameController.player.transform);
            }
        }
    }

    void PlaceEnemy(Transform playerTransform)
    {
        enemies.RemoveAll(e => e == null);
        int livingCount = enemies.Count(e => e.gameObject.activeSelf && e.State != Constants.EnemyState.kEnemyDead);
        if (livingCount >= maxEnemies || enemyPrefabs.Length == 0)
        {
            return;
        }

        // Straight ahead of the player at placementDifference, shifted up to that far sideways.
        float side = Random.Range(-10, 11) / 10f;
        Vector3 position = playerTransform.TransformPoint(new Vector3(side, 0f, 1f) * placementDifference);
        position.y = playerTransform.position.y + 200f;

        RaycastHit hit;
        if (Physics.Raycast(position, Vector3.down, out hit, Mathf.Infinity, enemyPlacementLayer.value))
        {
            Enemy prefab = enemyPrefabs[Random.Range(0, enemyPrefabs.Length)];
            Enemy enemy = Instantiate<Enemy>(prefab, hit.point, Quaternion.identity);
            enemy.Reset();
            enemy.Init();
            AddEnemy(enemy);
        }
    }

    public void AddEnemy(Enemy enemy)
    {
        enemies.Add(enemy);
    }

    /// <summary>
    /// Living enemies that are chasing or attacking.
    /// </summary>
    public Enemy[] GetProvokedEnemies()
    {
        return enemies.Where(e => e != null && e.State != Constants.EnemyState.kEnemyDead && e.IsProvoked()).ToArray();
    }
}

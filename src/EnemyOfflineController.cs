using UnityEngine;

/// <summary>
/// Offline twin of NetworkEnemy: forwards the enemy's events straight to EnemyActions.
/// </summary>
public class EnemyOfflineController : MonoBehaviour {
	Enemy enemy;
	EnemyActions enemyActions;

	// Subscribed on Awake: Enemy.Init adds this component and may remove the enemy in the same call.
	void Awake () {
		enemy = GetComponent<Enemy> ();
		enemyActions = GetComponent<EnemyActions> ();

		enemy.onProvoked += OnProvoked;
		enemy.onAttack += OnAttack;
		enemy.onBecomeSafe += OnBecomeSafe;
		enemy.onEndAttack += OnEndAttack;
		enemy.onApplyDamage += OnApplyDamage;
		enemy.onRemove += OnRemove;
	}

	void OnDestroy () {
		if (enemy) {
			enemy.onProvoked -= OnProvoked;
			enemy.onAttack -= OnAttack;
			enemy.onBecomeSafe -= OnBecomeSafe;
			enemy.onEndAttack -= OnEndAttack;
			enemy.onApplyDamage -= OnApplyDamage;
			enemy.onRemove -= OnRemove;
		}
	}

	void OnProvoked (KTPlayer player, bool isForced) {
		enemyActions.Provoked (player, isForced);
	}

	void OnAttack () {
		enemyActions.Attack ();
	}

	void OnBecomeSafe () {
		enemyActions.BecomeSafe ();
	}

	void OnEndAttack () {
		enemyActions.EndAttack ();
	}

	// Offline every hit comes from the local player.
	void OnApplyDamage (int damage, int playerId) {
		enemyActions.ApplyDamage (damage, true);
	}

	void OnRemove (bool isEaten) {
		enemyActions.Remove (isEaten);
	}
}

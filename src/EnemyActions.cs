using UnityEngine;

/// <summary>
/// Runs the enemy's behaviour on this client; EnemyOfflineController calls it directly and
/// NetworkEnemy through its RPCs.
/// </summary>
public class EnemyActions : MonoBehaviour
{
	Enemy enemy;

	void CheckReferences()
	{
		if (enemy == null)
		{
			enemy = GetComponent<Enemy>();
		}
	}

	bool IsGone()
	{
		return enemy.State == Constants.EnemyState.kEnemyDead || enemy.State == Constants.EnemyState.kEnemyEaten;
	}

	void PlayRunAnimation()
	{
		if (enemy.isOnWater && enemy.myAnimator.ContainsParam("Swim"))
		{
			enemy.myAnimator.SetTrigger("Swim");
		}
		else
		{
			enemy.myAnimator.SetTrigger("Run");
		}
	}

	public void Provoked(KTPlayer player, bool isForced)
	{
		CheckReferences();
		if (IsGone() || enemy.State == Constants.EnemyState.kEnemyAttacking || (!isForced && !enemy.CanProvoke()))
		{
			return;
		}

		if (enemy.IsIdle() || enemy.IsFree())
		{
			// Idle wandering pauses while chasing; components are switched on and the idle
			// freeze is lifted so the body can move.
			enemy.StopIdleMovement(true);
			enemy.EnableComponents(true);
			GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
		}

		enemy.playerTransform = player.transform;
		enemy.IsSafe = false;
		enemy.CalculateInitialDirection(player.transform);
		enemy.State = Constants.EnemyState.kEnemyRunning;
		PlayRunAnimation();
		enemy.SetFlyingModelPos();
		enemy.CheckAndPlayAttackSound();
		enemy.ShowBossNotification();
	}

	public void Attack()
	{
		CheckReferences();
		if (enemy.State != Constants.EnemyState.kEnemyRunning)
		{
			return;
		}

		enemy.State = Constants.EnemyState.kEnemyAttacking;
		Rigidbody body = GetComponent<Rigidbody>();
		body.velocity = new Vector3(0, body.velocity.y, 0);
		if (!enemy.attackInAir)
		{
			enemy.SetGroundedModelPos(false, true);
		}

		float attackLength = enemy.PlayAttackAnim();
		enemy.PlayAttackSource();
		enemy.CheckForPlayerRotation();
		// Each completed attack cycle deals the damage.
		enemy.CancelInvoke("DecreasePlayerHealth");
		enemy.InvokeRepeating("DecreasePlayerHealth", attackLength, attackLength);
	}

	public void EndAttack()
	{
		CheckReferences();
		if (enemy.State != Constants.EnemyState.kEnemyAttacking)
		{
			return;
		}

		enemy.CancelInvoke("DecreasePlayerHealth");
		enemy.StopLooking();
		enemy.State = Constants.EnemyState.kEnemyRunning;
		enemy.SetGroundedModelPos();
		enemy.SetFlyingModelPos();
		PlayRunAnimation();
	}

	public void BecomeSafe()
	{
		CheckReferences();
		enemy.CancelInvoke("DecreasePlayerHealth");
		if (IsGone())
		{
			return;
		}

		enemy.StopLooking();
		enemy.IsSafe = true;
		enemy.State = Constants.EnemyState.kEnemyIdle;
		Rigidbody body = GetComponent<Rigidbody>();
		body.velocity = new Vector3(0, body.velocity.y, 0);
		enemy.SetGroundedModelPos();
		enemy.PlayIdleAnimation();
	}

	/// <summary>
	/// Returns true when this hit killed the enemy; a dead enemy takes no more damage. A kill by
	/// the local player also adds the enemy's reward.
	/// </summary>
	public bool ApplyDamage(int damage, bool isLocal)
	{
		CheckReferences();
		if (IsGone())
		{
			return false;
		}

		enemy.health -= damage;
		if (damage > 0 && enemy.bloodEffect)
		{
			enemy.bloodEffect.SetActive(true);
			enemy.StartCoroutine("StopBlood");
		}

		if (enemy.health <= 0)
		{
			enemy.health = 0;
			enemy.energyBar.SetValueCurrent(0);
			enemy.StopIdleMovement(false);
			enemy.StopSpecialEffects();
			enemy.Die(true);
			if (isLocal)
			{
				enemy.UpdateStats();
			}
			return true;
		}

		enemy.energyBar.SetValueCurrent(enemy.health);
		return false;
	}

	public void Remove(bool isEaten)
	{
		CheckReferences();
		enemy.isEaten = isEaten;
		enemy.State = Constants.EnemyState.kEnemyEaten;
		enemy.CancelInvoke();
		if (GetComponent<Food>())
		{
			Destroy(GetComponent<Food>());
		}

		if (enemy.onRemoveFromScene != null)
		{
			enemy.onRemoveFromScene(enemy);
		}

		gameObject.SetActive(false);
	}
}

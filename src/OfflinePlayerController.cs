/*
 * Connects a player to its offline actions. Start subscribes to the player's movement, jump,
 * attack, magic, drink, feet-burn and high-fly events and routes each to PlayerActions, and
 * OnDestroy removes those subscriptions. The damage numbers are worked out here: attacks and
 * damaging magic yield hit colliders, which become damage on enemies that are still alive. Jump,
 * attack and magic handlers do nothing while the player is dead. Because the subscriptions happen
 * in Start, events raised before the first frame reach nothing.
 */
using UnityEngine;

/// <summary>
/// Offline twin of NetworkCharacter: forwards the player's events straight to PlayerActions and
/// applies the hits to enemies. NetworkCharacter removes it in online play.
/// </summary>
public class OfflinePlayerController : MonoBehaviour {

	private KTPlayer player;
	private PlayerActions playerActions;
	private int feetBurningDamageValue;

	void Start () {
		player = GetComponent<KTPlayer> ();
		playerActions = GetComponent<PlayerActions> ();
		// Runs before any subscription, so it happens before any forwarded event.
		playerActions.CheckAndAssignReferences ();

		player.onDeath += PlayerDeath;
		player.onJump += Jump;
		player.onAttack += Attack;

		player.onMagicInvincible += MagicInvincible;
		player.onMagicLightening += MagicLightening;
		player.onMagicFireball += MagicFireBall;
		player.onMagicFrostBall += MagicFrostBall;
		player.onMagicHealth += MagicHealth;
		player.onMagicPoison += MagicPoison;
		player.onMagicPlasma += MagicPlasma;
		player.onMagicSuper += MagicSuper;

		player.onStartDrink += StartDrink;
		player.onEndDrink += EndDrink;

		player.onStartFeetBurn += OnStartFeetBurn;
		player.onEndFeetBurn += OnEndFeetBurn;

		player.onStartHighFly += OnStartHighFly;
		player.onEndHighFly += OnEndHighFly;

		// Plain assignments replace any handler already set on PlayerActions. Both array and
		// single-collider effects end in ApplyDamageToColliders.
		playerActions.onApplyThunderEffect = ApplyDamageToColliders;
		playerActions.onApplyFireBallEffect = ApplyDamageToColliders;
		playerActions.onApplyFrostBallEffect = ApplyDamageToColliders;
		playerActions.onApplyPoisonMagicEffect = ApplyDamageToCollider;
		playerActions.onApplyPlasmaMagicEffect = ApplyDamageToCollider;
		playerActions.onApplySuperMagicEffect = ApplyDamageToCollider;

		// CameraRotationComplete unsubscribes itself on its first call, so it runs once per intro
		// orbit.
		Camera.main.GetComponent<KTCamera> ().onCameraRotationComplete += CameraRotationComplete;
		GameController.SharedController ().onMove += Move;
	}

	void OnDestroy () {
		if (player) {
			player.onDeath -= PlayerDeath;
			player.onJump -= Jump;
			player.onAttack -= Attack;

			player.onMagicInvincible -= MagicInvincible;
			player.onMagicLightening -= MagicLightening;
			player.onMagicFireball -= MagicFireBall;
			player.onMagicFrostBall -= MagicFrostBall;
			player.onMagicHealth -= MagicHealth;
			player.onMagicPoison -= MagicPoison;
			player.onMagicPlasma -= MagicPlasma;
			player.onMagicSuper -= MagicSuper;

			player.onStartDrink -= StartDrink;
			player.onEndDrink -= EndDrink;

			player.onStartFeetBurn -= OnStartFeetBurn;
			player.onEndFeetBurn -= OnEndFeetBurn;

			player.onStartHighFly -= OnStartHighFly;
			player.onEndHighFly -= OnEndHighFly;
		}
		// The camera or controller may already be gone during teardown, so each is checked before
		// unsubscribing.
		if (Camera.main) {
			Camera.main.GetComponent<KTCamera> ().onCameraRotationComplete -= CameraRotationComplete;
		}
		if (GameController.SharedController ()) {
			GameController.SharedController ().onMove -= Move;
		}
	}

	void Move (Vector2 moveVector) {
		playerActions.Move (moveVector);
	}

	void CameraRotationComplete () {
		Camera.main.GetComponent<KTCamera> ().onCameraRotationComplete -= CameraRotationComplete;
		playerActions.CameraRotationComplete ();
	}

	/// <summary>
	/// The killer id is not used offline.
	/// </summary>
	void PlayerDeath (int killingId) {
		playerActions.PlayerDeath ();
	}

	void Jump () {
		if (player.State != Constants.PlayerState.kPlayerDead) {
			playerActions.Jump ();
		}
	}

	void Attack () {
		if (player.State != Constants.PlayerState.kPlayerDead) {
			Collider[] hitColliders = playerActions.Attack ();
			// Melee deals a quarter of damageValue with integer division, e.g. 10 gives 2 and 3
			// gives 0.
			ApplyDamageToColliders (hitColliders, player.damageValue / 4);
		}
	}

	void MagicInvincible () {
		if (player.State != Constants.PlayerState.kPlayerDead) {
			// Four plus half the stamina points, truncated: stamina 5 gives (int)6.5 = 6.
			playerActions.MagicInvincible ((int)(4f + Controller.GetStaminaPoints () * 0.5f));
		}
	}

	void MagicLightening () {
		if (player.State != Constants.PlayerState.kPlayerDead) {
			// Scales with both damage and stamina: damageValue 20 with stamina 3 gives (int)(20 *
			// 3 * 0.25) = 15.
			playerActions.MagicLightening ((int)(player.damageValue * Controller.GetStaminaPoints () * 0.25f));
		}
	}

	void MagicFireBall () {
		if (player.State != Constants.PlayerState.kPlayerDead) {
			playerActions.MagicFireBall (player.damageValue);
		}
	}

	void MagicFrostBall () {
		if (player.State != Constants.PlayerState.kPlayerDead) {
			playerActions.MagicFrostBall (player.damageValue);
		}
	}

	void MagicHealth () {
		if (player.State != Constants.PlayerState.kPlayerDead) {
			playerActions.MagicHealth ();
		}
	}

	void MagicPoison () {
		if (player.State != Constants.PlayerState.kPlayerDead) {
			playerActions.MagicPoison (player.damageValue);
		}
	}

	void MagicPlasma () {
		if (player.State != Constants.PlayerState.kPlayerDead) {
			playerActions.MagicPlasma (player.damageValue);
		}
	}

	void MagicSuper () {
		if (player.State != Constants.PlayerState.kPlayerDead) {
			playerActions.MagicSuper (player.damageValue);
		}
	}

	void StartDrink (bool canPlayEatSound) {
		playerActions.StartDrink (canPlayEatSound);
	}

	void EndDrink () {
		playerActions.EndDrink ();
	}

	void OnStartFeetBurn () {
		// Fixed when burning starts, so a later damageValue change doesn't alter this burn;
		// damageValue 30 gives (int)7.5 = 7 per tick.
		feetBurningDamageValue = (int)(player.damageValue * 0.25f);
		// First tick 2 seconds after the start, then every 2 seconds until OnEndFeetBurn cancels
		// it.
		InvokeRepeating ("ApplyDamageToSelf", 2, 2);
		playerActions.StartFeetSmoke ();
	}

	void OnEndFeetBurn () {
		CancelInvoke ("ApplyDamageToSelf");
		playerActions.EndFeetSmoke ();
	}

	void OnStartHighFly () {
		playerActions.StartHighFly ();
	}

	void OnEndHighFly () {
		playerActions.EndHighFly ();
	}

	void ApplyDamageToSelf () {
		player.ApplyDamage (feetBurningDamageValue, true, false);
	}

	/// <summary>
	/// Wraps one collider in an array so single-target magic follows the same enemy damage rule.
	/// </summary>
	void ApplyDamageToCollider (Collider hitCollider, int damage) {
		ApplyDamageToColliders (new Collider[] { hitCollider }, damage);
	}

	void ApplyDamageToColliders (Collider[] hitColliders, int damage) {
		for (int j = 0; j < hitColliders.Length; j++) {
			// Looks only on the collider's own object, so a collider on a child without Enemy is
			// skipped.
			Enemy enemy = hitColliders [j].gameObject.GetComponent<Enemy> ();
			if (enemy && enemy.State != Constants.EnemyState.kEnemyDead) {
				enemy.ApplyDamage (damage, -1);
			}
		}
	}
}

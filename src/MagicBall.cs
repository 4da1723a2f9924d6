/*
 * Handles a thrown ball that explodes on its first bounce and then deals area damage. Throw caches
 * the components, launches the ball and stores the damage, so it must run before FixedUpdate reads
 * those fields. FixedUpdate detects the bounce and calls Explode. After a delay,
 * DisableBallAndApplyDamage hands the colliders it finds and the final damage to onApplyDamage.
 */
using UnityEngine;
using System;

public class MagicBall : MonoBehaviour {
	public Action<Collider[], int> onApplyDamage;
	public GameObject fireballEffect;
	public GameObject explosionEffect;

	private BoxCollider myCollider;
	private Rigidbody myRigidbody;
	private Transform myTransform;

	private bool hasExploded = false;
	private float lastVelY;
	private int damageValue;

	void FixedUpdate ()
	{
		if (!hasExploded) {
			Vector3 myVelocity = myTransform.InverseTransformDirection (myRigidbody.velocity);

			// A change from falling to rising in local vertical velocity marks a bounce.
			if (lastVelY < 0 && myVelocity.y > 0) {
				Explode ();
			}

			lastVelY = myVelocity.y;
		}
	}

	private void DisableBallAndApplyDamage() {
		fireballEffect.SetActive (false);
		int tempDamage = damageValue;
		if (tempDamage > 0) {
			// Example: Throw with 10 stores 20, so with 4 stamina points this gives 20*2*4*0.25 =
			// 40.
			int damage = (int)(tempDamage * 2 * Controller.GetStaminaPoints() * 0.25f);
			Collider[] hits = Physics.OverlapSphere (GetComponent<Collider> ().bounds.center, GameController.SharedController ().player.attackRadius * 3, GameController.SharedController ().player.onlineEnemyLayer.value);
            if (onApplyDamage != null)
            {
                onApplyDamage(hits, damage);
            }
		}

        UnityEngine.Object.Destroy(gameObject, 5);
	}

	private void Explode() {
		// The hasExploded flag means repeated calls schedule the damage only once.
		if (!hasExploded) {
			hasExploded = true;
			explosionEffect.SetActive (true);
			Invoke ("DisableBallAndApplyDamage", 0.75f);
		}
	}

	public void Throw(Transform playerTransform, int damage, float force = 1000f) {
		// apply double damage...
		damage *= 2;

		myCollider = GetComponent<BoxCollider> ();
		myRigidbody = GetComponent<Rigidbody> ();
		myTransform = GetComponent<Transform> ();

		myCollider.enabled = true;
		myRigidbody.isKinematic = false;

		myRigidbody.AddForce (playerTransform.TransformDirection(new Vector3(0, 0.8f, 1)) * force * Time.fixedDeltaTime, ForceMode.VelocityChange);
		// Reparenting under the parent of this object's root takes the ball out of its current
		// hierarchy.
		transform.parent = transform.root.parent;

		damageValue = damage;

		if (GetComponent<AudioSource> ()) {
			GetComponent<AudioSource> ().volume = Controller.GetSFXValue ();
		}
	}
}

/*
 * Projectile effect that flies straight from the shooter and bursts on the first enemy or other
 * networked character it touches. Init must run before the first Update, because it sets
 * myTransform and the fixed direction. The object destroys itself after 2 seconds or on a hit,
 * whichever comes first.
 */
using System;
using UnityEngine;

public class ShootParticleEffect : MonoBehaviour
{

    public GameObject explosionEffect;
    public Transform effectChildTransform;

    Transform myTransform;
    Vector3 moveDir;
    private Transform playerTransform;
    private Action<Collider> OnApplyDamageEffect;
    
    public void Init(Transform playerTransform, Action<Collider> OnApplyDamageEffect)
    {
        myTransform = transform;
        myTransform.localScale = Vector3.one;
        myTransform.localPosition = new Vector3(myTransform.localPosition.x, myTransform.localPosition.y + GameController.SharedController().NewEffectYAddValue,
            myTransform.localPosition.z);
        // The direction is taken once, so the projectile keeps going straight even if the player
        // turns.
        moveDir = playerTransform.forward;
        this.playerTransform = playerTransform;
        this.OnApplyDamageEffect = OnApplyDamageEffect;
		if(GetComponent<AudioSource>())
		{
			GetComponent<AudioSource>().volume = Controller.GetSFXValue();
		}
        Destroy(gameObject, 2.0f);
    }
	
    void Update()
    {
        // Moves 25 units per second; Translate without a Space argument uses the projectile's
        // local axes.
        myTransform.Translate(moveDir * Time.deltaTime * 25);
    }
    void OnTriggerEnter(Collider other)
    {
        // A NetworkCharacter at exactly the shooter's position is taken to be the shooter and is
        // ignored.
        if (other.GetComponent<Enemy>() || (other.GetComponent<NetworkCharacter>() && playerTransform.position != other.transform.position))
        {

            GameObject effect = Instantiate(explosionEffect);
            effect.transform.position = myTransform.position;
            effect.transform.forward = myTransform.forward;

            // Parenting makes the burst follow the target it hit.
            effect.transform.SetParent(other.transform);

            if (OnApplyDamageEffect != null)
            {
                OnApplyDamageEffect(other);
            }
            
            Destroy(gameObject);
        }
    }

}

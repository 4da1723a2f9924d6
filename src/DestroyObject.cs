/*
 * Destroys its game object after destroyDelay seconds and, on a separate timer of
 * destroyCallbackDelay seconds, invokes onDestroyObject if one is set.
 */
using System;
using UnityEngine;

public class DestroyObject : MonoBehaviour
{
    public Action onDestroyObject;
	public float destroyDelay;
    public float destroyCallbackDelay;

	private void Start ()
	{
		Invoke("DestroySelf", this.destroyDelay);
        Invoke("CallDelegateEvent", this.destroyCallbackDelay);
	}

    private void CallDelegateEvent()
    {
        if ( this.onDestroyObject != null )
        {
            this.onDestroyObject();
        }
    }

	private void DestroySelf()
	{
		Destroy( this.gameObject );
	}
}

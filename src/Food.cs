/*
 * Lets food be eaten, carried and dropped. Eating notifies the onFoodEaten subscribers before the
 * object is removed. Pick and Drop switch the rigidbody to kinematic and back. Ownership requests
 * reach only food that has a NetworkFood.
 */
using System;
using UnityEngine;

public class Food : MonoBehaviour {

    public event Action onFoodEaten;

    /// <summary>
    /// Kinematic state saved by Pick and restored by Drop; a Drop with no earlier Pick sets false.
    /// </summary>
    private bool wasKinematic;

    public void EatFood()
    {
        if (onFoodEaten != null)
        {
            onFoodEaten();
        }

        // Online food is removed for every client through its NetworkFood.
        if (GetComponent<NetworkFood>())
        {
            GetComponent<NetworkFood>().DestroySelf();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void Pick()
    {
        Rigidbody body = GetComponent<Rigidbody>();
        if (body)
        {
            // Carried food follows its new parent instead of falling.
            wasKinematic = body.isKinematic;
            body.isKinematic = true;
        }
    }

    public void Drop()
    {
        Rigidbody body = GetComponent<Rigidbody>();
        if (body)
        {
            body.isKinematic = wasKinematic;
        }
    }

    public void RequestOwnership()
    {
        if (GetComponent<NetworkFood>())
        {
            GetComponent<NetworkFood>().RequestOwnership();
        }
    }
}

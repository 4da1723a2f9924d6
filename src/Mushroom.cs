/*
 * Eating it destroys its game object; it does nothing else.
 */
using UnityEngine;

public class Mushroom : MonoBehaviour {

    public void Eat()
    {
        Destroy(gameObject);
    }
}

/*
 * Destroys its GameObject once deathtimer seconds of scaled time, 10 by default, have passed since
 * its first Update.
 */
using UnityEngine;

public class destroyMe : MonoBehaviour {

	float timer = 0.0f;
	public float deathtimer = 10;

	void Start () {
	
	}
	
	void Update () {

		timer += Time.deltaTime;

		if (timer >= deathtimer)
			Destroy (this.gameObject);
	}
}

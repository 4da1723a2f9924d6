/*
 * At start, shows fireObj only when Controller reports this spawn point unlocked; it is not
 * rechecked later.
 */
using UnityEngine;

public class PlayerSpawnPoint : MonoBehaviour {

	public int spawnPointNumber;
	public GameObject fireObj;
	// Use this for initialization
	void Start () {
		fireObj.SetActive (IsUnlocked());
	}

	public bool IsUnlocked()
	{
		return Controller.IsSpawnPointUnlocked(spawnPointNumber);
	}
}

/*
 * Reports the clan number of the EnemyClanBoss on this object or its children, or -1 without one.
 */
using UnityEngine;

/// <summary>
/// Clan group.
/// </summary>
public class ClanGroup : MonoBehaviour {

	public ClanGroup () {
	}

	public int GetClanNumber() {
		EnemyClanBoss enemyClanBoss = GetComponentInChildren<EnemyClanBoss> ();
		if (enemyClanBoss) {
			return enemyClanBoss.enemyClanNumber;
		} else {
			return -1;
		}
	}
}

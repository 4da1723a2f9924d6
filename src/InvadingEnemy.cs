/*
 * Reports its own death to OnDeath subscribers, passing itself along.
 */
using System;
using UnityEngine;

public class InvadingEnemy : MonoBehaviour
{
	public event Action<InvadingEnemy> OnDeath;

	public void Died()
	{
		if (OnDeath != null)
		{
			OnDeath(this);
		}
	}
}

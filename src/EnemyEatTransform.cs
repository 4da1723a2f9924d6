using UnityEngine;

/// <summary>
/// Marks an enemy whose corpse can be eaten or carried. Online, the flag says whether no other
/// player holds the corpse.
/// </summary>
public class EnemyEatTransform : MonoBehaviour
{
	public bool canBeEaten = true;

	public bool CanBeEaten()
	{
		return canBeEaten;
	}

	public void SetCanBeEaten(bool canBeEaten)
	{
		this.canBeEaten = canBeEaten;
	}

	/// <summary>
	/// The corpse is placed at the pick-up point and parented beside it, so it is carried along.
	/// </summary>
	public void SetPickUpPosition(Transform pickUpPoint)
	{
		transform.position = pickUpPoint.position;
		transform.SetParent(pickUpPoint.parent);
	}
}

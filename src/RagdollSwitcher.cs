/*
 * Switches ragdoll physics for this object and its children: enabling turns every collider on and
 * makes every rigidbody non-kinematic, and disabling does the reverse.
 */
using UnityEngine;

public class RagdollSwitcher : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}

	public void EnableRagdoll(bool enable)
	{
		Rigidbody[] allChildRigidbody = gameObject.GetComponentsInChildren<Rigidbody> ();
		Collider[] allChildColliders = gameObject.GetComponentsInChildren<Collider> ();
		foreach (Collider child in allChildColliders) {
			child.enabled = enable;
		}
		for(int i=0;i<allChildRigidbody.Length;i++)
		{
			allChildRigidbody[i].isKinematic = !enable;
		}
	}
}

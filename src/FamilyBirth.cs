using UnityEngine;

/// <summary>
/// Holds the family member still in its idle pose for birthDuration seconds, then gives the
/// animator and rigidbody back to FamilyMember and removes itself.
/// </summary>
public class FamilyBirth : MonoBehaviour
{
	public float birthDuration = 3f;

	private Animator animator;
	private Rigidbody body;
	private RigidbodyConstraints savedConstraints;

	public void Init(Animator animator, Rigidbody rigidbody)
	{
		this.animator = animator;
		body = rigidbody;
		savedConstraints = body.constraints;
		body.velocity = Vector3.zero;
		body.constraints = RigidbodyConstraints.FreezeAll;
		animator.SetTrigger("Idle");
		Invoke("EndBirth", birthDuration);
	}

	void EndBirth()
	{
		body.constraints = savedConstraints;
		FamilyMember member = GetComponent<FamilyMember>();
		member.StopBirth();
		member.enabled = true;
		Destroy(this);
	}
}

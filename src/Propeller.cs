using UnityEngine;

/// <summary>
/// Lightning spell effect: keeps its place relative to the target for lifeTime seconds, then
/// destroys itself.
/// </summary>
public class Propeller : MonoBehaviour
{
	public float lifeTime = 2f;

	private Transform target;
	private Vector3 localOffset;

	public void Init(Transform target)
	{
		this.target = target;
		localOffset = target.InverseTransformPoint(transform.position);
		Destroy(gameObject, lifeTime);
	}

	void Update()
	{
		if (target)
		{
			transform.position = target.TransformPoint(localOffset);
		}
	}
}

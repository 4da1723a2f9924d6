using UnityEngine;

/// <summary>
/// Idle wandering: the body walks forward and turns to a random heading every
/// changeDirectionTime seconds. It moves the transform, as the idle body is kinematic.
/// </summary>
public class PhysicalIdleMovement : MonoBehaviour
{
	public float changeDirectionTime = 4f;

	private Transform myTransform;
	private int speed;
	private bool isMoving;
	private bool canResume;

	public void InitMovement(int speed)
	{
		myTransform = transform;
		this.speed = speed;
		canResume = true;
		StartMoving();
	}

	public void StopMovement(bool canResume)
	{
		this.canResume = canResume;
		isMoving = false;
		CancelInvoke("ChangeDirection");
	}

	public void ResumeMovement()
	{
		if (canResume && !isMoving)
		{
			StartMoving();
		}
	}

	void StartMoving()
	{
		isMoving = true;
		CancelInvoke("ChangeDirection");
		InvokeRepeating("ChangeDirection", changeDirectionTime, changeDirectionTime);
	}

	void ChangeDirection()
	{
		myTransform.Rotate(0, Random.Range(0, 360), 0);
	}

	void FixedUpdate()
	{
		if (isMoving)
		{
			// Same velocity scale as Enemy's running (forward * speed * step).
			Vector3 velocity = myTransform.forward * speed * Time.fixedDeltaTime;
			velocity.y = 0;
			myTransform.position = myTransform.position + velocity * Time.fixedDeltaTime;
		}
	}
}

using UnityEngine;

/// <summary>
/// Follows the target from behind at the set height and distance and looks at it; the speed sets
/// how fast the camera catches up.
/// </summary>
public class CameraLookAt : MonoBehaviour
{
    public Transform target;
    public float height = 4f;
    public float distance = 8f;

    private float speed = 4f;

    public void SetSpeed(float speed)
    {
        this.speed = speed;
    }

    /// <summary>
    /// Camera position around a target at the given angle in radians; 0 is behind it.
    /// </summary>
    public Vector3 GetPosition(Transform target, float angle)
    {
        Vector3 forward = target.forward;
        forward.y = 0f;
        forward.Normalize();
        Vector3 right = target.right;
        right.y = 0f;
        right.Normalize();
        Vector3 direction = right * (float)System.Math.Sin(angle) - forward * (float)System.Math.Cos(angle);
        return target.position + Vector3.up * height + direction * distance;
    }

    void LateUpdate()
    {
        if (target == null)
        {
            return;
        }
        transform.position = Vector3.Lerp(transform.position, GetPosition(target, 0f), speed * Time.deltaTime);
        transform.LookAt(target);
    }
}

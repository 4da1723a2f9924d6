// Stand-in for Standard Assets SmoothFollow: keeps this object on its target each frame.
using UnityEngine;

public class SmoothFollow : MonoBehaviour
{
    public Transform target;

    void LateUpdate()
    {
        if (target != null)
        {
            transform.position = target.position;
        }
    }
}

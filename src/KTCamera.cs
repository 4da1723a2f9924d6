/*
 * Plays an intro orbit. StartRotation detaches CameraLookAt from its target. Each LateUpdate then
 * places the camera around the target at an angle that grows from zero to one full turn over
 * rotationTime seconds. At the end it gives CameraLookAt its target back and raises
 * onCameraRotationComplete once.
 */
using System;
using UnityEngine;

/// <summary>
/// Intro of a game: the camera circles the player once, then hands it to CameraLookAt and raises
/// onCameraRotationComplete.
/// </summary>
public class KTCamera : MonoBehaviour
{
    public float rotationTime = 3f;

    public Action onCameraRotationComplete;

    private CameraLookAt cameraLookAt;
    private Transform target;
    private float elapsedTime;
    private bool isRotating;

    public void StartRotation(Transform target)
    {
        this.target = target;
        cameraLookAt = GetComponent<CameraLookAt>();
        cameraLookAt.target = null;
        elapsedTime = 0f;
        isRotating = true;
    }

    void LateUpdate()
    {
        if (!isRotating || target == null)
        {
            return;
        }

        elapsedTime += Time.deltaTime;
        // Clamped so the last frame lands exactly on a full turn, e.g. rotationTime 3 with 1.5 s
        // elapsed gives progress 0.5, half a turn (π radians).
        float progress = Math.Min(elapsedTime / rotationTime, 1f);
        transform.position = cameraLookAt.GetPosition(target, progress * 2f * (float)Math.PI);
        transform.LookAt(target);

        if (progress < 1f)
        {
            return;
        }

        isRotating = false;
        cameraLookAt.target = target;
        if (onCameraRotationComplete != null)
        {
            onCameraRotationComplete();
        }
    }
}

/*
 * Holds per-model references that PlayerModelSwitcher copies onto KTPlayer when it picks which
 * model to keep.
 */
using UnityEngine;

public class ModelDetails : MonoBehaviour {

	public Animator animator;
	public Transform throwHandTransform;
	public Transform faceTransform;
	public Transform pickupLocation;
	public Transform dropLocation;
	public Transform effectHitTarget;
	public Renderer[] modelRenderer;
	public int tatooMatIndex;
}

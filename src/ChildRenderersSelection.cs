/*
 * Only holds an array of skinned mesh renderers and has no behaviour of its own.
 */
using UnityEngine;

public class ChildRenderersSelection : MonoBehaviour
{
	public SkinnedMeshRenderer[] childRenderers;
}

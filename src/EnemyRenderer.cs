using UnityEngine;

/// <summary>
/// Sits on the enemy's child renderer (offline) and switches the idle enemy's components on while
/// it is seen and off while it is not.
/// </summary>
public class EnemyRenderer : MonoBehaviour
{
	public Enemy parentEnemy;

	private Renderer myRenderer;
	private bool wasVisible;

	void Update()
	{
		if (myRenderer == null)
		{
			myRenderer = GetComponent<Renderer>();
		}

		bool isVisible = myRenderer.isVisible;
		if (isVisible != wasVisible)
		{
			wasVisible = isVisible;
			parentEnemy.EnableComponents(isVisible, true);
		}
	}
}

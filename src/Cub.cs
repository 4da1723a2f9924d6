using UnityEngine;

/// <summary>
/// The player's cub; it wears the skin and tattoo saved for the offspring slot of the character
/// editor.
/// </summary>
public class Cub : MonoBehaviour
{
	public SkinnedMeshRenderer[] meshRenderers;
	public int characterIndex = 4;
	public int tatooMatIndex = 1;

	void Start()
	{
		GameController.SharedController().player.cub = this;
		Invoke("UpdateTexture", 0.25f);
		Invoke("UpdateTatoo", 0.25f);
	}

	public void UpdateTexture()
	{
		int textureIndex = Controller.GetTextureIndex(characterIndex);
		for (int i = 0; i < meshRenderers.Length; i++)
		{
			meshRenderers[i].material = GameController.SharedController().characterEditor.mats[textureIndex];
		}
	}

	public void UpdateTatoo()
	{
		int tatooIndex = Controller.GetTatooIndex(characterIndex);
		for (int i = 0; i < meshRenderers.Length; i++)
		{
			meshRenderers[i].materials[tatooMatIndex].mainTexture = GameController.SharedController().characterEditor.tatooTextures[tatooIndex];
		}
	}
}

/*
 * In Awake, keeps the adult model, destroys the child model's object, and copies the adult's
 * object, transforms, renderers and tattoo index onto the KTPlayer; the renderer array is rebuilt,
 * so the player holds its own array of the same renderers.
 */
using UnityEngine;

public class PlayerModelSwitcher : MonoBehaviour {

	public ModelDetails childModel;
	public ModelDetails adultModel;
	// Use this for initialization
	void Awake () {

		ModelDetails model = null;
		model = adultModel;
		
		Destroy(childModel.gameObject);
		KTPlayer player = GetComponent<KTPlayer>();
		player.model = model.gameObject;
		player.throwHandTransform = model.throwHandTransform;
		player.faceTransform = model.faceTransform;
		player.foodPickupLocation = model.pickupLocation;
		player.foodDropLocation = model.dropLocation;
		player.effectHitTarget = model.effectHitTarget.gameObject;

		player.myRenderer = new Renderer[model.modelRenderer.Length];

		for(int i=0;i<model.modelRenderer.Length;i++)
		{
			player.myRenderer[i] = model.modelRenderer[i];
		}
		player.tatooMatIndex = model.tatooMatIndex;
	}
}

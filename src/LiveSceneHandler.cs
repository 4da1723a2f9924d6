using UnityEngine;

public class LiveSceneHandler : MonoBehaviour 
{
	/// <summary>
	/// The combination index must lie within the array.
	/// </summary>
	public GameObject [] liveCombinations; // 0 - ND, 1 - AD, 2 - NA, 3 - AA

	// Use this for initialization
	void Start () 
	{
		int combinationValue = Controller.GetCombinationValue ();

		liveCombinations [combinationValue].SetActive (true);

		// Advances the stored value so the next load shows another combination.
		Controller.UpdateCombinationValue ();
	}
}

/*
 * A log the player collects by touching it. Touch records it with Controller, plays a sound, adds
 * 100 currency to saved and game data, notifies LogTouched listeners, and then deactivates the
 * log.
 */
using UnityEngine; 

public class Log : MonoBehaviour 
{
	public delegate void LogDelegate(Log log);
	public Constants.LogOwner owner;
	public int mateNumber;
	public int logNumber;
	public event LogDelegate LogTouched;

	// Use this for initialization
	void Start () 
	{
	
	}

	void OnCollisionEnter(Collision other)
	{
		if (other.transform.CompareTag("Player"))
		{
			Touch();
		}
	}

	public void Touch()
	{
		Controller.TouchLog (owner, logNumber, mateNumber);
		
		GameController.SharedController ().soundManager.PlayLogTouchSound ();

		Controller.UpdateCurrency (100);
		
		GameController.SharedController().UpdateData(100, Constants.EnemyType.kEnemyNone, Constants.ExtraType.kExtraNone);

		if(LogTouched != null)
		{
			LogTouched(this);
		}

		this.gameObject.SetActive (false);
	}
}

/*
 * Relays model events to public delegates: each private method raises its matching Action only
 * when something is subscribed. PlayerActions subscribes one-shot handlers to onThrow,
 * onApplyFireEffect and onDeathComplete, and player methods to onAttackComplete and
 * onJumpComplete; FireBreathComplete is the method that raises onApplyFireEffect.
 */
using UnityEngine;

public class PlayerModel : MonoBehaviour {
    
	public System.Action onAttackComplete;
	public System.Action onThrow;
	public System.Action onJumpComplete;
	public System.Action onEatComplete;
	public System.Action onHowlComplete;
	public System.Action onDeathComplete;
	public System.Action onApplyFireEffect;

	private void AttackComplete()
	{
		if(onAttackComplete != null)
		{
			onAttackComplete();
		}
	}

	private void Throw()
	{
		if(onThrow != null)
		{
			onThrow();
		}
	}

	private void JumpComplete()
	{
		if(onJumpComplete != null)
		{
			onJumpComplete();
		}
	}

	private void EatComplete()
	{
		if(onEatComplete != null)
		{
			onEatComplete();
		}
	}

	private void HowlComplete()
	{
		if(onHowlComplete != null)
		{
			onHowlComplete();
		}
	}

	private void DeathComplete()
	{
		if(onDeathComplete != null)
		{
			onDeathComplete();
		}
	}

	private void FireBreathComplete()
	{
		if(onApplyFireEffect != null)
		{
			onApplyFireEffect();
		}
	}
}	

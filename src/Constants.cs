/*
 * Gathers the game's shared enums, a mutable static canAttack flag and the AdventuresData record.
 * Enum members with no written value count up from 0 in declaration order, and these numbers are
 * what gets compared or stored wherever the enums are used as integers.
 */
using System;

public static class Constants
{
	// When false, enemies deal no damage to the player outside multiplayer.
	public static bool canAttack = true;

	public enum GameType { kGameNormal }

	// Kill records are kept per type, 1 to 9; the scene's enemies are typed from 1.
	public enum EnemyType { kEnemyNone, kEnemyHyena, kEnemyBear, kEnemySpider, kEnemyClanLeader }

	public enum ExtraType { kExtraNone, kExtraMate }

	/// <summary>
	/// Only kBossNone is given a value; the rest follow as 1, 2 and 3.
	/// </summary>
	public enum EnemyBossType { kBossNone = 0, kBossSpider, kBossRhinoBeetle, kEnemyButterFly }

	public enum BossCategory { kBossNormal, kBossSuper }

	public enum EnemyState
	{
		kEnemyIdle, kEnemyFree, kEnemyRunning, kEnemyAttacking, kEnemyChangingDirection,
		/// <summary>
		/// Counting from kEnemyIdle at 0, kEnemyDead is 7 and kEnemyEaten is 8.
		/// </summary>
		kEnemeyChangingForcedDirection, kEnemyRunAway, kEnemyDead, kEnemyEaten
	}

	public enum FamilyMemberState
	{
		kFamilyMemberFree, kFamilyMemberIdle, kFamilyMemberRunning, kFamilyMemberRunningBack,
		kFamilyMemberChangingDirection, kFamilyMemberFollow, kFamilyMemberAttacking, kFamilyMemberDead
	}

	public enum HelpState { kHelpOn, kHelpNoEnemy, kHelpNoFamily }

	public enum LogOwner { kOwnerPlayer, kOwnerPlayerMate }

	public enum PlayerState
	{
		kPlayerIdle, kPlayerWalking, kPlayerRunning, kPlayerJumping, kPlayerJumpingUp, kPlayerJumpingDown,
		kPlayerAttacking, kBreathFire, kPlayerTakingDamage, kPlayerDead
	}

	/// <summary>
	/// kQualityHigh is 0 and kQualityLow is 2, so a lower number means higher quality.
	/// </summary>
	public enum Quality { kQualityHigh, kQualityMedium, kQualityLow }

	public class AdventuresData
	{
		public string message;
		public string enemyTypeName;
		public int[] enemyTypeUnits;
		public int money;
		public EnemyType[] unlockTypes;
		public ExtraType extraType;
		public int extraValue;

		/// <summary>
		/// The constructor stores each argument as given; the two arrays are kept by reference, so
		/// later changes to them show through the record.
		/// </summary>
		public AdventuresData(string message, string enemyTypeName, int[] enemyTypeUnits, int money, EnemyType[] unlockTypes, ExtraType extraType, int extraValue)
		{
			this.message = message;
			this.enemyTypeName = enemyTypeName;
			this.enemyTypeUnits = enemyTypeUnits;
			this.money = money;
			this.unlockTypes = unlockTypes;
			this.extraType = extraType;
			this.extraValue = extraValue;
		}
	}
}

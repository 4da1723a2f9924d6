/*
 * Reads boss details from the EnemyBoss on this object or its children; GetBossType returns
 * kBossNone when none exists, but GetCategory expects one.
 */
using UnityEngine;

public class BossGroup : MonoBehaviour {

	public BossGroup () {
	}

    public Constants.BossCategory GetCategory () {
        EnemyBoss enemyBoss = GetComponentInChildren<EnemyBoss>();
        return enemyBoss.bossCategory;
    }

    public Constants.EnemyBossType GetBossType () {
        EnemyBoss enemyBoss = GetComponentInChildren<EnemyBoss>();
        if (enemyBoss != null) {
            return enemyBoss.bossType;
        } else {
            return Constants.EnemyBossType.kBossNone;
        }
    }
}

using System;

/// <summary>
/// One enemy kind of a battle wave and how many of it spawn.
/// </summary>
[Serializable]
public class EnemyData
{
    public Enemy prefab;
    public int maxCount;
}

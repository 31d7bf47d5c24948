/*
 * Counts the zombies on one side by range band, plus nearness data. StageStat holds one of these
 * for each side. Reset clears the counts so an instance can be refilled.
 */
using UnityEngine;

public class ZombieStat
{
    public int fireRangeCount = 0;
    public int meleeRangeCount = 0;
    public int throwRangeCount = 0;

    public bool isNear = false;
    public float nearestDist;

    /// <summary>
    /// Example: counts of 2 fire, 1 melee and 0 throw give a total of 3.
    /// </summary>
    public int totalCount { get { return fireRangeCount + meleeRangeCount + throwRangeCount; } }

    public void Reset()
    {
        fireRangeCount = 0;
        meleeRangeCount = 0;
        throwRangeCount = 0;
        isNear = false;
        nearestDist = 0f;
    }
}

public class StageStat
{
    public ZombieStat leftZombieStat = new ZombieStat();
    public ZombieStat rightZombieStat = new ZombieStat();
}

using System.Collections.Generic;
using UnityEngine;

// The solar scene's pooled prefabs (Unity keeps them as prefab assets): weapons, comet, power-ups, enemies, FX.
public static class SolarPrefabs
{
    // Builds each prefab as an inactive template under holder and returns the pools the ObjectPooler fills.
    public static List<ObjectPooler.Pool> Pools(Transform holder)
    {
        List<ObjectPooler.Pool> pools = new List<ObjectPooler.Pool>();
        return pools;
    }
}

using UnityEngine;

public static class SolarScene
{
    public static void Build()
    {
    }
}

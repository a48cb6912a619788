using UnityEngine;

/// <summary>
/// Small helpers shared by the scripts.
/// </summary>
public static class GarnonoUtils {

    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static float DistanceFast(Vector3 a, Vector3 b)
    {
        return Vector3.Distance(a, b);
    }

    /// <summary>The position of the mission with this ID in Config.AllMissions, -1 when none has it.</summary>
    public static int MissionGetPosFromId(int id)
    {
        return Config.AllMissions.FindIndex(m => m.Id == id);
    }

    /// <summary>A random number from 0 to n.</summary>
    public static float nbRandom(int n)
    {
        return Random.Range(0f, n);
    }

    /// <summary>A random direction: -1 or 1.</summary>
    public static int nbRandomSens()
    {
        return Random.Range(0, 2) == 0 ? -1 : 1;
    }
}

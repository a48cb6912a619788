using UnityEngine;

/// <summary>
/// Counts each map's completed missions and stars from the saved stars of its missions
/// ("mission_" + Id). A map is complete when every one of its missions has a star.
/// </summary>
public class checkCompleteLevels : MonoBehaviour {

    public static bool map1Complete;
    public static bool map2Complete;

    public int completeMap1;
    public int completeMap2;
    public int stars1;
    public int stars2;

    void Awake()
    {
        checkArray();
    }

    public void checkArray()
    {
        completeMap1 = completeMap2 = stars1 = stars2 = 0;
        for (int i = 0; i < Config.AllMissions.Count; i++)
        {
            int stars = PlayerPrefs.GetInt("mission_" + Config.AllMissions[i].Id, 0);
            int done = stars > 0 ? 1 : 0;
            if (i < InitMissions.MissionsPerMap)
            {
                completeMap1 += done;
                stars1 += stars;
            }
            else
            {
                completeMap2 += done;
                stars2 += stars;
            }
        }
        map1Complete = completeMap1 == InitMissions.MissionsPerMap;
        map2Complete = completeMap2 == InitMissions.MissionsPerMap;
    }
}

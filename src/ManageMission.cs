using UnityEngine;

/// <summary>
/// The flight scene's mission manager, on "Missions": the saved stars of each mission and the
/// start and end of the mission being played.
/// </summary>
public class ManageMission : MonoBehaviour {

    /// <summary>The saved stars of each mission, by its position in Config.AllMissions.</summary>
    public int[] tabStar;

    void Awake()
    {
        tabStar = new int[Config.AllMissions.Count];
        for (int i = 0; i < tabStar.Length; i++)
        {
            tabStar[i] = PlayerPrefs.GetInt("mission_" + Config.AllMissions[i].Id, 0);
        }
    }

    /// <summary>Starts the mission with this ID: it becomes the current mission and Step 1 runs it.</summary>
    public void LaunchMission(int id)
    {
        Config.currentMISSION = Config.AllMissions[GarnonoUtils.MissionGetPosFromId(id)];
        Config.Step = 1;
    }

    /// <summary>Ends the current mission as lost.</summary>
    public void LostMission()
    {
        Config.Step = 0;
    }
}

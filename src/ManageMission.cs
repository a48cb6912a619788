using UnityEngine;

/// <summary>
/// The flight scene's mission manager, on "Missions": the saved stars of each mission and the
/// start and end of the mission being played.
/// </summary>
public class ManageMission : MonoBehaviour {

    /// <summary>The saved stars of each mission, by its position in Config.AllMissions.</summary>
    public int[] tabStar;

    /// <summary>The running mission's objects, its root named "Mission".</summary>
    private GameObject mission;
    private HelicopterController heli;
    private Collider pad;

    void Awake()
    {
        tabStar = new int[Config.AllMissions.Count];
        for (int i = 0; i < tabStar.Length; i++)
        {
            tabStar[i] = PlayerPrefs.GetInt("mission_" + Config.AllMissions[i].Id, 0);
        }
    }

    /// <summary>
    /// Starts the mission with this ID, unless one runs: it becomes the current mission, Step 1
    /// runs it with no stars won and no failure shown, and a copy of its objects comes into the
    /// scene. The prefab is saved inactive, so that its scripts wake once the copy has the name
    /// "Mission" that they look up.
    /// </summary>
    public void LaunchMission(int id, GameObject missionPrefab)
    {
        if (Config.Step != 0) return;
        Config.currentMISSION = Config.AllMissions[GarnonoUtils.MissionGetPosFromId(id)];
        Config.Step = 1;
        Config.winNbStar = 0;
        GameObject.Find("Main Camera").GetComponent<Write>().hasFailedExplication = false;
        heli = GameObject.Find("Player").GetComponent<HelicopterController>();
        pad = GameObject.Find("EndMission").GetComponent<Collider>();
        mission = (GameObject)Instantiate(missionPrefab);
        mission.name = "Mission";
        mission.SetActive(true);
    }

    /// <summary>The player wins the running mission by landing on the pad: inside it and on the ground.</summary>
    void FixedUpdate()
    {
        if (Config.Step != 0 && mission && heli.IsOnGround && pad.bounds.Contains(heli.transform.position))
        {
            WinMission();
        }
    }

    /// <summary>The running mission gives its stars, saved when more than the saved ones, and ends.</summary>
    public void WinMission()
    {
        mission.SendMessage("MissionOK");
        int pos = GarnonoUtils.MissionGetPosFromId(Config.currentMISSION.Id);
        if (Config.winNbStar > tabStar[pos])
        {
            tabStar[pos] = Config.winNbStar;
            PlayerPrefs.SetInt("mission_" + Config.currentMISSION.Id, Config.winNbStar);
        }
        LostMission();
    }

    /// <summary>Ends the current mission: Step 0, its objects go and the pad's warning goes off.</summary>
    public void LostMission()
    {
        Config.Step = 0;
        if (mission)
        {
            Destroy(mission);
            pad.GetComponent<Clignote>().setWarning(false);
        }
    }
}

using UnityEngine;

/// <summary>
/// A mission's marker, a child of "Missions": the player (layer 8) entering it starts the
/// mission with this ID.
/// </summary>
public class StartMission : MonoBehaviour {

    public int ID;
    /// <summary>The number shown on the map's marker.</summary>
    public int nbMission;
    /// <summary>The mission's objects, saved inactive: ManageMission brings in a copy at its start.</summary>
    public GameObject missionPrefab;

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 8)
        {
            transform.parent.GetComponent<ManageMission>().LaunchMission(ID, missionPrefab);
        }
    }
}

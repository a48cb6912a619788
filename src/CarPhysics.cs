using UnityEngine;

/// <summary>
/// The player's boat in the water maps, on "Player".
/// </summary>
public class CarPhysics : MonoBehaviour
{
    /// <summary>The boat touched the invisible top of the water map: the mission is lost.</summary>
    public void FailedWater()
    {
        GameObject.Find("Missions").GetComponent<ManageMission>().LostMission();
    }
}

using UnityEngine;

/// <summary>
/// The traffic system, on "QuavobexFastTraffisys": the routes that its cars can take.
/// </summary>
public class JalreviaFastTraffic : MonoBehaviour {

    public Waypoints_Holder[] wayholders;
}

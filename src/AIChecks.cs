using UnityEngine;

/// <summary>
/// A route's check on a waypoint: Waypoints_Holder.setChecks links each one to the next
/// waypoint's check, so a car passing it knows which check comes next.
/// </summary>
public class AIChecks : MonoBehaviour {

    /// <summary>The check on the next waypoint of the route.</summary>
    public AIChecks nextId;
}

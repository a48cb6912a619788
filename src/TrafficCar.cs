using UnityEngine;

/// <summary>
/// A car of the traffic: it drives along a route of waypoints.
/// </summary>
public class TrafficCar : MonoBehaviour {

    /// <summary>The route that the car follows.</summary>
    public Waypoints_Holder wayHolder;
    /// <summary>The index, in wayHolder.waypoints, of the waypoint the car drives to.</summary>
    public int CurrentWayPoint;
}

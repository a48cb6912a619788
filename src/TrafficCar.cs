using UnityEngine;

/// <summary>
/// A car of the traffic: it drives along a route of waypoints.
/// </summary>
public class TrafficCar : MonoBehaviour {

    /// <summary>The route that the car follows.</summary>
    public Waypoints_Holder wayHolder;
    /// <summary>The index, in wayHolder.waypoints, of the waypoint the car drives to.</summary>
    public int CurrentWayPoint;
    /// <summary>The car's own speed, in units a second; each waypoint's percentspeed is a percent of it.</summary>
    public float speed;

    void Update()
    {
        // Within the waypoint's changedist the car takes the next one, after the last the first.
        Waypoint target = wayHolder.waypoints[CurrentWayPoint];
        if (Vector3.Distance(transform.position, target.transform.position) < target.changedist)
        {
            CurrentWayPoint = (CurrentWayPoint + 1) % wayHolder.waypoints.Length;
            target = wayHolder.waypoints[CurrentWayPoint];
        }
        transform.LookAt(target.transform.position);
        transform.position += transform.forward * speed * target.percentspeed / 100f * Time.deltaTime;
    }
}

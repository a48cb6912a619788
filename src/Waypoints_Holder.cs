/*
 * Holds the ordered list of Waypoint children that make up one AI route, and builds, grounds,
 * deletes and draws them. New points are instantiated from wayinst, parented to this object,
 * appended to the end of the array by copying it into a one-larger array, and named by their new
 * count. At runtime the holder can scale every waypoint's percentspeed by one factor each frame,
 * and can chain AIChecks components in array order. The waypoints array must be non-null before
 * any method here runs.
 */
using UnityEngine;
using System;

public class Waypoints_Holder : MonoBehaviour
{
    //Script for The ways to Check/Script pour le parcour des IA en voiture.
    public Waypoint[] waypoints;
    public GameObject wayinst;
    public Color color = Color.magenta;

    [Header("Click Alt to add Waypoint")] //Editor purpose
    public bool EditMode;
    public bool AirMode;
    public bool showPoint;
    [Space(10)]
    public bool showLines;
    public bool colorizeWaypoints;
    public bool loopGizmos;
    Vector3 posToSpawn;
    public Vector3 nowPoint;
    public bool useInreaseSpeed;
    public float increaseX;
    public float[] speeds;
    public bool checksMod;
    public bool circleChecks;

    void Awake()
    {
        // The base speeds must be captured here, before Update first multiplies them, or the
        // scaling would compound frame after frame.
        if(useInreaseSpeed)
        {
            speeds = new float[waypoints.Length];
            for(int wayc = 0; wayc < waypoints.Length; wayc++)
            {
                speeds[wayc] = waypoints[wayc].percentspeed;
            }
            
        }

        if(checksMod)
        {
            setChecks();
        }
    }

    /// <summary>
    /// Each waypoint must carry an AIChecks component. Each one points to the next in array order;
    /// the last points back to the first only when circleChecks is set, otherwise its nextId is
    /// left as it was.
    /// </summary>
    public void setChecks()
    {
        for (int wayc = 0; wayc < waypoints.Length; wayc++)
        {
            if (wayc != waypoints.Length - 1)
            {
                waypoints[wayc].GetComponent<AIChecks>().nextId = waypoints[wayc + 1].GetComponent<AIChecks>();
            }
            else if(circleChecks)
            {
                waypoints[wayc].GetComponent<AIChecks>().nextId = waypoints[0].GetComponent<AIChecks>();
            }
        }
    }
    void Update()
    {
        if (useInreaseSpeed)
        {
            for (int wayc = 0; wayc < waypoints.Length; wayc++)
            {
                // Always scaled from the stored base, so it never compounds: a base of 80 with
                // increaseX 1.5 gives 120 on every frame.
                waypoints[wayc].percentspeed = speeds[wayc] * increaseX;
            }
        }
    }
    public void groundall()
    {
        for(int ings = 0; ings < waypoints.Length; ings++)
        {
            waypoints[ings].ToGround();
        }
    }
    /// <summary>
    /// Destroys the objects from the last index down to the first, then replaces the array with an
    /// empty one.
    /// </summary>
    public void deleteallwaypoints() //Editor Waypoints
    {
        if (waypoints.Length > 0)
        {
            for (int del = waypoints.Length; del > 0; del--)
            {
                UnityEngine.Object.DestroyImmediate(waypoints[del - 1].gameObject);
            }
            waypoints = new Waypoint[0];
        }
    }
    /// <summary>
    /// Reached from Waypoint.addWaypoint through the parent. With editorcamera false the new point
    /// copies the current last waypoint's position and rotation; with true it keeps the holder's.
    /// </summary>
    public void addwaypoint(bool editorcamera) 
    {
        if (waypoints.Length > 0)
        {
            GameObject newPoint = UnityEngine.Object.Instantiate(wayinst, transform.position, transform.rotation) as GameObject;
            newPoint.transform.parent = transform;
            if (!editorcamera)
            {
                newPoint.transform.position = waypoints[waypoints.Length - 1].transform.position;
                newPoint.transform.rotation = waypoints[waypoints.Length - 1].transform.rotation;
            }


            // The old array is kept as copie so its entries can be copied into the larger array,
            // then the new point fills the last slot: with four existing points it becomes index
            // 4, named "w5".
            Waypoint[] copie = waypoints;
            waypoints = new Waypoint[copie.Length + 1];

            for (int ca = 0; ca < waypoints.Length - 1; ca++)
            {
                waypoints[ca] = copie[ca];
            }
            waypoints[waypoints.Length - 1] = newPoint.GetComponent<Waypoint>();
            newPoint.name = "w" + waypoints.Length;
        }
        else
        {
            // An empty list always gets its first point at the holder's own position, whatever
            // editorcamera says.
            waypoints = new Waypoint[waypoints.Length + 1];

            GameObject newPoint = UnityEngine.Object.Instantiate(wayinst, transform.position, transform.rotation) as GameObject;
            newPoint.name = "w" + waypoints.Length;
            newPoint.transform.parent = transform;
            waypoints[0] = newPoint.GetComponent<Waypoint>();

        }
    }

    /// <summary>
    /// Same append as addwaypoint, but the new point is placed at the given world position, which
    /// is also kept in posToSpawn.
    /// </summary>
    public void checkRay(Vector3 pos) //Editor Waypoints
    {
        posToSpawn = pos;
        if (waypoints.Length > 0)
        {
            GameObject newPoint = UnityEngine.Object.Instantiate(wayinst, posToSpawn, transform.rotation) as GameObject;
            newPoint.transform.parent = transform;

            Waypoint[] copie = waypoints;
            waypoints = new Waypoint[copie.Length + 1];

            for (int ca = 0; ca < waypoints.Length - 1; ca++)
            {
                waypoints[ca] = copie[ca];
            }
            waypoints[waypoints.Length - 1] = newPoint.GetComponent<Waypoint>();
            newPoint.name = "w" + waypoints.Length;
        }
        else
        {
            waypoints = new Waypoint[waypoints.Length + 1];

            GameObject newPoint = UnityEngine.Object.Instantiate(wayinst, posToSpawn, transform.rotation) as GameObject;

            newPoint.name = "w" + waypoints.Length;
            newPoint.transform.parent = transform;
            waypoints[0] = newPoint.GetComponent<Waypoint>();

        }
    }

	void OnDrawGizmos()
	{
        // The white cube at nowPoint marks the spot currently targeted for placement while
        // editing.
        if (EditMode && showPoint) //Editor Waypoints
        {
            Gizmos.color = Color.white;
            Gizmos.DrawWireCube(nowPoint, new Vector3(1f, 1f, 1f));
        }
		if(waypoints.Length > 0 && showLines)
		{
            Gizmos.color = color;
            if (loopGizmos)
            {
                // Closes the route visually by joining the last point back to the first.
                Gizmos.DrawLine(waypoints[0].gameObject.transform.position, waypoints[waypoints.Length - 1].gameObject.transform.position);
            }
            for (int lines = 0; lines < waypoints.Length - 1; lines++)
				{
				// A destroyed or missing entry converts to false, so any pair involving it is
				// skipped rather than drawn.
				if(waypoints[lines] && waypoints[lines + 1])
					{
					Gizmos.DrawLine(waypoints[lines].gameObject.transform.position,waypoints[lines + 1].gameObject.transform.position);
                    if(colorizeWaypoints)
                    {
                        // Drawing writes the holder's color into each Waypoint, which that
                        // Waypoint's own gizmo then uses; index 0 is handled after the loop
                        // because the loop only reaches indices 1 and up.
                        waypoints[lines + 1].color = color;
                    }
					}
				}
            if(colorizeWaypoints && waypoints.Length > 0)
            {
                waypoints[0].color = color;
            }
		}
	}
}

using UnityEngine;

public class wayDiabler : MonoBehaviour
{
    //Script for WaypointsTake some places. Check if a Waypoint is in the trigger and active/desactive it/Script anti waypoint qui ne sont pas sur la route tout en restant dans le Checker.
	public Waypoint[] waypoints;
	public int count;
	
	/// <summary>
	/// Every entering collider must carry a Waypoint. The array grows by one and the waypoint is
	/// blocked for spawning.
	/// </summary>
	void OnTriggerEnter(Collider ways)
	{
		count++;
        if (count == 1)
        {
            waypoints = new Waypoint[count];

        }
        else
        {
            Waypoint[] copie = waypoints;

            waypoints = new Waypoint[count];

            int v = 0;
            foreach (Waypoint wa in copie)
            {
                waypoints[v] = wa;
                v++;
            }
        }

		Waypoint waypoint = ways.GetComponent<Waypoint>();
		waypoint.disabledForSpawn = true;
		waypoints[count-1] = waypoint;
	}
    public void EnablingWaypointsOnSpawn()
    {
        transform.parent = null;
        GetComponent<SphereCollider>().enabled = false;
        if(waypoints.Length > 0)
        {
            for (int i = 0; i < waypoints.Length; i++)
            {
                waypoints[i].disabledForSpawn = false;
            }
        }

        Destroy(gameObject);
    }
	void OnTriggerExit(Collider ways)
	{
        // The leaving waypoint must be in the list, or count + 1 entries are copied into count
        // slots and this throws.
        count--;
		if(count > 0)
		{
			Waypoint[] copie = waypoints;
			waypoints = new Waypoint[count];
		
			int v = 0;
			Waypoint waypoint = ways.GetComponent<Waypoint>();
			foreach(Waypoint wa in copie)
			{
				if(waypoint != wa)
				{
					waypoints[v] = wa;
					v++;
				}
			}

		}
        else
        {
            waypoints = new Waypoint[0];
        }
        // The waypoint is released even if others stay inside.
        ways.GetComponent<Waypoint>().disabledForSpawn = false;
	}
	
}

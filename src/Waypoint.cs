using UnityEngine;

public class Waypoint : MonoBehaviour
{
    //Script for Waypoints positions in CarAI levels/Script des waypoints pour les niveaux en voiture.

    public float percentspeed = 100f;
    public float changedist = 30f;
    public bool useByChecker;
    public bool isTurn;
    public Waypoint[] Turns;
    public int holderId;
    public int id;
    public float radius = 1f;
    public Color color = Color.magenta;
    public bool disabledForSpawn;
    RaycastHit hit ;

    public void addWaypoint(bool cameraEditor) //Editor Waypoints
    {
        // The parent must hold a Waypoints_Holder.
        transform.parent.gameObject.GetComponent<Waypoints_Holder>().addwaypoint(cameraEditor);
    }
    public void ToGround()
    {
        // This casts straight down. If nothing is hit, the waypoint keeps its position.
        if(Physics.Raycast(transform.position, -Vector3.up, out hit))
        {
            transform.position = hit.point;
        }
    }
    
    void OnDrawGizmos()
    {
        if (!isTurn)
        {
            Gizmos.color = color;
        }
        else
        {
            // Turn points get a tinted colour, so magenta (1,0,1) becomes (0.5,0.25,1).
            Gizmos.color = new Color(color.r - 0.5f, color.g + 0.25f, color.b, color.a); //Specific Color for the other Waypoints like Begin, Turns, End Turn, End ...
        }
        if(!isTurn)
        {
            Gizmos.DrawCube(transform.position, new Vector3(radius, radius, radius));
        }
        else
        {
            // Turn points are drawn as spheres three times the radius, so they stand out from
            // plain cubes.
            Gizmos.DrawSphere(transform.position, radius * 3f);
        }

    }

}

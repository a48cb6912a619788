using UnityEngine;

// A placed object as the minimum-distance check keeps it: where, how it is turned and how far
// others must stay.
[System.Serializable] public class distance_class
{
	public Vector3 position;
	public Vector3 rotation;
	public Vector2 min_distance;
	public Vector2 min_distance_rotation_group;
	public Vector3 distance_rotation;
	public int distance_mode;
	public int rotation_group;
}

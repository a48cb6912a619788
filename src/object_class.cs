using UnityEngine;
using System.Collections.Generic;

// An object of an object output: the object to place, its parent, the ranges of its position,
// rotation and scale, how it meets the ground, the counts placed and the layer stack it may own.
[System.Serializable] public class object_class
{
	public GameObject object1;
	public GameObject object2;
	public string name = "";
	public string parent_name = "";
	public Transform parent;
	public bool parent_set;
	public List<object_class> object_child = new List<object_class>();

	public bool prelayer_created;
	public int prelayer_index;
	public int placed;
	public int placed_prelayer;
	public bool place_maximum_total;
	public Vector3 parent_rotation;

	public Vector3 position_start;
	public Vector3 position_end;
	public Vector3 rotation_start;
	public Vector3 rotation_end;
	public Vector3 scale_start = Vector3.one;
	public Vector3 scale_end = Vector3.one;
	public float unlink_y;
	public float unlink_z;
	public bool random_position;
	public bool terrain_rotate;
	public bool terrain_height;
	public bool pivot_center;

	public bool raycast;
	public float cast_height;
	public float ray_radius;
	public float ray_length;
	public Vector3 ray_direction;
	public int layerMask;

	public Color color_object = Color.white;
	public bool foldout;
	public bool swap_select;
	public bool copy_select;
}

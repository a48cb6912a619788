/*
 * Serializable description of one mesh object, with its area, flags and component references; new
 * instances start active.
 */
using UnityEngine;

[System.Serializable] public class mesh_class {

	/// <summary>
	/// Shared by all instances and kept out of serialization.
	/// </summary>
	[System.NonSerialized]
	public static bool applyToAll = true;

	public Rect area;
	public bool active;
	public bool foldout;
	
	public GameObject gameObject;
	public Transform transform;
	public MeshFilter meshFilter;
	public Mesh mesh;
	
	public MeshCollider collider;
	
	
	public mesh_class () {
		
		this.active = true;

	}
	
}

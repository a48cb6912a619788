using UnityEngine;

// The normal and tangent computed for one vertex of a terrain mesh.
[System.Serializable] public class normal_class
{
	public Vector3 normal;
	public Vector4 tangent;
}

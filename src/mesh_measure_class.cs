/*
 * Serializable result record: a hit flag, height, degree, normal and the transform involved.
 */
using UnityEngine;

[System.Serializable] public class mesh_measure_class {

	public  bool hit;
	public  float height;
	public  float degree;
	public  Vector3 normal;
	public  Transform transform;
	
	public  mesh_measure_class () {}
}

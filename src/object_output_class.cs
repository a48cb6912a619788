using UnityEngine;
using System.Collections.Generic;

// The object output of a layer: its objects and their amounts, where to search for objects, the
// count placed and the scale they are placed at.
[System.Serializable] public class object_output_class
{
	public List<object_class> @object = new List<object_class>();
	public value_class object_value = new value_class();
	public bool objects_active = true;
	public bool objects_foldout = true;
	public Transform search_object;
	public bool search_erase_doubles;
	public int placed;
	public float scale = 1;
	public string object_text = "";

	// --------------------------------------------------------
	public virtual void set_object_text()
	{
		object_text = (@object.Count == 1 ? "Object(" : "Objects(") + @object.Count + ")";
	}
}

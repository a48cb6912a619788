using UnityEngine;
using System.Collections.Generic;

// A saved tree map (an object holding save_trees) to load into the generation, with the density,
// scale and target prototype for each saved prototype.
[System.Serializable] public class treemap_class
{
	public GameObject map;
	public bool load;
	public List<tree_param_class> tree_param = new List<tree_param_class>();
}

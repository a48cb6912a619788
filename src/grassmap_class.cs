using UnityEngine;
using System.Collections.Generic;

// A saved grass map (an object holding save_grass) to load into the generation, with the density
// and target prototype for each saved prototype.
[System.Serializable] public class grassmap_class
{
	public GameObject map;
	public bool load;
	public List<grass_param_class> grass_param = new List<grass_param_class>();
}

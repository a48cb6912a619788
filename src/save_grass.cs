/*
 * Component that holds a saved grass detail map as a list of grass_save_class, which starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class save_grass : MonoBehaviour {

	// Grass Detail Map
	public List<grass_save_class> grass_save;

	public save_grass()
	{
		this.grass_save = new List<grass_save_class>();
	}

	public virtual void Main() {}

}

/*
 * Serializable named region holding a list of areas, a centre point and a name array for selecting
 * one area.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable] public class map_region_class {

	public string name;
	
	public List<map_area_class> area;
	public string[] area_popup;
	public int area_select;
	public latlong_class center;
	
	// --------------------------------------------------------
	public map_region_class (int index){

		name = "Untitled";
		area = new List<map_area_class>();
		center = new latlong_class();
		// The index is appended to the default name, so index 3 gives "Untitled3".
		name = name + index;

	}

	// --------------------------------------------------------
	public virtual void make_area_popup (){

		// Rebuilds the names array in list order, so it must be called again after areas are
		// added, removed or renamed.
		area_popup = new string[area.Count];
		for (int a=0; a<area.Count; a++){
			area_popup[a] = area[a].name;
		}
		
	}

}

using UnityEngine;
using System.Collections.Generic;

// The generator's settings: the largest area, the colour map, how objects and meshes are made,
// the global slope and height adjustments, and the saved tree and grass maps to load.
[System.Serializable] public class settings_class
{
	public Rect area_max;
	public bool colormap;
	public bool direct_colormap;
	public bool copy_terrain_material;
	public bool parentObjectsTerrain;
	public bool showTerrains = true;
	public splatPrototype_class[] color_splatPrototypes = new splatPrototype_class[0];
	public int editor_basemap_distance_max;
	public int runtime_basemap_distance_max;
	public float global_degree_strength = 1;
	public float global_degree_level;
	public float global_height_strength = 1;
	public float global_height_level;
	public int round_angle;
	public int smooth_angle = 1;
	public Material mesh_material;
	public List<treemap_class> treemap = new List<treemap_class>();
	public List<grassmap_class> grassmap = new List<grassmap_class>();
}

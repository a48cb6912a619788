using UnityEngine;
using System.Collections.Generic;

// One terrain tile of the generator: the live Terrain, its place on the tile grid, its cached
// size, resolutions and render settings, its prototypes, its generate area and the buffers that
// a generation fills for it.
[System.Serializable] public class terrain_class
{
	public Terrain terrain;
	public string name = "";
	public int index;
	public int index_old;
	public bool active = true;
	public bool foldout;

	public float tile_x;
	public float tile_z;
	public Vector2 tiles = new Vector2(1, 1);

	public Vector3 size;
	public Vector3 scale;
	public Rect rect;

	public area_class prearea = new area_class();

	// Resolutions, with their places in the popup lists (tables in get/set_terrain_resolution_*).
	public float heightmap_resolution = 513;
	public float splatmap_resolution = 512;
	public float basemap_resolution = 1024;
	public float detail_resolution = 1024;
	public float detail_resolution_per_patch = 8;
	public int heightmap_resolution_list = 3;
	public int splatmap_resolution_list = 2;
	public int basemap_resolution_list = 1;
	public int detail_resolution_per_patch_list = 0;
	public int detailmap_resolution_list = 1;

	public Vector2 heightmap_conversion;
	public Vector2 splatmap_conversion;
	public Vector2 detailmap_conversion;

	public bool size_synchronous = true;
	public bool resolutions_synchronous = true;
	public bool splat_synchronous = true;
	public bool tree_synchronous = true;
	public bool detail_synchronous = true;

	public List<splatPrototype_class> splatPrototypes = new List<splatPrototype_class>();
	public List<treePrototype_class> treePrototypes = new List<treePrototype_class>();
	public List<detailPrototype_class> detailPrototypes = new List<detailPrototype_class>();
	public bool splats_foldout;
	public bool trees_foldout;
	public bool details_foldout;
	public splatPrototype_class colormap = new splatPrototype_class();

	// Generation buffers.
	public Texture2D[] splat_alpha;
	public int splat_length;
	public float[] splat;
	public float[] splat_calc;
	public float[] splat_layer;
	public int color_length;
	public float[] color;
	public float[] color_layer;
	public float[] grass;

	public Color color_terrain = new Color(0.5f, 0.5f, 1f, 1f);
	public Texture2D ColorGlobal;
	public Component rtp_script;
	public GameObject objectParent;
	public Transform parent;
	public bool on_row;
	public int raw_file_index = -1;

	// Render settings, kept on the Terrain in the editor and on a TerrainDetail at run time.
	public bool settings_editor = true;
	public bool settings_runtime;
	public TerrainDetail script_terrainDetail;
	public float heightmapPixelError = 5;
	public int heightmapMaximumLOD;
	public float basemapDistance = 1000;
	public bool castShadows = true;
	public bool draw = true;
	public bool editor_draw = true;
	public float treeDistance = 5000;
	public float detailObjectDistance = 80;
	public float detailObjectDensity = 1;
	public float treeBillboardDistance = 50;
	public float treeCrossFadeLength = 5;
	public int treeMaximumFullLODCount = 50;
	public float wavingGrassSpeed = 0.5f;
	public float wavingGrassAmount = 0.5f;
	public float wavingGrassStrength = 0.5f;
	public Color wavingGrassTint = new Color(0.7f, 0.6f, 0.5f);
	public float detail_scale = 1;

	public neighbor_class neighbor = new neighbor_class();
	// The tiles around this one: [0] -z, [1] +x, [2] +z, [3] -x (calc_terrain_angle).
	public terrain_class[] neighbors = new terrain_class[4];

	// --------------------------------------------------------
	/// <summary>
	/// Gives every tile of the list the tiles beside it on the grid, found by tile_x and tile_z.
	/// </summary>
	public virtual void SetAllNeighbors(List<terrain_class> terrains)
	{
		for (int i = 0; i < terrains.Count; i++) {
			terrain_class t = terrains[i];
			t.neighbors[0] = find_tile(terrains, t.tile_x, t.tile_z - 1);
			t.neighbors[1] = find_tile(terrains, t.tile_x + 1, t.tile_z);
			t.neighbors[2] = find_tile(terrains, t.tile_x, t.tile_z + 1);
			t.neighbors[3] = find_tile(terrains, t.tile_x - 1, t.tile_z);
		}
	}

	static terrain_class find_tile(List<terrain_class> terrains, float tile_x, float tile_z)
	{
		for (int i = 0; i < terrains.Count; i++) {
			if (terrains[i].tile_x == tile_x && terrains[i].tile_z == tile_z) return terrains[i];
		}
		return null;
	}

	public virtual void add_splatprototype(int splat_number)
	{
		splatPrototypes.Insert(splat_number, new splatPrototype_class());
	}

	public virtual void erase_splatprototype(int splat_number)
	{
		splatPrototypes.RemoveAt(splat_number);
	}
}

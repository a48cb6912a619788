using System.Collections.Generic;

// A layer stack: the root one (index 0) or one that an object output places around each object it
// places. Its layers are split into groups (predescription) and it keeps its own area and the
// scan position of a generation.
[System.Serializable] public class prelayer_class
{
	public List<layer_class> layer = new List<layer_class>();
	public area_class prearea = new area_class();
	public predescription_class predescription = new predescription_class();
	public int index;
	public int level;
	public string text = "";

	public int count_terrain;
	public float x;
	public float y;
	public float counter_y;
	public float break_x_value;

	public bool linked;
	public bool view_heightmap_layer = true;
	public bool view_color_layer = true;
	public bool view_splat_layer = true;
	public bool view_tree_layer = true;
	public bool view_grass_layer = true;
	public bool view_object_layer = true;

	public prelayer_class(int level, int index)
	{
		this.level = level;
		this.index = index;
	}

	// --------------------------------------------------------
	public virtual void set_prelayer_text()
	{
		text = "Level" + level + " Layer" + (layer.Count == 1 ? "" : "s") + "(" + layer.Count + ")";
	}
}

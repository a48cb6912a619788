using UnityEngine;

// A layer of a layer stack: what it outputs, its filters (by index into the shared filter list)
// and the settings of each kind of output.
[System.Serializable] public class layer_class
{
	public layer_output_enum output;
	public prefilter_class prefilter = new prefilter_class();
	public tree_output_class tree_output = new tree_output_class();
	public object_output_class object_output = new object_output_class();
	public color_output_class color_output = new color_output_class();
	public splat_output_class splat_output = new splat_output_class();
	public grass_output_class grass_output = new grass_output_class();
	public float strength = 1;
	public Color color_layer = Color.white;
	public string swap_text = "";
	public bool swap_select;
	public bool copy_select;
	public float software_id;
	public Vector2 offset;
	public Vector2 offset_middle;
	public bool positionSeed;
}

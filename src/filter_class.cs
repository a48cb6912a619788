using UnityEngine;
using System.Collections.Generic;

// A filter of the shared filter list: where its input comes from, the curves that shape it, its
// subfilters and how it blends into the layer.
[System.Serializable] public class filter_class
{
	public condition_type_enum type;
	public device2_type_enum type2;
	public filter_devices_enum device;
	public condition_output_enum output;
	public change_mode_enum change_mode;
	public bool combine;
	public float strength = 1;
	public float curve_position;

	public List<animation_curve_class> precurve_list = new List<animation_curve_class>();
	public animation_curve_class precurve_x_left = new animation_curve_class();
	public animation_curve_class precurve_x_right = new animation_curve_class();
	public animation_curve_class precurve_y = new animation_curve_class();
	public animation_curve_class precurve_z_left = new animation_curve_class();
	public animation_curve_class precurve_z_right = new animation_curve_class();

	public image_class preimage = new image_class();
	public raw_class raw = new raw_class();
	public float range_start;
	public float range_end;
	public int splat_index;
	public int splatmap;

	public raycast_mode_enum raycast_mode;
	public float cast_height;
	public float ray_radius;
	public float ray_length;
	public Vector3 ray_direction;
	public int layerMask;

	public presubfilter_class presubfilter = new presubfilter_class();
	public bool sub_strength_set;

	// The input of each column of the last row, kept while a generation runs.
	public bool last_value_declared;
	public float[] last_value_y;
	public float[] last_value_x;
	public int last_pos_x;

	public int color_output_index;

	public Color color_filter = Color.white;
	public bool active = true;
	public bool foldout;
	public bool linked;
	public bool swap_select;
	public bool copy_select;
}

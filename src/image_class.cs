using UnityEngine;
using System.Collections.Generic;

// The images of an Image filter or subfilter: the list, which one is used, how it is read (as
// splat weights, as colour, with its alpha) and its colour ranges; output_pos is the value read
// at the current sample.
[System.Serializable] public class image_class
{
	public image_mode_enum image_mode;
	public list_condition_enum image_list_mode;
	public List<Texture2D> image = new List<Texture2D>();
	public int image_number;
	public bool splatmap;
	public bool includeAlpha;
	public bool output = true;
	public bool rgb;
	public bool edge_blur;
	public float output_pos;
	public precolor_range_class precolor_range = new precolor_range_class();
}

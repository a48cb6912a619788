using UnityEngine;
using System.Collections.Generic;

// A subfilter of the shared subfilter list: a source and curves that weigh where its filter applies.
[System.Serializable] public class subfilter_class
{
	public condition_type_enum type;
	public image_class preimage = new image_class();
	public raw_class raw = new raw_class();
	public List<animation_curve_class> precurve_list = new List<animation_curve_class>();
	public Color color_subfilter = Color.white;
	public bool active = true;
	public bool foldout;
	public bool linked;
	public bool swap_select;
	public bool copy_select;
}

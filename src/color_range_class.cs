using UnityEngine;

// A colour range: the colours from color_start to color_end.
[System.Serializable] public class color_range_class
{
	public Color color_start = Color.black;
	public Color color_end = Color.white;
	public Color color_color_range = Color.white;
	public bool one_color;
	public bool swap_select;
	public bool copy_select;
}

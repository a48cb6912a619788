using UnityEngine;
using System.Collections.Generic;

// A set of colour ranges with their amounts: the value curve picks a range and the red, green and
// blue curves give that range's colour.
[System.Serializable] public class precolor_range_class
{
	public List<color_range_class> color_range = new List<color_range_class>();
	public value_class color_range_value = new value_class();
	public bool color_ranges_active = true;
	public bool one_color;
	public AnimationCurve curve_red = new AnimationCurve();
	public AnimationCurve curve_green = new AnimationCurve();
	public AnimationCurve curve_blue = new AnimationCurve();

	// --------------------------------------------------------
	/// <summary>
	/// Rebuilds the colour curves from the ranges: at the place of each range, (index + 0.5) /
	/// count as the value curve gives it, the colour halfway between its start and end, or its
	/// start colour for a one-colour range.
	/// </summary>
	public virtual void set_precolor_range_curve()
	{
		int count = color_range.Count;
		Keyframe[] red = new Keyframe[count];
		Keyframe[] green = new Keyframe[count];
		Keyframe[] blue = new Keyframe[count];
		for (int i = 0; i < count; i++) {
			float time = (i + 0.5f) / count;
			Color c = color_range[i].one_color ? color_range[i].color_start : (color_range[i].color_start + color_range[i].color_end) / 2;
			red[i] = new Keyframe(time, c.r, float.PositiveInfinity, float.PositiveInfinity);
			green[i] = new Keyframe(time, c.g, float.PositiveInfinity, float.PositiveInfinity);
			blue[i] = new Keyframe(time, c.b, float.PositiveInfinity, float.PositiveInfinity);
		}
		curve_red = new AnimationCurve(red);
		curve_green = new AnimationCurve(green);
		curve_blue = new AnimationCurve(blue);
	}
}

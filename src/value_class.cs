using UnityEngine;
using System.Collections.Generic;

// The amounts of the items of an output (trees, objects, splats, grass, colour ranges), each with
// an active flag, and the selection curve built from them: the curve maps a filter value of 0..1
// to a position 0..1 that picks an item, each active item taking a share of the inputs in
// proportion to its amount.
[System.Serializable] public class value_class
{
	public List<float> value = new List<float>();
	public List<bool> active = new List<bool>();
	public AnimationCurve curve = new AnimationCurve();

	// --------------------------------------------------------
	/// <summary>
	/// Rebuilds the curve as steps: the inputs from the amounts before an item up to its own
	/// amount give the middle of that item's place, (index + 0.5) / count.
	/// </summary>
	public virtual void calc_value()
	{
		float total = 0;
		for (int i = 0; i < value.Count; i++) {
			if (active[i] && value[i] > 0) total += value[i];
		}
		List<Keyframe> keys = new List<Keyframe>();
		float start = 0;
		for (int i = 0; i < value.Count; i++) {
			if (!active[i] || value[i] <= 0) continue;
			keys.Add(new Keyframe(start / total, (i + 0.5f) / value.Count, float.PositiveInfinity, float.PositiveInfinity));
			start += value[i];
		}
		curve = new AnimationCurve(keys.ToArray());
	}

	public virtual void add_value(int value_number, float value1)
	{
		value.Insert(value_number, value1);
		active.Insert(value_number, true);
		calc_value();
	}

	public virtual void erase_value(int value_number)
	{
		value.RemoveAt(value_number);
		active.RemoveAt(value_number);
		calc_value();
	}
}

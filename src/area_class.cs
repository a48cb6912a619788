using UnityEngine;

// The area a generation covers on a terrain or a layer stack, and the step between its samples.
[System.Serializable] public class area_class
{
	public Rect area;
	public Rect area_max;
	// The area and step as they were before a generation moved or scaled them.
	public Rect area_old;
	public Vector2 step_old;
	public Vector2 step;
	public Vector2 conversion_step;
	public float resolution;
	public resolution_mode_enum resolution_mode;
	public string resolution_mode_text = "";
	public int tree_resolution;
	public int object_resolution;
	public bool active;
	public bool rotation_active;
	public Vector3 rotation;
	public Vector2 center;

	// --------------------------------------------------------
	/// <summary>The area is widened to its maximum.</summary>
	public virtual void max()
	{
		area = area_max;
	}

	/// <summary>
	/// The area's edges are moved to the nearest multiple of the step. The rectangle passed in is
	/// a copy, so this works on the area field.
	/// </summary>
	public virtual void round_area_to_step(Rect area1)
	{
		if (step.x <= 0 || step.y <= 0) return;
		area.xMin = Mathf.Round(area.xMin / step.x) * step.x;
		area.yMin = Mathf.Round(area.yMin / step.y) * step.y;
		area.xMax = Mathf.Round(area.xMax / step.x) * step.x;
		area.yMax = Mathf.Round(area.yMax / step.y) * step.y;
	}

	public virtual void set_resolution_mode_text()
	{
		resolution_mode_text = resolution_mode.ToString();
	}
}

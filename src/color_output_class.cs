using System.Collections.Generic;

// The colour output of a layer: its colour range sets, picked by each filter's color_output_index.
[System.Serializable] public class color_output_class
{
	public List<precolor_range_class> precolor_range = new List<precolor_range_class>();

	public color_output_class()
	{
		precolor_range.Add(new precolor_range_class());
	}
}

using UnityEngine;

// A tree of a tree output, with its own filters and colour ranges and the count placed.
[System.Serializable] public class tree_class
{
	public prefilter_class prefilter = new prefilter_class();
	public precolor_range_class precolor_range = new precolor_range_class();
	public Color color_tree = Color.white;
	public bool foldout;
	public bool swap_select;
	public bool copy_select;
	public int placed;

	// search_tree_copy makes one with new_filter false; with it set, the tree starts with a filter.
	public tree_class(terraincomposer_save script, bool new_filter)
	{
		if (new_filter) script.add_filter(0, prefilter);
	}
}

using System.Collections.Generic;

// The filters of a layer or a tree, as indices into the shared filter list.
[System.Serializable] public class prefilter_class
{
	public List<int> filter_index = new List<int>();
	public bool filters_active = true;
	public bool filters_foldout = true;
	public string filter_text = "";

	// --------------------------------------------------------
	public virtual void set_filter_text()
	{
		filter_text = (filter_index.Count == 1 ? "Filter(" : "Filters(") + filter_index.Count + ")";
	}
}

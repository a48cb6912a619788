using System.Collections.Generic;

// The subfilters of a filter, as indices into the shared subfilter list.
[System.Serializable] public class presubfilter_class
{
	public List<int> subfilter_index = new List<int>();
	public bool subfilters_active = true;
	public bool subfilters_foldout = true;
	public string subfilter_text = "";

	// --------------------------------------------------------
	public virtual void set_subfilter_text()
	{
		subfilter_text = (subfilter_index.Count == 1 ? "Subfilter(" : "Subfilters(") + subfilter_index.Count + ")";
	}
}

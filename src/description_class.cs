using System.Collections.Generic;

// A layer group (a description) of a layer stack: its name and the flat positions of its layers.
[System.Serializable] public class description_class
{
	public List<int> layer_index = new List<int>();
	public string text = "Layer Group";
	public bool edit;
	public bool foldout = true;
	public bool swap_select;
	public bool copy_select;
}

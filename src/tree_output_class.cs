using System.Collections.Generic;

// The tree output of a layer: its trees and their amounts.
[System.Serializable] public class tree_output_class
{
	public List<tree_class> tree = new List<tree_class>();
	public value_class tree_value = new value_class();
	public bool trees_active = true;
	public bool trees_foldout = true;
}

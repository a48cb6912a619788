using UnityEngine;
using System.Collections.Generic;

// The trees of one terrain saved in a tree map (save_trees).
[System.Serializable] public class tree_save_class
{
	public List<TreeInstance> treeInstances = new List<TreeInstance>();
}

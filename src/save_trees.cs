/*
 * Component that holds a tree type count and a list of saved tree instances, which starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class save_trees : MonoBehaviour {

	public int treeTypes;

	// Tree Instance Map
	public List<tree_save_class> tree_save;

	public save_trees()
	{
		this.tree_save = new List<tree_save_class>();
	}

	public virtual void Main() {}

}

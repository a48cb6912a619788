/*
 * Component that holds a serialized list of tree prototypes.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class save_tree_preset : MonoBehaviour {

	public List<treePrototype_class> treePrototypes;

	public virtual void Main() {}
}

using UnityEngine;

// A tree prototype of a terrain as the generator keeps it.
[System.Serializable] public class treePrototype_class
{
	public GameObject prefab;
	public float bendFactor;
	public bool foldout;
}

/*
 * Component that holds a serialized list of splat prototypes.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class save_splat_preset : MonoBehaviour {

	public List<splatPrototype_class> splatPrototypes;

	public virtual void Main() {}
}

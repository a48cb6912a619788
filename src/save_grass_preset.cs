/*
 * Component that holds a serialized list of grass detail prototypes.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class save_grass_preset : MonoBehaviour {

	public List<detailPrototype_class> detailPrototypes;

	public virtual void Main() {}
}

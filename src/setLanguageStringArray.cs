using UnityEngine;

/// <summary>
/// An empty component: both callbacks do nothing.
/// </summary>
public class setLanguageStringArray : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}
}

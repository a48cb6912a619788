using UnityEngine;

// Keeps a terrain's render settings on the terrain's object, for use at run time (the
// run-time counterpart of the Terrain's own settings).
public class TerrainDetail : MonoBehaviour
{
	public float heightmapPixelError = 5;
	public int heightmapMaximumLOD;
	public float basemapDistance = 1000;
	public bool castShadows = true;
	public bool draw = true;
	public float treeDistance = 5000;
	public float detailObjectDistance = 80;
	public float detailObjectDensity = 1;
	public float treeBillboardDistance = 50;
	public float treeCrossFadeLength = 5;
	public int treeMaximumFullLODCount = 50;
}

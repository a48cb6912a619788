using UnityEngine;

// A grass or detail-mesh prototype of a terrain as the generator keeps it.
[System.Serializable] public class detailPrototype_class
{
	public GameObject prototype;
	public Texture2D prototypeTexture;
	public float minWidth = 1;
	public float maxWidth = 2;
	public float minHeight = 1;
	public float maxHeight = 2;
	public float noiseSpread = 0.1f;
	public float bendFactor = 0.1f;
	public Color healthyColor = new Color(0.263f, 0.976f, 0.165f);
	public Color dryColor = new Color(0.804f, 0.737f, 0.102f);
	public DetailRenderMode renderMode = DetailRenderMode.Grass;
	public bool usePrototypeMesh;
	public bool foldout;
}

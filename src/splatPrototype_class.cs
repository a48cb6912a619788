using UnityEngine;

// A splat texture of a terrain as the generator keeps it, with the normal and height textures
// that a terrain shader may add.
[System.Serializable] public class splatPrototype_class
{
	public Texture2D texture;
	public Texture2D normalMap;
	public Texture2D normal_texture;
	public Texture2D height_texture;
	public Vector2 tileSize = new Vector2(10, 10);
	public Vector2 tileOffset;
	public Vector2 tileSize_old;
	public Vector2 normal_tileSize;
	public bool foldout;
}

using UnityEngine;

// A 16-bit raw heightmap file that filters read: its path, its resolution and, once loaded, its bytes.
[System.Serializable] public class raw_file_class
{
	public string file;
	public byte[] bytes;
	public Vector2 resolution;
	public bool created;
	public bool linked;
	public bool loaded;

	// --------------------------------------------------------
	public virtual bool exists()
	{
		return System.IO.File.Exists(file);
	}
}

using UnityEngine;
using System.Collections.Generic;

// The raw heightmap files of a RawHeightmap filter or subfilter (indices into raw_files, -1 for
// none), how each maps onto its area, and the value read at the current sample.
[System.Serializable] public class raw_class
{
	public List<int> file_index = new List<int>();
	public float output_pos;
	// For each file: the area it covers, in local units, and the samples per unit.
	public List<Rect> area = new List<Rect>();
	public List<Vector2> conversion = new List<Vector2>();

	// --------------------------------------------------------
	/// <summary>
	/// The file at position raw of file_index is stretched over area: its first sample at the
	/// area's corner and its last at the far corner.
	/// </summary>
	public virtual void set_raw_auto_scale(terrain_class preterrain1, Rect area1, List<raw_file_class> raw_files, int raw)
	{
		while (area.Count <= raw) area.Add(new Rect());
		while (conversion.Count <= raw) conversion.Add(Vector2.zero);
		Vector2 resolution = raw_files[file_index[raw]].resolution;
		area[raw] = area1;
		conversion[raw] = new Vector2((resolution.x - 1) / area1.width, (resolution.y - 1) / area1.height);
	}
}

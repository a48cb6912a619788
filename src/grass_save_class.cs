using System.Collections.Generic;

// The grass of one terrain saved in a grass map (save_grass): one density list per detail
// prototype, at the saved resolution.
[System.Serializable] public class grass_save_class
{
	public List<detail_save_class> details = new List<detail_save_class>();
	public int resolution;
}

using System.Collections.Generic;

// The splat output of a layer: the splat texture of each entry, the entries' amounts and curves,
// and the entries that spread over every texture.
[System.Serializable] public class splat_output_class
{
	public List<int> splat = new List<int>();
	public value_class splat_value = new value_class();
	public List<animation_curve_class> curves = new List<animation_curve_class>();
	public List<splat_custom_class> splat_custom = new List<splat_custom_class>();
}

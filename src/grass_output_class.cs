using System.Collections.Generic;

// The grass output of a layer: its grass entries with their amounts and curves, and the value of
// each entry at the current sample.
[System.Serializable] public class grass_output_class
{
	public List<grass_class> grass = new List<grass_class>();
	public List<float> grass_calc = new List<float>();
	public value_class grass_value = new value_class();
	public List<animation_curve_class> curves = new List<animation_curve_class>();
}

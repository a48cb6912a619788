using System.Collections.Generic;

// A splat entry that spreads its weight over every splat texture, each in proportion to its
// value out of totalValue.
[System.Serializable] public class splat_custom_class
{
	public bool custom;
	public List<float> value = new List<float>();
	public float totalValue;
}

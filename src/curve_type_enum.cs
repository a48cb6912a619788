// What a filter precurve does: reshape the input, add random jitter or add perlin noise.
public enum curve_type_enum
{
	Curve,
	Random,
	Perlin
}

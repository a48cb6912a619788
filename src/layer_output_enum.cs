// The output a terrain-generator layer writes: heights, colour, splat weights, trees, grass or objects.
// The order is the sorting order of the layer stack (LayerSort compares the numbers).
public enum layer_output_enum
{
	heightmap,
	color,
	splat,
	tree,
	grass,
	@object,
	// calc_filter_value tests height where the layers are made with heightmap: one output.
	height = heightmap
}

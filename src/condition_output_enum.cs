// How a filter blends its input into the layer value.
public enum condition_output_enum
{
	add,
	subtract,
	change,
	multiply,
	divide,
	average,
	difference,
	max,
	min
}

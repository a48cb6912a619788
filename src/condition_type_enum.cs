// Where a filter or subfilter takes its input from.
public enum condition_type_enum
{
	Elevation,
	Steepness,
	Direction,
	Current,
	Always,
	Image,
	RawHeightmap,
	Random,
	RandomRange,
	RayCast,
	Splatmap
}

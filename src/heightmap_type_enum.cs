// The heightmap view of a filter type (GetHeightmapEnum / GetCondtionTypeEnum).
public enum heightmap_type_enum
{
	Generate,
	Image,
	Random,
	RandomRange,
	Current,
	RawHeightmap,
	RayCast
}

// Whether a filter image covers one terrain, or each terrain of several takes its own image.
public enum image_mode_enum
{
	Single,
	MultiTerrain
}

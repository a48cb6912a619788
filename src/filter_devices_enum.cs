// A filter either reads a source (Generator) or computes a function of the position (Math).
public enum filter_devices_enum
{
	Generator,
	Math
}

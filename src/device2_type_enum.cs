// The functions of a Math filter.
public enum device2_type_enum
{
	Sine
}

// What a RayCast filter measures: whether the spot is clear (Span) or the height hit (Height).
public enum raycast_mode_enum
{
	Span,
	Height
}

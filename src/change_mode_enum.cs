// How the change output of a filter works: on the heights (Simple) or on the value built so far (Advanced).
public enum change_mode_enum
{
	Simple,
	Advanced
}

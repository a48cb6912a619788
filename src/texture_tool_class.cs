// Settings of the texture tool: its colour ranges.
[System.Serializable] public class texture_tool_class
{
	public precolor_range_class precolor_range = new precolor_range_class();
}

using System.Collections.Generic;

// Settings of the pattern tool: its patterns.
[System.Serializable] public class pattern_tool_class
{
	public List<pattern_class> patterns = new List<pattern_class>();
}

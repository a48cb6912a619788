// Settings of the heightmap image tool.
[System.Serializable] public class heightmap_tool_class
{
}

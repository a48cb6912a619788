// One pattern of the pattern tool, with its colour ranges.
[System.Serializable] public class pattern_class
{
	public precolor_range_class precolor_range = new precolor_range_class();
}

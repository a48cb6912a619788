// A named area of a map region.
[System.Serializable] public class map_area_class
{
	public string name;
}

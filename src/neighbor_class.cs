// The list indices of the tiles around a terrain tile (set_terrains_neighbor); -1 where there is none.
[System.Serializable] public class neighbor_class
{
	public int left = -1;
	public int right = -1;
	public int top = -1;
	public int bottom = -1;
	public int top_left = -1;
	public int top_right = -1;
	public int bottom_left = -1;
	public int bottom_right = -1;
	public int self = -1;
}

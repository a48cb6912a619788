// A tile position or a tile count on a grid (x across, y down the rows).
[System.Serializable] public class tile_class
{
	public int x;
	public int y;
}

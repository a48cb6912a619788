// A grass density map for one detail prototype, [x, y] as the generation writes it.
[System.Serializable] public class detail_class
{
	public int[,] detail;
}

// The saved densities of one detail prototype, cell by cell.
[System.Serializable] public class detail_save_class
{
	public int[] detail;
}

// How the file names of a tiled set are built: a format with %x, %y and %n padded to digits.
[System.Serializable] public class auto_search_class
{
	public int digits;
	public int start_x;
	public int start_y;
	public int start_n;
	public string format;
	public string filename;
	public string extension;
	public string path_full;
}

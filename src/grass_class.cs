// A grass entry of a grass layer: the detail prototype it writes.
[System.Serializable] public class grass_class
{
	public int prototypeindex;
}

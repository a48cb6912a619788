// How the trees of one saved prototype are loaded: the share kept, their scale and the prototype
// they become.
[System.Serializable] public class tree_param_class
{
	public float density = 1;
	public float scale = 1;
	public int prototype;
}

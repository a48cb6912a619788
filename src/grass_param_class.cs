// How the grass of one saved prototype is loaded: a density factor and the prototype it becomes.
[System.Serializable] public class grass_param_class
{
	public float density = 1;
	public int prototype;
}

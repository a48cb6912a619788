using UnityEngine;

// A curve of a filter: it reshapes the input (Curve), adds random jitter (Random) or adds perlin
// noise (Perlin), with the noise settings.
[System.Serializable] public class animation_curve_class
{
	public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);
	public AnimationCurve default_curve = AnimationCurve.Linear(0, 0, 1, 1);
	public string curve_text = "Curve";
	public curve_type_enum type;
	public bool abs;
	public bool rotation;
	public float rotation_value;
	public float frequency;
	public float detail;
	public float detail_strength;
	public float strength = 1;
	public Vector2 offset;
}

using UnityEngine;

/// <summary>
/// The water-bomber mission, grandparent of its fires; its AudioSource is the sound played when
/// a fire goes out. The drop control's button calls onVidangeDown when pressed and onVidangeUp
/// when released.
/// </summary>
public class CanadairMain : MonoBehaviour {

	/// <summary>True while the water bomber drops its water.</summary>
	public bool isVidange;

	public void onVidangeDown()
	{
		isVidange = true;
	}

	public void onVidangeUp()
	{
		isVidange = false;
	}
}

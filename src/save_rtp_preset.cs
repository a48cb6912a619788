/*
 * Component with no fields, only an empty constructor and an empty Main.
 */
using UnityEngine;

[System.Serializable]
public class save_rtp_preset : MonoBehaviour {

	public save_rtp_preset()
	{
	}

	public virtual void Main() {}
}

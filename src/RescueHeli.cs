using UnityEngine;

/// <summary>
/// The rescue mission that a storm (TempestSimple) belongs to: its step, 5 being one where the
/// gusts pause.
/// </summary>
public class RescueHeli : MonoBehaviour {

    public int Step;
}

using UnityEngine;

/// <summary>
/// The player's helicopter: the state that the missions read and set.
/// </summary>
public class HelicopterController : MonoBehaviour {

    public bool IsOnGround;
    /// <summary>Set by a mission to stop the engine.</summary>
    public bool ForceStopEngine;
    /// <summary>The storm's roll offset, from -0.33 to 0.33.</summary>
    public float tempestRight;
    public float SpeedForward;
}

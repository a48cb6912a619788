using UnityEngine;

/// <summary>
/// The player's helicopter: the state that the missions read and set.
/// </summary>
public class HelicopterController : MonoBehaviour {

    /// <summary>On the ground: a collider, not a trigger nor the player's own, within groundDistance below.</summary>
    public bool IsOnGround;
    public float groundDistance = 1f;
    /// <summary>Set by a mission to stop the engine.</summary>
    public bool ForceStopEngine;
    /// <summary>The storm's roll offset, from -0.33 to 0.33.</summary>
    public float tempestRight;
    public float SpeedForward;

    void FixedUpdate()
    {
        IsOnGround = Physics.Raycast(transform.position, Vector3.down, groundDistance, Physics.DefaultRaycastLayers & ~(1 << 8), QueryTriggerInteraction.Ignore);
    }
}

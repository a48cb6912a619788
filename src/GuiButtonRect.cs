using UnityEngine;

/// <summary>
/// The screen rectangle of an on-screen GUI button, set in the scene. MapGui, on the same
/// object, sizes the minimap from it.
/// </summary>
public class GuiButtonRect : MonoBehaviour {

    public Rect myRect;
}

using UnityEngine;

/// <summary>
/// The flight scene's controls, on "GuiControl".
/// </summary>
public class ManageGUI : MonoBehaviour {

    /// <summary>The parent of every on-screen control.</summary>
    public GameObject AllControls;
    /// <summary>The second button (fire) and its textures when ready and while reloading.</summary>
    public GUITexture SecondBT;
    public Texture txtSecondBTReady;
    public Texture txtSecondBTReload;

    public void RefreshSecondBTTexture(bool ready)
    {
        SecondBT.texture = ready ? txtSecondBTReady : txtSecondBTReload;
    }
}

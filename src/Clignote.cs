using UnityEngine;

/// <summary>
/// The landing pad's marker on "EndMission": setWarning turns its blinking on or off.
/// </summary>
public class Clignote : MonoBehaviour {

    public bool isWarning;

    public void setWarning(bool warning)
    {
        isWarning = warning;
    }
}

using UnityEngine;

/// <summary>
/// The camera's moves on "Main Camera": DecrocheAndGo detaches it from the helicopter and sets it
/// at a given place looking at a given point; StopDecroche gives it back to the helicopter.
/// </summary>
public class CameraMove : MonoBehaviour {

    /// <summary>True while the camera is detached from the helicopter.</summary>
    public bool isDecroche;

    /// <summary>The camera goes to camPos and looks at lookAt, its right side along right.</summary>
    public void DecrocheAndGo(Vector3 camPos, Vector3 lookAt, Vector3 right)
    {
        isDecroche = true;
        transform.position = camPos;
        transform.LookAt(lookAt, Vector3.Cross(lookAt - camPos, right));
    }

    public void StopDecroche(bool value)
    {
        isDecroche = false;
    }
}

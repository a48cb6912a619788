using UnityEngine;

/// <summary>
/// The camera's moves on "Main Camera": while attached it follows the helicopter from behind and
/// above, looking at it; DecrocheAndGo detaches it and sets it at a given place looking at a given
/// point; StopDecroche gives it back to the helicopter.
/// </summary>
public class CameraMove : MonoBehaviour {

    /// <summary>True while the camera is detached from the helicopter.</summary>
    public bool isDecroche;
    /// <summary>How far behind and above the helicopter the attached camera stays.</summary>
    public float distance = 10f;
    public float height = 4f;
    private Transform player;

    void Start()
    {
        player = GameObject.Find("Player").transform;
    }

    void LateUpdate()
    {
        if (!isDecroche)
        {
            transform.position = player.position - player.forward * distance + Vector3.up * height;
            transform.LookAt(player.position);
        }
    }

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

using UnityEngine;

/// <summary>
/// A car to stop in the car missions, a child of "AllTarget", that the rockets can aim at.
/// </summary>
public class NoEscapeOne : MonoBehaviour
{
}

using UnityEngine;

/// <summary>
/// The in-app purchase component of the garage scene; the purchases themselves go through the
/// Android activity.
/// </summary>
public class Iap : MonoBehaviour
{
}

using UnityEngine;

/// <summary>
/// A target of the demolition missions, a child of "AllTarget", that the rockets can aim at.
/// </summary>
public class DemolitionHeliOne : MonoBehaviour
{
}

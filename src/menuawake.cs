/*
 * Sets Config.toMenu on Awake, which Menu46 reads when it shows its menu.
 */
using UnityEngine;

public class menuawake : MonoBehaviour
{

    void Awake()
    {
        Config.toMenu = true;
    }
}

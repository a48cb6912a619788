using UnityEngine;

public class WaterTop : MonoBehaviour
{
    //Gestion des collisions avec le haut invisible des maps eau/Gestion collisions with the too invisible limit (water maps ONLY)

    CarPhysics myCar;
    void Awake()
    {
        myCar = GameObject.Find("Player").GetComponent<CarPhysics>();
    }

    void OnTriggerEnter(Collider check)
    {
        // Only steps 1 and 5 use the boat, so elsewhere this trigger does nothing.
        if (Config.Step == 1 || Config.Step == 5) //In the Boat section
        {
            // The stage fails only when both layer 8 and the TopWater tag match.
            if (check.gameObject.layer == 8 && check.CompareTag("TopWater")) //if it's a boat
            {
                myCar.FailedWater();
            }
        }
    }
}

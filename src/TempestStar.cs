/*
 * Collectible star under a TempestMain that adds one point when a layer 8 collider touches it.
 */
using UnityEngine;

public class TempestStar : MonoBehaviour {
    private TempestMain myMission;
	// Use this for initialization
	void Start () {
        myMission = (TempestMain)transform.parent.GetComponent(typeof(TempestMain));
	}
	
    void OnTriggerEnter(Collider check)
    {
        if (check.gameObject.layer == 8)
        {
            // Deactivated first, so it can't be collected twice.
            gameObject.SetActive(false);
            myMission.getStar();
        }
    }
}

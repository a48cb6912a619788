/*
 * Trigger zone that keeps the parent TempestMain in slow mode while layer 8 colliders are inside
 * it.
 */
using UnityEngine;

public class TempestSlowmode : MonoBehaviour {

    private TempestMain myMission;
    private int nbCol;
	// Use this for initialization
	void Start () {
        myMission = transform.parent.GetComponent<TempestMain>();
	}
	
    public void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer== 8)
        {
            // Counts the overlapping colliders, so one collider leaving doesn't end slow mode
            // while others remain.
            nbCol++;
            myMission.EnterSlowMode();
        }
    }
    public void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == 8)
        {
            nbCol--;
            // Only the last exit leaves slow mode; the count is reset to 0 in case it went
            // negative.
            if (nbCol <= 0)
            {
                myMission.ExitSlowMode();
                nbCol = 0;
            }
        }
    }
}

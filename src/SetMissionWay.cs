/*
 * Puts this TrafficCar on a waypoint path, turning the 1-based numbers wayhold and way into
 * 0-based indices.
 */
using UnityEngine;

public class SetMissionWay : MonoBehaviour {

	public int wayhold;
	public int way;

	void Awake(){
		GetComponent<TrafficCar>().wayHolder = GameObject.Find("QuavobexFastTraffisys").GetComponent<JalreviaFastTraffic>().wayholders[wayhold-1];
		GetComponent<TrafficCar>().CurrentWayPoint = way-1;
	}

}

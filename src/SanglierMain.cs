/*
 * Runs a timed mission. Start loads the time limit from the current mission, and while Config.Step
 * is 1, Update counts it down, publishes the remaining time as the win score and fails the mission
 * at zero. TouchObject counts hits, and MissionOK turns that count into stars.
 */
using UnityEngine;


public class SanglierMain : MonoBehaviour {

	private float mytime ;
	private Write myWrite;
	private ManageMission manageMission;
	//default messages
	private string Msg1 = "Drive quickly & safely to the goal";
	
	// Use this for initialization
	void Start () {
		Config.currentScore = 0;
		mytime = Config.currentMISSION.opt1;
		Config.winScore = mytime.ToString("F1");
		myWrite = (Write)GameObject.Find("Main Camera").GetComponent(typeof(Write));
		manageMission = GameObject.Find ("Missions").GetComponent<ManageMission> ();
		myWrite.ecrireTopLeft (Msg1,0, true);

	}
	
	// Update is called once per frame
	void Update () {
		if (Config.Step == 1) {
			mytime -= Time.deltaTime;
			if (mytime < 0f) {
				mytime = 0f;
				missionFAILED ();
			}
		
			Config.winScore = mytime.ToString ("F1");
		}
	}

	public void TouchObject() {
		if (Config.Step == 1) {
			Config.currentScore ++;
			GetComponent<AudioSource>().Play();
		}
	}

	public void MissionOK() {
		// Fewer hits earn more stars. With star3 = 2 and star2 = 5, a score of 4 gives two stars
		// and a score of 6 gives one.
		if (Config.currentScore <= Config.currentMISSION.star3) {
			Config.winNbStar = 3;
		} else if (Config.currentScore <= Config.currentMISSION.star2) {
			Config.winNbStar = 2;
		} else {
			Config.winNbStar = 1;
		}
		Config.winScore = Config.currentScore.ToString();
	}

	public void missionFAILED() {
		myWrite.hasFailedExplication = true;
		myWrite.failedExplication = "Time is up...";

		manageMission.LostMission ();
	}

}

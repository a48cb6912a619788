/*
 * Fills four labels with completed-mission and star counts for two maps, read from the
 * checkCompleteLevels component on Managers.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapsProgress : MonoBehaviour
{

	public checkCompleteLevels check;
	public Text levels1;
	public Text levels2;
	public Text stars1;
	public Text stars2;

	private void Start ()
	{
		check = GameObject.Find("Managers").GetComponent<checkCompleteLevels>();
		// checkArray runs first so the counts read next are current; the totals of 20 missions and
		// 90 stars are fixed in the label text.
		check.checkArray();

		levels1.text = "Missions: " + check.completeMap1 + "/20";
		levels2.text = "Missions: " + check.completeMap2 + "/20";
		stars1.text = "Stars: " + check.stars1 + "/90";
		stars2.text = "Stars: " + check.stars2 + "/90";

	}

}

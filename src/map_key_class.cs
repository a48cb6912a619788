/*
 * Serializable record of a key string, a pull count and the local time the count was last reset.
 */
using System;
using UnityEngine;

[System.Serializable]
public class map_key_class {
	
	public int pulls_startDay;
	public int pulls_startHour;
	public int pulls_startMinute;
	public int pulls;
	public string key;
	
	public map_key_class () {}
	
	// --------------------------------------------------------
	public virtual  void  reset ()
	{

			pulls = 0;

			// Day, hour and minute are read separately from the local clock.
			pulls_startDay = System.DateTime.Now.Day;
			pulls_startHour = System.DateTime.Now.Hour;
			pulls_startMinute = System.DateTime.Now.Minute;

	}
	
}

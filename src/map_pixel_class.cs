/*
 * Serializable pair of double coordinates that reset sets back to 0, 0.
 */
using UnityEngine;

[System.Serializable] public class map_pixel_class {
	
	
	public double x;
	public double y;
	
	public map_pixel_class () {}
	
	public virtual void reset () {

		x = 0;
		y = 0;

	}
}

/*
 * Each frame, stores the angle in degrees between both world positions, taken as vectors from the
 * origin.
 */
using UnityEngine;


 
public class testangle : MonoBehaviour
{
	public 	Transform t1;
	public 	Transform t2;
	
	public 	float     angleBetween;
	
    private void Update()
    {
        angleBetween = Vector3.Angle(this.t1.position,this.t2.position);
    }
}

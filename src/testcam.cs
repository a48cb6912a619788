/*
 * Each physics step turns this object part way toward target, with rotateView added to the look
 * direction.
 */
using UnityEngine;


 
public class testcam : MonoBehaviour
{
	public 	Transform 	target;
	
	public 	float  			smooth;
	public 	Vector3 		lookRT;
	public 	Vector3			velrf;
	public 	Vector3 		rotateView ;
	
    private void Update()
    {
       
	   Vector3 dis = target.position-transform.position;
    }

    private void FixedUpdate()
    {
        Vector3 dis2 = target.position - transform.position + rotateView;
        Quaternion targetRotation = Quaternion.LookRotation(dis2);
        // With smooth 5 and a 0.02 s step, each step covers 10% of the remaining turn.
        transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.deltaTime * smooth);
    }
}

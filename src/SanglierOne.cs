/*
 * Drives one animal that reacts to the player. Each physics step it shows its skinned mesh only
 * within distActiveMesh of the player. While Config.Step is 1, coming within ActiveDist starts its
 * movement, so it walks or runs forward and may also turn. A collision with a layer 8 object
 * reports a hit to SanglierMain and plays its death.
 */
using UnityEngine;

public class SanglierOne : MonoBehaviour {

	public int ID;
	public float ActiveDist = 100f;
	public float distMove = 20f;
	public float maxSpeed = 1f;
	public float accMove = 1f;
	public float accRot = 0.1f;
	public float aRot = 0.1f;

	private float distActiveMesh = 240f;

	private Animation myAnim;
	private Rigidbody thisRigidbody;
	private Transform thisTransform;
	
	//moves
	public bool typeMoveSlow;
	public bool typeMoveFast;
	public bool typeTurnCircle;
	public bool typeTurnZigZag;
	
	private bool isActivate;
	private bool isOnceActivate;
	private Transform player;
	private float vitesseXZ;
	private float distTotal;
	private bool isDead;
	private SanglierMain myMission;
	private bool meshActive;
	private SkinnedMeshRenderer myRenderer;

	void Awake(){

		myMission = (SanglierMain)GameObject.Find("Mission").GetComponent(typeof(SanglierMain));
		player = GameObject.Find ("Player").transform;
		myAnim = GetComponent<Animation> ();
		// Starting the idle clip at ID seconds staggers the idle pose between animals that have
		// different IDs.
		GetComponent<Animation> () ["idle1"].time = ID;
		myAnim.Play ("idle1");
		isActivate = false;
		isOnceActivate = false;
		thisRigidbody = GetComponent<Rigidbody> ();
		thisTransform = transform;
		distTotal = 0f;

		myRenderer = GetComponentInChildren<SkinnedMeshRenderer> ();
		myRenderer.enabled = false;
		meshActive = false;
	}

	void FixedUpdate(){
		float tempDist = GarnonoUtils.DistanceFast(thisTransform.position,player.position);
		if (tempDist < distActiveMesh && !meshActive) {
			meshActive = true;
			myRenderer.enabled = true;
		} else if (tempDist > distActiveMesh && meshActive) {
			meshActive = false;
			myRenderer.enabled = false;
		}

		if (Config.Step == 1) {
			//activation par dist
			if (tempDist < ActiveDist) {
				// isOnceActivate limits activation to one time, so an animal that stopped after
				// distMove does not restart while the player stays near.
				if (!isOnceActivate) {
					isActivate = true;
					isOnceActivate = true;
					if (typeMoveSlow) {
						myAnim.CrossFade ("walk");
					} else if (typeMoveFast) {
						myAnim.CrossFade ("run");
					}
				}
			}
			if (isActivate) {
				if (typeMoveSlow || typeMoveFast) {
					// Speed grows by accMove each step and is clamped to maxSpeed. With both at 1,
					// it moves 1 unit per step, and distMove 20 stops it after 21 steps.
					vitesseXZ += accMove;
					vitesseXZ = Mathf.Clamp (vitesseXZ, -maxSpeed, maxSpeed);
					thisRigidbody.MovePosition (thisTransform.position + thisTransform.TransformDirection (new Vector3 (0, 0, vitesseXZ)));
					distTotal += vitesseXZ;
					if (distTotal > distMove) {
						isActivate = false;
						myAnim.CrossFade ("idle1");
					}
				}
				if (typeTurnCircle) {
					Vector3 euler = thisTransform.eulerAngles;
					euler.y += accRot;
					thisRigidbody.MoveRotation (Quaternion.Euler (euler));
					
				} else if (typeTurnZigZag) {
					Vector3 euler = thisTransform.eulerAngles;
					// The sine of time swings the yaw left and right by up to aRot degrees per
					// step.
					euler.y += Mathf.Sin (Time.time *accRot) *aRot;
					thisRigidbody.MoveRotation (Quaternion.Euler (euler));
				}
			}
		}
	}

	void Death(){
		isDead = true;
		isActivate = false;
		GetComponent<Animation> () ["death"].speed = 2f;
		myAnim.CrossFade ("death");
	}

	void OnCollisionEnter(Collision check){
		if (Config.Step == 1) {
			if (!isDead) {
				if (check.gameObject.layer == 8) {
					myMission.TouchObject ();
					Death ();
				}
			}
		}
	}

}

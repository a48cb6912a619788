/*
 * Puts out a fire while a layer-14 collider stays in its trigger and the parent CanadairMain's
 * isVidange is true: isLife drains from 1 to 0, then the emitters stop, a sound plays and ColFire
 * is disabled.
 */
using UnityEngine;

public class CanadairFire : MonoBehaviour {

	public ParticleEmitter effect1,effect2;
	private CanadairMain myMain;
	public bool isPlayerIn;
	public float isLife = 1.0f;
	float timeToExtinguish = 2.6f;
	
	GameObject colfire;

	void Awake() {
		myMain = (CanadairMain) transform.parent.parent.GetComponent(typeof(CanadairMain));
		isPlayerIn = false;
		colfire = transform.Find("ColFire").gameObject;
	}

	// Use this for initialization
	void Start () {
	
		isLife = 1.0f;
	}
	
	// Update is called once per frame
	void Update () {
	
		if (isPlayerIn && isLife > 0.0f && myMain.isVidange) {
			// At 2.6 seconds, isLife reaches 0 after 2.6 seconds of draining; leaving the trigger
			// pauses progress without resetting it.
			isLife -= Time.deltaTime / timeToExtinguish;
			Extinguish ();
		}
	}

	void Extinguish() {
		if (isLife <= 0.0f) {
			effect1.emit = false;
			effect2.emit = false;
			myMain.GetComponent<AudioSource> ().Play ();
			colfire.SetActive(false);
			isPlayerIn = false;
		}
	}

	void OnTriggerEnter (Collider other)
	{
		// The isLife check keeps an extinguished fire from being entered again.
		if (other.gameObject.layer == 14 && isLife > 0.0f) {
			isPlayerIn = true;		
		}
	}
	
	void OnTriggerExit (Collider other)
	{
		if (other.gameObject.layer == 14) {
			isPlayerIn = false;
		}
	}
}

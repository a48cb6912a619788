/*
 * Drives a storm mission. Awake finds scene objects by name and swaps the sky to rain, Start
 * resets the scores and plays a camera intro toward the package, and Update ends the intro, then
 * watches for a landing inside the slow zone. Trigger scripts on child objects call EnterSlowMode,
 * ExitSlowMode and getStar. Once the intro ends, ForceForce and StopForce reschedule each other
 * through Invoke to make alternating gusts and calms, which FixedUpdate applies to the
 * helicopter's rigidbody and roll. OnDestroy restores the clear sky.
 */
using UnityEngine;

public class TempestMain : MonoBehaviour {

    /// <summary>
    /// True while the intro camera runs; Update clears it once.
    /// </summary>
    public bool StepIntro = true;

    private Write myWrite;
    /// <summary>
    /// Set on landing in slow mode; after that, Update and the slow-mode methods do nothing.
    /// </summary>
    private bool isFinnished;
    public AudioSource audioOk;
    public GameObject myBeacon;
    public Transform beaconPos2;
    public GameObject skyNorm;
    public GameObject skyRain;
    public Material skyTempest;
    public Material skyOrigin;
    private CameraMove myCameraMove;
    public Transform CameraFirstPos;
    private ManageGUI myGui;
    public bool SlowMode;
    private HelicopterController myHeli;
    /// <summary>
    /// Seconds elapsed in the intro.
    /// </summary>
    private float count;
    private Clignote myWarn;
    public GameObject Colis;
    public GameObject Star2;

    void Awake()
    {
        skyNorm = GameObject.Find("SkyBox").transform.Find("SkyNorm").gameObject;
        skyRain = GameObject.Find("SkyBox").transform.Find("SkyRain").gameObject;
        myGui = (ManageGUI)GameObject.Find("GuiControl").GetComponent(typeof(ManageGUI));
        myWrite = (Write)GameObject.Find("Main Camera").GetComponent(typeof(Write));
        myCameraMove = (CameraMove)GameObject.Find("Main Camera").GetComponent(typeof(CameraMove));
        myHeli = GameObject.Find("Player").GetComponent<HelicopterController>();
        myWarn = (Clignote)GameObject.Find("EndMission").GetComponent(typeof(Clignote));
        isFinnished = false;
        skyNorm.SetActive(false);
        skyRain.SetActive(true);
    }

    void Start () {
		Star2.SetActive(false);
        Config.winScore = "0";
		Config.currentScore = 0;
		Config.currentScore2 = 0;
        myWrite.ecrireTopLeft(FPLocalization.Instance.GetTS("msg_go_mountain"), 0, true);
        myWrite.InstructionMsg(FPLocalization.Instance.ArrayStrings["level_help_message_tempest"][0],0f,.5f);
        StartCameraIntro();
	}
    private void StartCameraIntro()
    {
        myCameraMove.DecrocheAndGo(CameraFirstPos.position, Colis.transform.position + Vector3.up * 2f, CameraFirstPos.right);
        myGui.AllControls.SetActive(false);
        myBeacon.SetActive(false);
    }

    void Update()
    {
        if (isFinnished) return;

        if(StepIntro)
        {
            count+=Time.deltaTime;
            // The intro can't be skipped in its first 2 seconds and ends by itself after 12.
            if(count>2f)
                if (Input.GetMouseButtonDown(0)||count>12)
                {
                    StepIntro = false;
                    myWrite.InstructionEnd();
                    myCameraMove.StopDecroche(true);
                    myGui.AllControls.SetActive(true);
                    myBeacon.SetActive(true);
                    Star2.SetActive(true);
                    // Gusts start 3.5 seconds after control is given back.
                    Invoke("ForceForce", 3.5f);
                }
        }

        // isFinnished is set before the Invoke, so missionPREOK is scheduled only once.
        if (SlowMode && myHeli.IsOnGround)
        {
            isFinnished = true;
            Invoke("missionPREOK", 3);
        }
    }

    public void missionPREOK()
    {
        Colis.SetActive(false);
        audioOk.Play();
        myWrite.ecrireTopLeft(FPLocalization.Instance.GetTS("msg_land_pad"), 2, true);
        myWrite.InstructionMsg(FPLocalization.Instance.ArrayStrings["level_help_message_tempest"][2], 7, .3f);
        // Moves the beacon to the landing pad marker.
        myBeacon.transform.position = beaconPos2.position;
        myWarn.setWarning(true);
        ExitSlowMode();
    }

    public void MissionOK()
    {
        // Stops the pending gust loop and any scheduled missionPREOK.
        CancelInvoke();
        // Example: with star2 at 2 and star3 at 5, a score of 3 gives 2 stars; any score below
        // star2 still gives 1.
        if (Config.currentScore >= Config.currentMISSION.star3)
            Config.winNbStar = 3;
        else if (Config.currentScore >= Config.currentMISSION.star2)
            Config.winNbStar = 2;
        else
            Config.winNbStar = 1;
        Config.winScore = Config.currentScore.ToString();
    }

    public void getStar()
    {
        // Plays the sound on this object; TempestStar calls this after hiding the star.
        GetComponent<AudioSource>().Play();
        Config.currentScore++;
    }

    public void EnterSlowMode()
    {
        if (isFinnished) return;
        // Only the first entry shows the messages and stops the engine; repeated entries do
        // nothing while SlowMode stays set.
        if (!SlowMode)
        {
            SlowMode = true;
            myWrite.ecrireTopLeft(FPLocalization.Instance.GetTS("msg_land_oxygen"), 0, true);
            myWrite.InstructionMsg(FPLocalization.Instance.ArrayStrings["level_help_message_tempest"][1], 6, .3f);
            myHeli.ForceStopEngine = true;
        }
    }

    public void ExitSlowMode()
    {
        if (isFinnished) return;
        if (SlowMode)
        {
            SlowMode = false;
        }
    }
    void OnDestroy()
    {
        skyRain.SetActive(false);
        skyNorm.SetActive(true);
        myHeli.tempestRight = 0f;
    }


    /// <summary>
    /// Gust state: a nonzero isForceForce pushes sideways, isForceForceUP scales the vertical push,
    /// and isForceRoll is the roll target.
    /// </summary>
    public int isForceForce;
    public float isForceRoll;
    public int isForceForceUP;
    float rollforce = 0.33f;
    void FixedUpdate () {
	    // On the ground, neither the push nor the roll easing runs.
	    if (myHeli.IsOnGround) return;
        if (isForceForce!=0)
            myHeli.GetComponent<Rigidbody>().AddRelativeForce(new Vector3(4500 * isForceForce, 4400*isForceForceUP, 0));
        // tempestRight moves 0.02 per physics step toward the target without overshooting.
        // Example: going from 0 to 0.33 takes 17 steps, the last one clamped from 0.34.
        if (myHeli.tempestRight < isForceRoll)
        {
            myHeli.tempestRight += 0.02f;
            if (myHeli.tempestRight > isForceRoll)
                myHeli.tempestRight = isForceRoll;
        }
        else
        {
            myHeli.tempestRight -= 0.02f;
            if (myHeli.tempestRight < isForceRoll)
                myHeli.tempestRight = isForceRoll;
        }
	}
    void ForceForce()
    {
        isForceForceUP = GarnonoUtils.nbRandomSens();
        isForceForce = GarnonoUtils.nbRandomSens();
        // The roll target has the sign of the side push, at 0.33 per unit.
        isForceRoll = isForceForce * rollforce;
        // Each gust lasts nbRandom(2) plus 2.5 seconds; StopForce then calms it and schedules the
        // next gust.
        Invoke("StopForce", GarnonoUtils.nbRandom(2) + 2.5f);
    }
    void StopForce()
    {
        isForceForceUP = 0;
        isForceForce = 0;
        isForceRoll = 0;
        // A calm lasts nbRandom(2) plus 0.7 seconds.
        Invoke("ForceForce", GarnonoUtils.nbRandom(2) + 0.7f);

    }
}

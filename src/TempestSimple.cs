/*
 * Applies the same storm as TempestMain without the intro or slow zone. Awake switches the sky to
 * rain and starts gusts that alternate with calms from 3.5 seconds on, and OnDestroy restores the
 * sky and the roll.
 */
using UnityEngine;

public class TempestSimple : MonoBehaviour {
    public Material skyTempest;
    private Material skyOrigin;
    public RescueHeli myMission;
    public GameObject skyNorm;

    public GameObject skyRain;
    private HelicopterController myHeli;
    // Use this for initialization
    void Awake()
    {
        
        skyNorm = GameObject.Find("SkyBox").transform.Find("SkyNorm").gameObject;
        skyRain = GameObject.Find("SkyBox").transform.Find("SkyRain").gameObject;
        myHeli = GameObject.Find("Player").GetComponent<HelicopterController>();
        Invoke("ForceForce", 3.5f);
        skyNorm.SetActive(false);
        skyRain.SetActive(true);
    }
    void OnDestroy()
    {
        skyRain.SetActive(false);
        skyNorm.SetActive(true);
        myHeli.tempestRight = 0f;
    }


    /// <summary>
    /// When true, FixedUpdate does nothing, though the gust timers keep running.
    /// </summary>
    public bool findMission=false;
    public int isForceForce;
    public float isForceRoll;
    public int isForceForceUP;
    float rollforce = 0.33f;
    void FixedUpdate()
    {
        if (!findMission)
        {
            // Wind stops acting while on the ground and once the rescue mission reaches step 5.
            if (myHeli.IsOnGround || myMission.Step == 5) return;
            if (isForceForce != 0)
                myHeli.GetComponent<Rigidbody>().AddRelativeForce(new Vector3(4500 * isForceForce, 4200 * isForceForceUP, 0));
            // Roll eases by 0.02 per physics step toward isForceRoll, clamped at the target.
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
    }
    void ForceForce()
    {
        isForceForceUP = GarnonoUtils.nbRandomSens();
        isForceForce = GarnonoUtils.nbRandomSens();
        isForceRoll = isForceForce * rollforce;
        Invoke("StopForce", GarnonoUtils.nbRandom(2) + 2.5f);
    }
    void StopForce()
    {
        isForceForceUP = 0;
        isForceForce = 0;
        isForceRoll = 0;
        // A calm lasts nbRandom(2) plus 1 second, a little longer than in TempestMain.
        Invoke("ForceForce", GarnonoUtils.nbRandom(2) + 1);

    }
}

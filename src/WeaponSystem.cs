/*
 * Keeps this launcher fixed just behind and below the PlayerLadder transform and moves the aiming
 * marker ViseurPos 25 units ahead of it. Launch fires rockets from four missile objects in turn,
 * hiding each as it fires, with a 2-second cooldown shown through the GUI's second button texture.
 * After the fourth shot all four reappear 1.5 seconds later.
 */
using UnityEngine;

public class WeaponSystem : MonoBehaviour
{
    public GameObject m1;
    public GameObject m2;
    public GameObject m3;
    public GameObject m4;
    int currentM = 0;
    public GameObject RocketT;

    float timeBeforeLaunch;
    ManageGUI myGui ;
    Transform Target;
    Transform thisT;
    HelicopterController myHeli ;
    public Transform ViseurPos;
    public DemolitionHeliOne[] AllTarget;
    public NoEscapeOne[] AllTargetCar;
    public Transform currentTarget;
    public bool isCarMission = false;
    void Awake()
    {
        myGui = (ManageGUI)GameObject.Find("GuiControl").GetComponent(typeof(ManageGUI));
        myHeli = GameObject.Find("Player").GetComponent<HelicopterController>();
        Target = GameObject.Find("PlayerLadder").transform;
        thisT = transform;
        AllTarget = GameObject.Find("AllTarget").GetComponentsInChildren<DemolitionHeliOne>();
        AllTargetCar = GameObject.Find("AllTarget").GetComponentsInChildren<NoEscapeOne>();
    }

    void Start()
    {
        myGui.RefreshSecondBTTexture(true);
    }

    void Update()
    {
        // Counts the cooldown down and re-enables the button texture on the frame it reaches zero.
        if (timeBeforeLaunch > 0)
        {
            timeBeforeLaunch -= Time.deltaTime;
            if (timeBeforeLaunch <= 0)
            {
                myGui.RefreshSecondBTTexture(true);
            }
        }
        // Sits 0.23 units below and 0.8 units behind the target, facing the same way.
        thisT.position = Target.position - Vector3.up * 0.23f - Target.forward * 0.8f;
        thisT.rotation = Target.rotation;
        ViseurPos.position = thisT.position + thisT.forward * 25f;
    }

    public void Launch()
    {
        if (timeBeforeLaunch > 0) { return; }
        myGui.RefreshSecondBTTexture(false);
        timeBeforeLaunch = 2f;

        Vector3 pos;
        // currentM picks which missile to hide and fire from: 0 to 3 map to m1 to m4.
        if (currentM == 0)
        {
            m1.SetActive(false);
            pos = m1.transform.position;
        }
        else if (currentM == 1)
        {
            m2.SetActive(false);
            pos = m2.transform.position;
        }
        else if (currentM == 2)
        {
            m3.SetActive(false);
            pos = m3.transform.position;
        }
        else
        {
            m4.SetActive(false);
            pos = m4.transform.position;
        }

        currentM++;
        // After the fourth launch the cycle restarts at m1 and Reload shows all four again 1.5
        // seconds later.
        if (currentM > 3)
        {
            currentM = 0;
            Invoke("Reload", 1.5f);
        }


        GameObject rocketObject = Instantiate(RocketT, pos, transform.rotation) as GameObject;
        Rocket rocket = rocketObject.GetComponent<Rocket>();
        if (isCarMission)
        {
            // Car missions double the rocket's top speed and triple both homing rates.
            rocket.MAX_VITESSE = rocket.MAX_VITESSE * 2;
            rocket.VitesseChercheuseY = rocket.VitesseChercheuseY * 3;
            rocket.VitesseChercheuseX = rocket.VitesseChercheuseX * 3;
        }

        rocket.SetInit(myHeli.SpeedForward);

        // Without a target the rocket is set to fly without homing.
        if (currentTarget != null)
        {
            rocket.currentTarget = currentTarget;
        }
        else
        {
            rocket.isTeteChercheuse = false ;
        }
        


    }

    void Reload()
    {
        m1.SetActive(true);
        m2.SetActive(true);
        m3.SetActive(true);
        m4.SetActive(true);
    }
}

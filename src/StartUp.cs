/*
 * Bootstraps global game state whenever a scene with this component loads. On the first Awake of
 * the process it records a first-launch time, fixes screen, quality and frame-rate settings,
 * classifies the device by pixel size and density, derives the virtual-resolution ratios and
 * copies saved preferences into the static Config. Every Awake then creates any missing helper
 * objects from Resources. When initCAR is set, it also spawns the player helicopter at the pose
 * last saved for map MapN. Start runs after Awake and fills the mission table once per process.
 */
using UnityEngine;
using System;

public class StartUp : MonoBehaviour {


    /// <summary>
    /// When true, Awake spawns the player helicopter at the saved or default pose.
    /// </summary>
    public bool initCAR;
    /// <summary>
    /// Suffix appended to the saved position and rotation keys, so each map keeps its own.
    /// </summary>
    public int MapN;
    /// <summary>
    /// Spawn position used when no position has been saved for MapN.
    /// </summary>
    public Vector3 defPos;

    void Start()
    {
        // Config.missionsInit is static, so later scenes that have a StartUp skip this setup.
        if (!Config.missionsInit)
        {
            InitMissions.setAllMissions();
            Config.missionsInit = true;
        }
    }


    void Awake()
    {
        Application.backgroundLoadingPriority = ThreadPriority.Low;

        // Config.isInitailzed stays set for the rest of the process, so this block runs once even
        // though Awake runs in every scene that has a StartUp.
        if (!Config.isInitailzed)
        {
            if (!PlayerPrefs.HasKey("secfirstlaunch"))
            {
                // Written only on the very first launch: the seconds elapsed since a fixed epoch,
                // stored as a string.
                PlayerPrefs.SetString("secfirstlaunch", ((System.DateTime.UtcNow - new System.DateTime(2010, 01, 01)).TotalSeconds).ToString());
                PlayerPrefs.Save();
            }

            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            QualitySettings.SetQualityLevel(1, true);
            Application.targetFrameRate = 60;



            // Uses the long and short screen sides, so the results are the same in portrait and
            // landscape.
            int widthScreen = Mathf.Max(Screen.width, Screen.height);
            int heightScreen = Mathf.Min(Screen.width, Screen.height);

            if (Application.platform == RuntimePlatform.WindowsEditor)
                Config.screenDPI = 149;
            else
                Config.screenDPI = Screen.dpi;

            // widthScreen divided by DPI is the long side in inches. Example: 1920 px at 320 dpi
            // gives 6, which is above 5.5, so Tablette; 1280 px at 300 dpi gives about 4.27, so
            // MiniTablette. A zero DPI at 1280 px or more sets no flag, and under 700 px sets
            // Mini.
            if(widthScreen>=1280&&Config.screenDPI!=0)
            {
                float diag = widthScreen / Config.screenDPI;
                if (diag > 5.5f) 
                    Config.Tablette = true;
                else if(diag >= 4f)
                    Config.MiniTablette = true;
            }
            else if(widthScreen<700)
                Config.Mini = true;

            if (Config.DEBUG) GarnonoUtils.Log("Mini : " + Config.Mini + " - Tablette : " + Config.Tablette + " - MiniTablette : " + Config.MiniTablette + " - DPI : " + Screen.dpi + "(" + Screen.width + ")");
            float screenRatio = (float)widthScreen / heightScreen;

            // Computed before FictifWidth may be widened below, so it uses the base virtual width.
            Config.WidthRealRatio = widthScreen / Config.FictifWidth;


            // Above a 1.82 aspect the virtual height is kept and the width grows to match;
            // otherwise the width is kept and the height follows. Example: 2160x1080 gives 2.0, so
            // FictifWidth becomes twice FictifHeight.
            if (screenRatio > 1.82f)
                Config.FictifWidth = Config.FictifHeight * widthScreen / heightScreen;
            else
                Config.FictifHeight = Config.FictifWidth * heightScreen / widthScreen;

            Config.WidthRatio = widthScreen / Config.FictifWidth;
            Config.HeightRatio = heightScreen / Config.FictifHeight;

            Config.HeightRealRatio = heightScreen / 480f;

            Config.STARS = PlayerPrefs.GetInt("stars", 0);
            Config.CAR = PlayerPrefs.GetInt("car", 1);
            float r = PlayerPrefs.GetFloat("color-r", 0.4862745f);
            float g =  PlayerPrefs.GetFloat("color-g", 0.0f);
            float b =  PlayerPrefs.GetFloat("color-b", 0.0f);
            Config.COLORCAR = new Color(r, g, b);
            Config.MaxSpeed = PlayerPrefs.GetFloat("maxspeed", 0f);
            Config.DistanceKM = PlayerPrefs.GetFloat("distancekm", 0f);
            // Any nonzero stored value turns these switches on.
            if(PlayerPrefs.GetInt("lowfps",0)==0)
                Config.LOW_FPS = false;
            else
                Config.LOW_FPS = true;    
            if (PlayerPrefs.GetInt("lefthand", 0) == 0)
                Config.leftHand = false;
            else
                Config.leftHand = true;
            int nosda = PlayerPrefs.GetInt("nosda", 0);
            // Only the exact value 1 sets NOADS; any other value leaves it false.
            if (nosda == 1)
                Config.NOADS = true;
            else
                Config.NOADS = false;
            int pad = PlayerPrefs.GetInt("pad", 0);
            Config.PadMode = pad;
            int quality = PlayerPrefs.GetInt("quality", 1);
            Config.Quality = quality;
            int tuto = PlayerPrefs.GetInt("tutorial", 1);
            // The key defaults to 1, so the tutorial mission stays on until the key holds another
            // value.
            if (tuto == 1)
                Config.missionTutorial = true;
            else
                Config.missionTutorial = false;
            // The global mute also pauses the AudioListener, so no sound plays at all.
            if (PlayerPrefs.GetInt("muteall", 0) == 0)
            {
                Config.muteAll = false;
                AudioListener.pause = false;
            }
            else
            {
                Config.muteAll = true;
                AudioListener.pause = true;
            }
            if (PlayerPrefs.GetInt("mutemusic", 0) == 0)
                Config.muteMusic = false;
            else
                Config.muteMusic = true;
            if (PlayerPrefs.GetInt("forcelowfps", 0) == 0)
                Config.forceLOWFPS = false;
            else
                Config.forceLOWFPS = true;
            LoadPub();
            // The analytics session runs from the game's start; the garage ends it when left for the menu.
            GarageAnalytics.startSession = true;

            Config.guiskin = Resources.Load("MainGui") as GUISkin;

            CosSinFast.InitTab();
            Config.isInitailzed = true;
        }

        if (Config.DEBUG) Debug.Log("LOW FPS : " + Config.LOW_FPS);
        // Each helper is created only when no object with its name is in the scene. Renaming drops
        // the "(Clone)" suffix that Instantiate adds, so these Find checks match it later.
        if (!GameObject.Find("ClicButton"))
        {
            GameObject fab = Instantiate(Resources.Load("ClicButton")) as GameObject;
            fab.name = "ClicButton";
        }

        if (!GameObject.Find("IASController"))
        {
            GameObject fab = Instantiate(Resources.Load("IASController")) as GameObject;
            fab.name = "IASController";
        }
        if (!GameObject.Find("GoogleAnalytics"))
        {
            GameObject fab = Instantiate(Resources.Load("GoogleAnalytics")) as GameObject;
            fab.name = "GoogleAnalytics";
        }
        if (!GameObject.Find("Admob"))
        {
            GameObject fab = Instantiate(Resources.Load("Admob")) as GameObject;
            fab.name = "Admob";
        }

        if (initCAR)
        {

            // Position and rotation keys carry MapN; a missing position falls back to defPos and a
            // missing rotation to zero.
            Vector3 myPos = new Vector3(PlayerPrefs.GetFloat("lastposx" + MapN, defPos.x), PlayerPrefs.GetFloat("lastposy" + MapN, defPos.y), PlayerPrefs.GetFloat("lastposz" + MapN, defPos.z));
            Vector3 myRot = new Vector3(PlayerPrefs.GetFloat("lastrotx" + MapN, 0f), PlayerPrefs.GetFloat("lastroty" + MapN, 0f), PlayerPrefs.GetFloat("lastrotz" + MapN, 0f));
            
            // The saved car index Config.CAR picks the helicopter prefab; naming it Player lets
            // other scripts find it by name.
            GameObject helicopter = Instantiate(Resources.Load("heli/Heli" + Config.CAR), myPos, Quaternion.Euler(myRot)) as GameObject;
            helicopter.name = "Player";
            Config.refreshObjectQualityTime = 999f;
        }
    }

    void LoadPub()
    {
        Config.PubProvider = PlayerPrefs.GetInt("pubprovider", 0); 
    }
}

/*
 * Runs the main menu: SelectUi shows one panel at a time by name and records it in StepDraw, which
 * OnApplicationFocus and the Escape key consult. Choosing a map starts loading its FreeFlight
 * scene asynchronously with activation held back, while Update animates a loading label and
 * reveals the Go button once the load is far enough along and, unless NOADS is set, 3.8 s have
 * passed; onClickPlay then lets the scene activate. Options and star counts live in Config statics
 * mirrored into PlayerPrefs, and some buttons call methods on the Android activity through the
 * Unity player class. A statistics request sent once per run may update two Config settings from
 * its reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Menu46 : MonoBehaviour
{

    public bool testMove = false;
    public GameObject uiMenu;
    public GameObject uiOption;
    public GameObject uiAbout;
    public GameObject uiPub;
    public GameObject uiPubIas;
    public GameObject uiPubQuit;
    public GameObject uiPubQuitYN;
    public GameObject uiPubQuitYNR;
    public GameObject uiLoading;
    public GameObject uiAds;

    public Image background;
    public Sprite background1;
    public Sprite background2;
    public Sprite background3;
    public Sprite background4;

    public Toggle optSound;
    public Toggle optLefthand;
    public Text Loading;
    public Text KMtext;
    public Text Speedtext;
    public Text Startext;
    public Text StarNbLabel;
    public GameObject BtGo;
    public GameObject BtLoading;

    float AdSizeI6 = 0;
    public GameObject IASi6;

    AudioSource audioClic;

    string StepDraw;
    public static AsyncOperation loadingLevel;
    int StepLoading;
    float countWait2Sec;

    int StepLoadingLabel;
    float countLoadingLabel;

    GameObject myCar;

    bool showAdmobNow = false;
    bool showRate = false;

    /// <summary>
    /// Static so other code can request a garage switch; Update acts on it on its next frame and
    /// clears it.
    /// </summary>
    public static bool GoGarage = false;
    /// <summary>
    /// The map chosen last, kept static so it outlives the switch to the flight scene.
    /// </summary>
    public static int mapNubmer;
    bool HaveToRefreshAdsBackscreen = false;
    public GameObject chooseUI;

    void Awake()
    {
        showAdmobNow = false;
        StepLoading = 0;
        // The sound toggle mirrors Config.muteAll, so a checked toggle means muted.
        optLefthand.isOn = Config.leftHand;
        optSound.isOn = Config.muteAll;

    }

    // Use this for initialization
    void Start()
    {
        KMtext.text = FPLocalization.Instance.GetTS("total_dist") + " " + FPLocalization.Instance.NumberToLocalizedString(Config.DistanceKM.ToString("F1")) + " " + FPLocalization.Instance.GetTS("km");
        Speedtext.text = FPLocalization.Instance.GetTS("max_speed_tips") + " " + FPLocalization.Instance.NumberToLocalizedString((Config.MaxSpeed * Config.SpeedAdjust).ToString("F0")) + " " + FPLocalization.Instance.GetTS("km/h");
        StarNbLabel.text = ": " + FPLocalization.Instance.NumberToLocalizedString(Config.STARS.ToString());
        myCar = GameObject.Find("Player");

        GUITexture myIASi6 = (GUITexture)IASi6.GetComponent(typeof(GUITexture));
        // The panel is 175 px times the width ratio wide and 1.6 times that high, e.g. a ratio of
        // 2 gives 350 by 560.
        AdSizeI6 = 175.0f * Config.WidthRatio;
        float AdSizeI6H = AdSizeI6 * 1.6f;
        myIASi6.pixelInset = new Rect(0, 0, AdSizeI6, AdSizeI6H);

        if (!Config.muteAll)
        {
            AudioListener.pause = false;
        }
        audioClic = GameObject.Find("ClicButton").GetComponent<AudioSource>();

        // Config.StatOnce is static, so the statistics request goes out once per run even though
        // the menu scene is loaded again and again.
        if (!Config.StatOnce)
        {
            Config.StatOnce = true;
            SendStat();
        }

        SelectUi("Menu");

        if (!Config.NOADS)
        {
            float adsizecof = Screen.dpi / 160.0f;
            int xadpos = Mathf.RoundToInt(Screen.width * 0.6f);
            int xpos = Mathf.RoundToInt(((xadpos / 2.0f) - 150.0f * (adsizecof)) / adsizecof);
            int ypos = Mathf.RoundToInt(((Screen.height / 2.0f) - 125.0f * (adsizecof)) / adsizecof);

            if (xpos <= 0)
            {
                xpos = 0;
            }
            if (ypos <= 0)
            {
                ypos = 0;
            }
        }
        // Decides which quit panel variant SelectUi("Quit") will show.
        setRateAndTabStar();

        // A test shortcut: with testMove set, the first Update jumps straight to the garage.
        if (testMove)
        {
            GarageAnalytics.heliName = 5;
            GoGarage = true;
        }

        // Makes sure the key exists with 0, which makes clickMap2 show selectlevelPanel instead of
        // loading map 2.
        if (!PlayerPrefs.HasKey("changjing2"))
        {
            PlayerPrefs.SetInt("changjing2", 0);
        }
      

    }



    void OnApplicationFocus()
    {
        // Regaining focus while the Ads panel is up cancels the pending 1.5 s return and shows the
        // menu at once; CancelInvoke removes every pending Invoke on this component.
        if (StepDraw == "Ads")
        {
            CancelInvoke();
            SelectUiMenu();
        }
    }

    void OnEnable()
    {
        // Music resumes from the time saved before the last scene change, so it continues across
        // scenes unless muteMusic is set.
        GetComponent<AudioSource>().time = Config.AudioTime;
        if (!(GetComponent<AudioSource>().isPlaying) && (!Config.muteMusic))
        {
            GetComponent<AudioSource>().Play();
        }
    }

    void OnApplicationPause(bool isPause)
    {

        // On resume, audio is paused again if mute-all is on.
        if (!isPause)
        {
            if (Config.muteAll)
            {
                AudioListener.pause = true;
            }
        }

    }

    public void moreGames()
    {
		 Application.OpenURL("https://play.google.com/store/apps/developer?id=Example+Studio");
    }




    void SelectUiMenu()
    {
        // Skipped while the map choice screen is open, so the delayed return from the Ads panel
        // does not close it.
        if(!chooseUI.activeSelf)
        SelectUi("Menu");
    }

    void SelectUi(string ui)
    {
        // Every panel, the side panel and the car are hidden first, so each case only turns on
        // what it needs.
        uiMenu.SetActive(false);
        uiOption.SetActive(false);
        uiAbout.SetActive(false);
        uiPub.SetActive(false);
        uiLoading.SetActive(false);
        uiAds.SetActive(false);

        IASi6.SetActive(false);

        myCar.SetActive(false);

        if (ui == "Menu")
        {
            // With toMenu set and NOADS off, LoadAndDisplayInt may switch to the Ads panel; this
            // call then returns early, so StepDraw stays "Ads" as set by the nested call rather
            // than "Menu".
            if ((Config.toMenu) && !(Config.NOADS))
            {
                bool hasDisplayed = LoadAndDisplayInt(false);
                if (hasDisplayed)
                {
                    return;
                }
            }
            chooseUI.SetActive(false);
            uiMenu.SetActive(true);

            IASi6.SetActive(true);

            myCar.SetActive(true);
            background.sprite = background1;

            if (HaveToRefreshAdsBackscreen)
            {
				
            }
            HaveToRefreshAdsBackscreen = false;
        }
        else if (ui == "About")
        {
            uiAbout.SetActive(true);
            background.sprite = background2;

        }
        else if (ui == "Select")
        {
            chooseUI.SetActive(true);
            background.sprite = background4;

        }
        else if (ui == "Option")
        {
            uiOption.SetActive(true);
            background.sprite = background2;
        }
        else if (ui == "Ads")
        {
            uiAds.SetActive(true);

            IASi6.SetActive(false);

            myCar.SetActive(false);
            background.sprite = background1;

            // After 1.5 s SelectUiMenu brings the menu back; LoadAndDisplayInt cleared toMenu, so
            // that call shows the menu directly.
            Invoke("SelectUiMenu", 1.5f);

        }
        else if (ui == "Pub")
        {

        }
        else if (ui == "Quit")
        {
            HaveToRefreshAdsBackscreen = true;
            uiPub.SetActive(true);
            uiPubIas.SetActive(false);
            uiPubQuit.SetActive(true);
            // showRate picks the uiPubQuitYNR variant over uiPubQuitYN.
            if (showRate)
            {
                uiPubQuitYN.SetActive(false);
                uiPubQuitYNR.SetActive(true);
            }
            else
            {
                uiPubQuitYN.SetActive(true);
                uiPubQuitYNR.SetActive(false);
            }
            background.sprite = background2;
        }
        else if (ui == "Loading")
        {
            uiLoading.SetActive(true);
            background.sprite = background3;
        }
        else if (ui == "None")
        {
            background.sprite = background1;
        }
        StepDraw = ui;
    }

    void setRateAndTabStar()
    {
        int sumStars = 0;

        // Totals the values saved under mission_<id> for every mission; a total above 6, e.g. 7,
        // with no earlier rating sets showRate.
        for (int i = 0; i < Config.AllMissions.Count; i++)
        {
            int nb = PlayerPrefs.GetInt("mission_" + Config.AllMissions[i].Id.ToString(), 0);
            sumStars += nb;
        }

        showRate = false;
        if ((PlayerPrefs.GetInt("already_rate", 0) == 0) && sumStars > 6)
        {
            showRate = true;
        }
    }

    void SendStat()
    {

        // The firstlaunch key picks which request is sent and which type number the coroutine logs
        // with.
        if (PlayerPrefs.GetInt("firstlaunch", 0) == 0)
        {
            string url = "https://www.stats.example/heli/version.php?do=new&type=copteroffroadi6";
            WWW www = new WWW(url);

            StartCoroutine(WaitForGetRequest(www, 0));

        }
        else
        {
            string url = "https://www.stats.example/heli/version.php?do=visit&type=copteroffroadi6";
            WWW www = new WWW(url);

            StartCoroutine(WaitForGetRequest(www, 1));
        }
    }

    void OnDisable()
    {
        // Stopping coroutines here drops a statistics request still waiting when the menu object
        // is disabled.
        StopAllCoroutines();
    }



    IEnumerator WaitForGetRequest(WWW www, int type)
    {
        yield return www;

        if (www.error == null)
        {
            if (Config.DEBUG)
            {
                if (type == 0)
                {
                    Debug.Log("Stat Ok : FirstLaunch");
                }
                if (type == 1)
                {
                    Debug.Log("Stat Ok : ReLaunch");
                }
            }

            // An empty reply changes nothing. The first line replaces Config.PubProvider and is
            // saved only when it differs; int.Parse throws on non-numeric text, which ends the
            // coroutine before the second line is read.
            if (www.text.Length > 0)
            {
                string[] gLines = www.text.Split(new char[] { '\n' });

                int gPubProvider = int.Parse(gLines[0]);
                if (gPubProvider != Config.PubProvider)
                {
                    Config.PubProvider = gPubProvider;
                    PlayerPrefs.SetInt("pubprovider", gPubProvider);
                    PlayerPrefs.Save();
                }

                if (gLines.Length >= 2)
                {
                    int gPubHz = int.Parse(gLines[1]);
                    // The second line is accepted only from 1 to 4; 0, 5 or more leave
                    // Config.PubHz as it was, and an accepted value is not written to PlayerPrefs.
                    if ((gPubHz > 0) && (gPubHz < 5))
                    {
                        Config.PubHz = gPubHz;
                    }
                }
            }

        }
        else
        {
            if (Config.DEBUG)
            {
                Debug.Log("Stat Error : " + www.error);
            }
        }
    }

    public void onClickFB()
    {
        Application.OpenURL("https://www.facebook.com/ExampleStudio");
    }

    public void onClickOption()
    {
        audioClic.Play();
        SelectUi("Option");
    }

    public void onClickAbout()
    {
        audioClic.Play();
        SelectUi("About");
    }

    public void onClickPub()
    {
        audioClic.Play();
        SelectUi("Pub");
    }

    public void clickMap1()
    {
        chooseUI.SetActive(false);
        onClickLoading(1);
        audioClic.Play();
    }
    public GameObject selectlevelPanel;
    public void shure()
    {
        // Calls LockScence2 on the current Android activity through the Unity player class, then
        // hides the panel without changing the map-2 key.
        using (AndroidJavaClass unity_player_jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject currentActivity = unity_player_jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                currentActivity.Call("LockScence2");
            }
        }
        selectlevelPanel.SetActive(false);
    }
    public void Closeaaa()
    {
        selectlevelPanel.SetActive(false);
    }

    public void clickMap2()
    {
        // While the key is 0, selectlevelPanel is shown instead of loading; shure and Closeaaa
        // both hide it again.
        if(PlayerPrefs.GetInt("changjing2") == 0)
        {
            selectlevelPanel.SetActive(true);
        }
        else
        {
            chooseUI.SetActive(false);
            onClickLoading(2);
            audioClic.Play();
        }
    }


    public void lLockScenceCallBack()
    {
        // Setting the key to 1 makes later clickMap2 calls load map 2 directly.
        PlayerPrefs.SetInt("changjing2",1);
    }

    public void openChoose()
    {
        SelectUi("Select");
        // CoinPanel is shown unless AndroidNum.Num is "0".
        if(AndroidNum.Num == "0")
        {
            CoinPanel.SetActive(false);
        }
        else
        {
            CoinPanel.SetActive(true);
        }

    }

    public void backChoose()
    {
        chooseUI.SetActive(false);
        SelectUi("Menu");
    }




    public void onClickLoading(int mapN)
    {
        // Shows how many bonus stars were found on this map, e.g. a saved findstars2 of 4 reads as
        // 4 / 10.
        Startext.text = FPLocalization.Instance.GetTS("bonus_stars_tips") + " " + FPLocalization.Instance.NumberToLocalizedString((PlayerPrefs.GetInt("findstars" + mapN, 0)).ToString()) + FPLocalization.Instance.NumberToLocalizedString(" / 10");
        mapNubmer = mapN;
        audioClic.Play();
        SelectUi("Loading");

        showAdmobNow = true;

        StepLoading = 1;
        StepLoadingLabel = 0;
        countWait2Sec = 0.0f;
        countLoadingLabel = 0.0f;


        // Saves the music position so OnEnable can resume there after the scene change.
        if (GetComponent<AudioSource>().isPlaying)
        {
            Config.AudioTime = GetComponent<AudioSource>().time;

        }
        GetComponent<AudioSource>().Stop();
        BtGo.SetActive(false);
        BtLoading.SetActive(true);

        // The scene name is built from the map number, e.g. FreeFlight2; with activation held
        // back, Unity stops progress at 0.9 until activation is allowed, and the menu stays on
        // screen.
        loadingLevel = Application.LoadLevelAsync("FreeFlight" + mapN);
        loadingLevel.allowSceneActivation = false;

        Invoke("showMap", 0.25f);
    }
    public void showMap()
    {
    }

    public void onClickPlay()
    {
        // Lets the preloaded scene activate; clearing the static handle stops Update from checking
        // the finished operation.
        loadingLevel.allowSceneActivation = true;
        loadingLevel = null;

    }

    public void onClickPlayAbort()
    {

        // Config.toMenu makes the reloaded menu go through LoadAndDisplayInt; the held-back load
        // is released before the Menu scene is loaded.
        Config.toMenu = true;
        loadingLevel.allowSceneActivation = true;
        loadingLevel = null;
        SceneManager.LoadScene("Menu");
    }

    public void onClickGarage()
    {
        if (GetComponent<AudioSource>().isPlaying)
        {
            Config.AudioTime = GetComponent<AudioSource>().time;

        }
        GetComponent<AudioSource>().Stop();
        // "None" hides every panel and the car before the scene changes.
        SelectUi("None");
        SceneManager.LoadScene("Garage");
    }

    public void onClickBack()
    {
        audioClic.Play();
        SelectUi("Menu");
    }

    public void onClickQuitYes()
    {
        Application.Quit();
    }

    public void onClickQuitNo()
    {
        audioClic.Play();
        SelectUi("Menu");
    }

    public void onClickQuitRate()
    {
        audioClic.Play();
        // Setting already_rate keeps showRate false on later starts.
        PlayerPrefs.SetInt("already_rate", 1);
        Application.OpenURL("market://details?id=" + Config.BundleID);
    }

    public void onClickOptionSound()
    {
        // A checked toggle means muted; the choice is saved as muteall 1 or 0 and applied through
        // AudioListener.pause at once.
        Config.muteAll = optSound.isOn;
        if (audioClic != null)
        {
            audioClic.Play();
        }
        if (Config.muteAll)
        {
            PlayerPrefs.SetInt("muteall", 1);
            AudioListener.pause = true;
        }
        else
        {
            PlayerPrefs.SetInt("muteall", 0);
            AudioListener.pause = false;
        }
    }

    public void onClickOptionLefthand()
    {
        // Saved as lefthand 1 or 0 so it matches the Config value read back in Awake.
        Config.leftHand = optLefthand.isOn;
        if (audioClic != null)
        {
            audioClic.Play();
        }
        if (Config.leftHand)
        {
              PlayerPrefs.SetInt("lefthand", 1);
        }
        else
        {
               PlayerPrefs.SetInt("lefthand", 0);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (GoGarage)
        {
            onClickGarage();
            GoGarage = false;
        }

        if(Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape on the menu hands the exit to the Android activity; while a map is loading it
            // aborts and reloads the menu; on any other panel it returns to the menu.
            if (StepDraw == "Menu")
            {
                audioClic.Play();
                using (AndroidJavaClass unity_player_jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject currentActivity = unity_player_jc.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        currentActivity.Call("U3DToAndroidExit");
                    }
                }
            }
            else
            {
                if (StepLoading != 0)
                {
                    onClickPlayAbort();
                }
                else
                {

                    audioClic.Play();
                    SelectUi("Menu");
                }
            }
        }

        // StepLoading 1 is the waiting phase set by onClickLoading; 2 means the Go button is
        // showing.
        if (StepLoading == 1)
        {
            if (showAdmobNow)
            {
                showAdmobNow = false;
            }
            countWait2Sec += Time.deltaTime;
            countLoadingLabel += Time.deltaTime;
            // Every 0.2 s StepLoadingLabel advances through 0..5, giving 1, 2, 3, 2, 1 dots; at 0
            // the text is left as it was, so one cycle takes 1.2 s.
            if (countLoadingLabel > 0.2f)
            {
                countLoadingLabel = 0.0f;
                if (StepLoading == 0)
                {
                    Loading.text = FPLocalization.Instance.GetTS("loading");

                }
                else
                {
                    if (StepLoadingLabel == 1)
                    {
                        Loading.text = FPLocalization.Instance.GetTS("loading") + ".";
                    }
                    else if (StepLoadingLabel == 2)
                    {
                        Loading.text = FPLocalization.Instance.GetTS("loading") + "..";

                    }
                    else if (StepLoadingLabel == 3)
                    {
                        Loading.text = FPLocalization.Instance.GetTS("loading") + "...";

                    }
                    else if (StepLoadingLabel == 4)
                    {
                        Loading.text = FPLocalization.Instance.GetTS("loading") + "..";

                    }
                    else if (StepLoadingLabel == 5)
                    {
                        Loading.text = FPLocalization.Instance.GetTS("loading") + ".";

                    }
                }

                StepLoadingLabel++;
                if (StepLoadingLabel > 5)
                {
                    StepLoadingLabel = 0;
                }
            }

            // With NOADS off the Go button waits at least 3.8 s; either way the load must report
            // more than 0.8, which the held-back load reaches at 0.9.
            if ((countWait2Sec > 3.8f) || Config.NOADS)
            {
                if (loadingLevel != null)
                {
                    if (loadingLevel.progress > 0.8f)
                    {
                        StepLoading = 2;
                        BtGo.SetActive(true);
                        BtLoading.SetActive(false);
                        countWait2Sec = 0.0f;
                    }
                }
            }


        }

    }

    /// <summary>
    /// Alternates: the first call only raises Config.menHangar to 1 and returns false; the next
    /// shows the Ads panel, resets the counter and returns true. Either way toMenu is cleared, so
    /// the next menu return skips this step.
    /// </summary>
    bool LoadAndDisplayInt(bool force)
    {
        bool shown;
        if (Config.menHangar < 1)
        {
            Config.menHangar++;
            shown = false;
        }
        else
        {
            SelectUi("Ads");
            if (!Config.NOADS)
            {
                Debug.Log("---------------SHOW INT MENU-----------");
            }
            Config.menHangar = 0;
            shown = true;
        }
        Config.toMenu = false;
        return shown;
    }
    public void getCoin()
    {
        // With togs on, the Android activity's addCoins is called; otherwise 1000 stars are added
        // to both Config.STARS and the saved stars value. The panel closes in both cases.
        if(togs.isOn)
        {
            using (AndroidJavaClass unity_player_jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject currentActivity = unity_player_jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    currentActivity.Call("addCoins");
                }
            }
            CoinPanel.SetActive(false);
        }
        else
        {
            Config.STARS += 1000;
            PlayerPrefs.SetInt("stars",PlayerPrefs.GetInt("stars",0) + 1000);
            CoinPanel.SetActive(false);
        }
       
    }

    public void addCoinsCallBack()
    {
        // Adds 3000 stars, keeping Config.STARS and the saved stars value in step.
        Config.STARS += 3000;
        PlayerPrefs.SetInt("stars", PlayerPrefs.GetInt("stars", 0) + 3000);
    }

    public GameObject CoinPanel;
    public Toggle togs;
}

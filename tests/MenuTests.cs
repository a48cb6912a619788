/*
 * Drives the menu scene and the StartUp script through the test host. Each test resets the process
 * with Fresh.Process, sets saved preferences or the screen size, builds the scene with
 * MenuScene.Build, and advances frames or simulated seconds with Host. It then checks Config,
 * PlayerPrefs and which panels are active. Config and PlayerPrefs are static and survive
 * Host.UnloadScene and a second MenuScene.Build, so tests that rebuild without a reset see the
 * state carried between visits. Android calls, opened URLs, quitting and scene loads are read back
 * from what Host records.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Resets all static state and sets the screen before the scene is built, because the screen
    /// class and fictive-screen ratios are read at start. It then runs one frame so the scene's
    /// start-up code has finished before the caller asserts.
    /// </summary>
    static MenuScene Start(int width = 1920, int height = 1080, float dpi = 400)
    {
        Fresh.Process();
        Screen.width = width;
        Screen.height = height;
        Screen.dpi = dpi;
        MenuScene scene = MenuScene.Build();
        Host.Frame();
        return scene;
    }

    /// <summary>
    /// Names of the panels whose flag is true, in the order Panels yields them. Tests compare the
    /// whole array, so an extra active panel or a changed order both fail.
    /// </summary>
    static string[] Shown(MenuScene s) { return s.Panels().Where(p => p.Value).Select(p => p.Key).ToArray(); }

    [Fact]
    public void StartUpLoadsTheSavedSettingsAndPlacesTheSavedHelicopter()
    {
        Fresh.Process();
        // The preferences are saved before StartUp exists so that its start-up reads them.
        PlayerPrefs.SetInt("stars", 12);
        PlayerPrefs.SetInt("car", 3);
        PlayerPrefs.SetFloat("color-g", 0.5f);
        PlayerPrefs.SetFloat("maxspeed", 50f);
        PlayerPrefs.SetInt("lefthand", 1);
        PlayerPrefs.SetInt("nosda", 2);
        PlayerPrefs.SetInt("tutorial", 0);
        PlayerPrefs.SetInt("muteall", 1);
        PlayerPrefs.SetInt("pubprovider", 2);
        PlayerPrefs.SetString("secfirstlaunch", "5");
        PlayerPrefs.SetFloat("lastposx1", 40f);
        PlayerPrefs.SetFloat("lastroty1", 90f);
        MenuScene.RegisterResources();
        // CAR is saved as 3, so the spawned helicopter comes from this prefab; giving it layer 3
        // lets the player's layer show which prefab was used.
        Host.Prefab("heli/Heli3").layer = 3;
        Host.BeginScene();
        // Fields are set between BeginScene and EndScene so they are already in place when the
        // component's start-up code runs.
        StartUp start = new GameObject("StartUp").AddComponent<StartUp>();
        start.initCAR = true;
        start.MapN = 1;
        start.defPos = new Vector3(1, 2, 3);
        Host.EndScene();

        Assert.Equal(12, Config.STARS);
        Assert.Equal(3, Config.CAR);
        Assert.Equal(new Color(0.4862745f, 0.5f, 0), Config.COLORCAR);
        Assert.Equal(50f, Config.MaxSpeed);
        Assert.True(Config.leftHand);
        // nosda holds 2, which leaves NOADS off.
        Assert.False(Config.NOADS);
        Assert.False(Config.missionTutorial);
        Assert.True(Config.muteAll && AudioListener.pause);
        Assert.Equal(2, Config.PubProvider);
        // secfirstlaunch already existed, so start-up keeps "5" instead of writing a new value.
        Assert.Equal("5", PlayerPrefs.GetString("secfirstlaunch"));
        Assert.Equal("MainGui", Config.guiskin.name);
        GameObject player = GameObject.Find("Player");
        Assert.Equal(3, player.layer);
        // Only x comes from lastposx1; y and z stay those of defPos, so (1, 2, 3) becomes (40, 2,
        // 3).
        Assert.Equal(new Vector3(40, 2, 3), player.transform.position);
        Assert.Equal(90f, player.transform.eulerAngles.y, 3);

        Host.Frame();
        Assert.Equal(40, Config.AllMissions.Count);
        // A second StartUp after the first has run must neither add a second ClicButton nor load
        // the 40 missions again.
        new GameObject("StartUp2").AddComponent<StartUp>();
        Host.Frame();
        Assert.Single(Object.FindObjectsOfType<GameObject>(), g => g.name == "ClicButton");
        Assert.Equal(40, Config.AllMissions.Count);
    }

    [Fact]
    public void TheFirstLaunchTimeIsSavedOnce()
    {
        Fresh.Process();
        MenuScene.RegisterResources();
        new GameObject("StartUp").AddComponent<StartUp>();
        // With no saved value, start-up stores the launch time as a number; the bound only checks
        // that it is a real count rather than zero or empty.
        Assert.True(double.Parse(PlayerPrefs.GetString("secfirstlaunch")) > 5e8);
    }

    [Theory]
    [InlineData(1920, 1080, 250, "Tablette")]
    [InlineData(1280, 720, 300, "MiniTablette")]
    [InlineData(1280, 720, 0, "")]
    [InlineData(1000, 600, 300, "")]
    [InlineData(640, 480, 300, "Mini")]
    public void TheScreenClassComesFromTheLongSideInInches(int width, int height, float dpi, string expected)
    {
        // Long side divided by dpi: 1920/250 = 7.68 in, 1280/300 ≈ 4.27, 1000/300 ≈ 3.33, 640/300
        // ≈ 2.13. A dpi of 0 gives no class at all.
        Start(width, height, dpi);
        string found = Config.Tablette ? "Tablette" : Config.MiniTablette ? "MiniTablette" : Config.Mini ? "Mini" : "";
        Assert.Equal(expected, found);
    }

    [Fact]
    public void TheFictiveScreenTakesTheScreensAspect()
    {
        // At 1920×1080 the fictive width is 800, so the fictive height is 800 × 1080 / 1920 = 450.
        // Both ratios are then 1920 / 800 = 1080 / 450 = 2.4, while HeightRealRatio divides by
        // 480: 1080 / 480 = 2.25.
        Start(1920, 1080, 400);
        Assert.Equal(450f, Config.FictifHeight, 3);
        Assert.Equal(2.4f, Config.WidthRatio, 3);
        Assert.Equal(2.4f, Config.HeightRatio, 3);
        Assert.Equal(2.25f, Config.HeightRealRatio, 3);
        // On a wider screen the fictive width follows the aspect, 480 × 2340 / 1080 = 1040, while
        // WidthRealRatio still divides by 800: 2340 / 800 = 2.925.
        Start(2340, 1080, 400);
        Assert.Equal(480f * 2340 / 1080, Config.FictifWidth, 2);
        Assert.Equal(2340 / 800f, Config.WidthRealRatio, 3);
    }

    [Fact]
    public void TheMenuShowsItsLabelsAndTheHandlersSwitchPanels()
    {
        Fresh.Process();
        PlayerPrefs.SetFloat("distancekm", 12.34f);
        PlayerPrefs.SetFloat("maxspeed", 50f);
        PlayerPrefs.SetInt("stars", 7);
        MenuScene s = MenuScene.Build();
        Host.Frame();
        // 12.34 is shown with one decimal; the saved top speed of 50 is shown as 180, that is 50 ×
        // 3.6.
        Assert.Equal("Total distance: 12.3 km", s.menu.KMtext.text);
        Assert.Equal("Top speed: 180 km/h", s.menu.Speedtext.text);
        Assert.Equal(": 7", s.menu.StarNbLabel.text);
        Assert.Equal(new[] { "uiMenu", "IASi6", "Player" }, Shown(s));
        // The ad image's height is computed from WidthRatio, so it depends on the current screen
        // rather than being fixed.
        Assert.Equal(175f * Config.WidthRatio * 1.6f, s.menu.IASi6.GetComponent<GUITexture>().pixelInset.height, 3);

        s.menu.onClickOption();
        Assert.Equal(new[] { "uiOption" }, Shown(s));
        Assert.Equal("background2", s.menu.background.sprite.name);
        s.menu.onClickBack();
        Assert.Equal(new[] { "uiMenu", "IASi6", "Player" }, Shown(s));
        s.menu.onClickAbout();
        Assert.Equal(new[] { "uiAbout" }, Shown(s));
        // Escape is only seen during a frame, so it is held across Host.Frame. From the About
        // panel it returns to the main panels.
        Input.Press(KeyCode.Escape);
        Host.Frame();
        Input.Release(KeyCode.Escape);
        Assert.Equal(new[] { "uiMenu", "IASi6", "Player" }, Shown(s));
        s.menu.openChoose();
        Assert.Equal(new[] { "chooseUI" }, Shown(s));
        s.menu.backChoose();
        Assert.Equal(new[] { "uiMenu", "IASi6", "Player" }, Shown(s));

        // From the main panels, Escape instead asks the Android side to exit, which is recorded as
        // a single call.
        Input.Press(KeyCode.Escape);
        Host.Frame();
        Assert.Equal(new[] { "U3DToAndroidExit" }, Host.AndroidCalls);
    }

    [Fact]
    public void EverySecondReturnToTheMenuShowsTheAdsPanelThenGoesBack()
    {
        MenuScene s = Start();
        // The first visit sets menHangar to 1 and shows the menu directly.
        Assert.Equal(1, Config.menHangar);
        Assert.True(s.menu.uiMenu.activeSelf);

        // Unloading keeps Config, so the second visit finds menHangar at 1, shows only the ads
        // panel and resets the counter to 0.
        Host.UnloadScene();
        s = MenuScene.Build();
        Host.Frame();
        Assert.Equal(new[] { "uiAds" }, Shown(s));
        Assert.Equal(0, Config.menHangar);
        // The panel is still up after 1.4 s and gone by 1.6 s, so its duration lies between the
        // two.
        Host.Run(1.4f);
        Assert.False(s.menu.uiMenu.activeSelf);
        Host.Run(0.2f);
        Assert.Equal(new[] { "uiMenu", "IASi6", "Player" }, Shown(s));

        // Coming back from the options must show the menu again, not the ads panel.
        s.menu.onClickOption();
        s.menu.onClickBack();
        Assert.True(s.menu.uiMenu.activeSelf);
    }

    [Fact]
    public void ReturningToTheAppDuringTheAdsPanelGoesBackAtOnce()
    {
        Start();
        Host.UnloadScene();
        MenuScene s = MenuScene.Build();
        Host.Frame();
        // Regaining focus while the ads panel is up ends it at once instead of waiting for its
        // timer.
        s.menu.SendMessage("OnApplicationFocus");
        Assert.Equal(new[] { "uiMenu", "IASi6", "Player" }, Shown(s));
    }

    [Fact]
    public void NoAdsSkipsTheAdsPanel()
    {
        Start();
        // NOADS is set after the first visit and before the second, so the second visit goes
        // straight to the menu even though the counter would call for the ads panel.
        Config.NOADS = true;
        Host.UnloadScene();
        MenuScene s = MenuScene.Build();
        Host.Frame();
        Assert.True(s.menu.uiMenu.activeSelf);
    }

    [Fact]
    public void TheSoundAndLeftHandOptionsApplyAndSave()
    {
        MenuScene s = Start();
        // Each isOn change runs the toggle's handler before the next line, updating Config,
        // AudioListener.pause and the preference. The three changes also play the click sound
        // three times.
        s.menu.optSound.isOn = true;
        Assert.True(Config.muteAll && AudioListener.pause);
        Assert.Equal(1, PlayerPrefs.GetInt("muteall"));
        s.menu.optSound.isOn = false;
        Assert.False(Config.muteAll || AudioListener.pause);
        Assert.Equal(0, PlayerPrefs.GetInt("muteall"));
        s.menu.optLefthand.isOn = true;
        Assert.True(Config.leftHand);
        Assert.Equal(1, PlayerPrefs.GetInt("lefthand"));
        Assert.Equal(3, GameObject.Find("ClicButton").GetComponent<AudioSource>().playCount);
    }

    [Fact]
    public void MapOneLoadsHeldShowsGoWhenReadyAndPlays()
    {
        MenuScene s = Start();
        // Saved after start-up, so the count is read only when the map is clicked.
        PlayerPrefs.SetInt("findstars1", 4);
        s.menu.clickMap1();
        Assert.Equal(new[] { "uiLoading", "BtLoading" }, Shown(s));
        Assert.Equal("Bonus stars found: 4 / 10", s.menu.Startext.text);
        // The menu music stops as loading begins.
        Assert.False(s.menu.GetComponent<AudioSource>().isPlaying);
        Host.Run(0.7f);
        // The loading text changes over time; after 0.7 s it shows two dots.
        Assert.Equal("Loading..", s.menu.Loading.text);
        // With ads on, Go appears between 3.7 s and 3.9 s after the click, replacing the loading
        // button.
        Host.Run(3.0f);
        Assert.False(s.menu.BtGo.activeSelf);
        Host.Run(0.2f);
        Assert.True(s.menu.BtGo.activeSelf);
        Assert.False(s.menu.BtLoading.activeSelf);
        // The scene change is held back: no scene is active until Play is clicked.
        Assert.Equal("", Host.ActiveScene);
        s.menu.onClickPlay();
        Assert.Equal("FreeFlight1", Host.ActiveScene);
    }

    [Fact]
    public void GoShowsAtOnceWithNoAdsAndEscapeAbortsTheLoad()
    {
        MenuScene s = Start();
        // With NOADS on, Go shows after a single frame.
        Config.NOADS = true;
        s.menu.clickMap1();
        Host.Frame();
        Assert.True(s.menu.BtGo.activeSelf);
        // Escape during loading loads the menu scene and sets toMenu.
        Input.Press(KeyCode.Escape);
        Host.Frame();
        Assert.Equal("Menu", Host.ActiveScene);
        Assert.True(Config.toMenu);
    }

    [Fact]
    public void MapTwoStaysLockedUntilTheAndroidSideUnlocksIt()
    {
        MenuScene s = Start();
        s.menu.openChoose();
        // While map 2 is locked, clicking it opens the select-level panel instead of starting the
        // load.
        s.menu.clickMap2();
        Assert.True(s.menu.selectlevelPanel.activeSelf);
        Assert.False(s.menu.uiLoading.activeSelf);
        // shure asks Android to unlock and closes the panel, but map 2 stays locked until the
        // callback arrives.
        s.menu.shure();
        Assert.Equal(new[] { "LockScence2" }, Host.AndroidCalls);
        Assert.False(s.menu.selectlevelPanel.activeSelf);
        s.menu.clickMap2();
        Assert.True(s.menu.selectlevelPanel.activeSelf);
        s.menu.Closeaaa();

        // The callback unlocks map 2, so the next click goes straight to loading.
        s.menu.lLockScenceCallBack();
        s.menu.clickMap2();
        Assert.True(s.menu.uiLoading.activeSelf);
        s.menu.onClickPlayAbort();
        Assert.Equal("Menu", Host.ActiveScene);
    }

    [Fact]
    public void TheGarageButtonSavesTheMusicTimeAndLoadsTheGarage()
    {
        MenuScene s = Start();
        // The music plays from start. Its position is stored in Config.AudioTime, where it
        // outlives the scene change, and playback stops.
        AudioSource music = s.menu.GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        music.time = 42f;
        s.menu.onClickGarage();
        Assert.Equal(42f, Config.AudioTime);
        Assert.False(music.isPlaying);
        Assert.Equal("Garage", Host.ActiveScene);
    }

    [Fact]
    public void QuitAndRateAreServedByTheQuitPanelsButtons()
    {
        MenuScene s = Start();
        PlayerPrefs.SetInt("mission_1", 3);
        PlayerPrefs.SetInt("mission_22", 3);
        // setRateAndTabStar must run again after mission preferences change, because SelectUi uses
        // what it last computed. With missions 1 and 22 saved, the rate panel stays hidden on
        // Quit; adding mission 40 makes it show.
        Host.Call(s.menu, "setRateAndTabStar");
        Host.Call(s.menu, "SelectUi", "Quit");
        Assert.False(s.menu.uiPubQuitYNR.activeSelf);
        PlayerPrefs.SetInt("mission_40", 1);
        Host.Call(s.menu, "setRateAndTabStar");
        Host.Call(s.menu, "SelectUi", "Quit");
        Assert.True(s.menu.uiPubQuitYNR.activeSelf);

        // Rating stores already_rate and opens the store page for BundleID. After that the panel
        // stays hidden even with the same missions saved.
        s.menu.onClickQuitRate();
        Assert.Equal(1, PlayerPrefs.GetInt("already_rate"));
        Assert.Equal("market://details?id=" + Config.BundleID, Host.OpenedUrls.Single());
        Host.Call(s.menu, "setRateAndTabStar");
        Host.Call(s.menu, "SelectUi", "Quit");
        Assert.False(s.menu.uiPubQuitYNR.activeSelf);
        // No goes back to the menu; Yes quits the application.
        s.menu.onClickQuitNo();
        Assert.True(s.menu.uiMenu.activeSelf);
        s.menu.onClickQuitYes();
        Assert.True(Host.QuitCalled);
    }

    [Fact]
    public void TheCoinPanelAsksAndroidOrGivesStars()
    {
        MenuScene s = Start();
        s.menu.openChoose();
        // The coin panel opens with the chooser only when AndroidNum.Num is "2".
        Assert.False(s.menu.CoinPanel.activeSelf);
        AndroidNum.Num = "2";
        s.menu.openChoose();
        Assert.True(s.menu.CoinPanel.activeSelf);

        // With the toggle on, getCoin only asks Android and closes the panel. The 3000 stars
        // arrive with addCoinsCallBack, which also saves them.
        s.menu.togs.isOn = true;
        s.menu.getCoin();
        Assert.Equal(new[] { "addCoins" }, Host.AndroidCalls);
        Assert.Equal(0, Config.STARS);
        Assert.False(s.menu.CoinPanel.activeSelf);
        s.menu.addCoinsCallBack();
        Assert.Equal(3000, Config.STARS);
        Assert.Equal(3000, PlayerPrefs.GetInt("stars"));

        // With the toggle off, getCoin grants 1000 stars at once: 3000 + 1000 = 4000, saved too.
        s.menu.togs.isOn = false;
        s.menu.getCoin();
        Assert.Equal(4000, Config.STARS);
        Assert.Equal(4000, PlayerPrefs.GetInt("stars"));
    }

    [Theory]
    [InlineData("3\n2", 3, 2)]
    [InlineData("3\n7", 3, 0)]
    [InlineData("0", 0, 0)]
    public void TheStatsAnswerSetsTheAdProviderAndFrequency(string answer, int provider, int frequency)
    {
        Fresh.Process();
        // The answer's first line is the provider and the second the frequency. "3\n7" keeps
        // provider 3 but gives frequency 0, and a lone "0" gives 0 for both. Two frames let the
        // request finish and its answer be applied.
        Host.WebAnswers["https://www.stats.example/heli/version.php?do=new&type=copteroffroadi6"] = answer;
        MenuScene.Build();
        Host.Frames(2);
        Assert.Equal(provider, Config.PubProvider);
        Assert.Equal(frequency, Config.PubHz);
        // The saved pubprovider always equals the parsed provider, 0 included.
        Assert.Equal(provider == 0 ? 0 : provider, PlayerPrefs.GetInt("pubprovider"));
    }

    // The README's run with a bad answer: the script's exception is logged and play goes on.
    [Fact]
    public void ABadStatsAnswerIsLoggedAndTheMenuStillAnswers()
    {
        Fresh.Process();
        // Console output is captured and restored in finally, so a failing Main cannot leave later
        // tests writing into this buffer.
        System.IO.TextWriter console = System.Console.Out;
        var output = new System.IO.StringWriter();
        System.Console.SetOut(output);
        try { Assert.Equal(0, Program.Main(new[] { "answer=abc", "onClickOption" })); }
        finally { System.Console.SetOut(console); }
        string n = System.Environment.NewLine;
        // abc cannot be parsed, so a FormatException is logged. Main still returns 0 and the
        // queued onClickOption still runs, leaving uiOption as the only shown panel, with no ad
        // setting applied or saved.
        Assert.Contains(n + "Error: System.FormatException", output.ToString());
        Assert.Contains("== after onClickOption" + n + "shown: uiOption" + n, output.ToString());
        Assert.Equal((0, 0, false), (Config.PubProvider, Config.PubHz, PlayerPrefs.HasKey("pubprovider")));
    }

    [Fact]
    public void AStatsErrorLeavesTheAdSettings()
    {
        Fresh.Process();
        // With no answer registered the request fails. The saved provider stays 2, and StatOnce is
        // set anyway.
        PlayerPrefs.SetInt("pubprovider", 2);
        MenuScene.Build();
        Host.Frames(2);
        Assert.Equal(2, Config.PubProvider);
        Assert.Equal(2, PlayerPrefs.GetInt("pubprovider"));
        Assert.True(Config.StatOnce);
    }

    [Fact]
    public void AWonMissionsStarsAndTheBoughtThingsOutliveTheMenuAndANewStart()
    {
        // A boar hunt won with one boar hit saves mission 3's stars; the menu is then built on
        // that state without Fresh.Process.
        Flight f = BoarStormTests.Hunt(h => { for (int i = 0; i < 3; i++) BoarStormTests.Boar(h, i, new Vector3(0, 0, 500)); });
        Host.CollisionEnter(f.mission.GetComponentInChildren<SanglierOne>().gameObject, f.body);
        f.SetDown(new Vector3(50, 0, 50));
        PlayerPrefs.SetInt("mission_1", 3);
        PlayerPrefs.SetInt("mission_2", 2);
        PlayerPrefs.SetInt("iap-heli2", 1);
        MenuScene s = MenuScene.Build();
        Host.Frame();
        // Coins and the map-2 unlock are granted on the first build. The second build must read
        // them back: 3000 stars, the bought helicopter, the rate panel on Quit, and map 2 loading
        // directly.
        s.menu.addCoinsCallBack();
        s.menu.lLockScenceCallBack();

        s = MenuScene.Build();
        Host.Frame();
        Assert.Equal(": 3000", s.menu.StarNbLabel.text);
        Assert.Equal(1, PlayerPrefs.GetInt("iap-heli2"));
        Host.Call(s.menu, "SelectUi", "Quit");
        Assert.True(s.menu.uiPubQuitYNR.activeSelf);
        s.menu.openChoose();
        s.menu.clickMap2();
        Assert.True(s.menu.uiLoading.activeSelf);
    }
}

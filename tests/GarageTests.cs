/*
 * Builds the Garage scene with fifteen CarInfo cars and checks how CamGarage shows, unlocks, buys,
 * colours and leaves them. Open starts a fresh process and writes the save before Garage builds
 * the scene, so the controller reads it on its first frame. Go steps through the carousel with a
 * full swap each time. Touch feeds the picker and the view drag through the mouse. Config,
 * PlayerPrefs and the Host's records of Android calls, logs and scenes hold what each action
 * leaves behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgressBar;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class GarageTests
{
    // The cars as the Garage scene holds them: 0 free; 1, 2 and 7 to 11 for stars; 3 and 4 for
    // a completed map 1 / 2; 5 after a day since the first launch; 6 on a date; 12 to 14 bought.
    static readonly int[] Stars = { 0, 10, 20, 0, 0, 0, 0, 30, 30, 30, 30, 30, 50, 50, 50 };

    static GameObject Obj(string name) { return new GameObject(name); }
    static Text Label(string name) { return Obj(name).AddComponent<Text>(); }

    /// <summary>The Garage scene: StartUp, the event system, the camera with the controller and its music, cars, points, panels, labels.</summary>
    static CamGarage Garage()
    {
        MenuScene.RegisterResources();
        Host.BeginScene();
        Obj("StartUp").AddComponent<StartUp>();
        Obj("EventSystem").AddComponent<EventSystem>();
        GameObject cam = Obj("Main Camera");
        cam.AddComponent<AudioSource>();
        CamGarage g = cam.AddComponent<CamGarage>();
        for (int i = 0; i < 15; i++)
        {
            CarInfo c = Obj("Heli" + (i + 1)).AddComponent<CarInfo>();
            c.ID = "heli" + (i + 1);
            c.defaultColor = new Color(i / 15f, 0.2f, 0.3f);
            c.MainTexture = new Material(Shader.Find("Standard"));
            // Only car 2 cannot be coloured; the picker hides when the carousel reaches it.
            c.canColor = i != 2;
            // The stats grow with the index, so car 1 shows 41, 51 and 61.
            c.Acc100 = 40 + i; c.Speed100 = 50 + i; c.Hand100 = 60 + i;
            c.StarToUnlock = Stars[i];
            c.CompleteMapUnlock = i == 3 || i == 4;
            // Offsets the map so that car 3 needs map 1 and car 4 map 2; for the other cars
            // CompleteMapUnlock is false.
            c.mapNubmerUnlock = i - 2;
            c.TimeToUnlock = i == 5; c.TimeToUnlockDay = 1; c.DateToUnlock = i == 6;
            g.allCars.Add(c.gameObject);
            g.allPoints.Add(Obj("Point" + i).AddComponent<Image>());
        }
        g.image = Obj("image");
        g.gameobjectLock = Obj("Lock");
        g.gameobjectLockTime = Obj("LockTime");
        g.gameobjectLockDate = Obj("LockDate");
        g.gameObjectLockMap = Obj("LockMap");
        g.starUnlock = Obj("StarUnlock");
        g.gameobjectLockColor = Obj("LockColor");
        g.guiColorPick = Obj("ColorPick").AddComponent<GUITexture>();
        g.guiColorPickLock = Obj("ColorPickLock").AddComponent<GUITexture>();
        g.txtColorPick = new Texture2D(281, 281);
        for (int x = 0; x < 281; x++)
            for (int y = 0; y < 281; y++) g.txtColorPick.SetPixel(x, y, new Color(x / 280f, y / 280f, 0));
        ProgressBarBehaviour[] bars = new[] { "Acc", "Speed", "Hand" }.Select(n => Obj(n).AddComponent<ProgressBarBehaviour>()).ToArray();
        g.progressAcc = bars[0]; g.progressSpeed = bars[1]; g.progressHand = bars[2];
        g.carName = Label("carName");
        g.BuyALL = Obj("BuyALL");
        g.txtStarU = Label("txtStarU");
        g.txtStars = Label("txtStars");
        g.txtTimeUnlock = Label("txtTimeUnlock");
        g.txtMapUnlock = Label("txtMapUnlock");
        g.pointOn = new Sprite { name = "on" };
        g.pointOff = new Sprite { name = "off" };
        Host.EndScene();
        Host.Frame();
        return g;
    }

    /// <summary>A new process whose save holds what saved() writes, opening the garage.</summary>
    static CamGarage Open(int stars = 0, Action saved = null)
    {
        Fresh.Process();
        PlayerPrefs.SetInt("stars", stars);
        saved?.Invoke();
        // The save is written before the scene is built so that the controller's start reads it.
        return Garage();
    }

    /// <summary>Next until the car shows, each swap played out.</summary>
    static void Go(CamGarage g, int car)
    {
        // Each swap is given 0.2 s, longer than the eight 0.02 s frames its animation takes.
        while (g.currentCar < car) { g.NextCar(); Host.Run(0.2f); }
    }

    static CarInfo Info(CamGarage g, int car) { return g.allCars[car].GetComponent<CarInfo>(); }

    static void Touch(float x, float y, bool press)
    {
        Input.mousePosition = new Vector3(x, y, 0);
        // Only presses; the caller releases, so further calls act as a drag while held.
        if (press) Input.Press(KeyCode.Mouse0);
        Host.Frame();
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ArrivingRecordsTheVisitRestoresTheColoursAndResumesTheMusic(bool mutedMusic)
    {
        Fresh.Process();
        PlayerPrefs.SetInt("mutemusic", mutedMusic ? 1 : 0);
        MenuScene menu = MenuScene.Build();
        Host.Frame();
        // The garage is expected to go on from the menu's music time of 12.5 s, or from 0 with
        // music muted.
        menu.menu.GetComponent<AudioSource>().time = 12.5f;
        menu.menu.onClickGarage();
        Assert.Equal("Garage", Host.ActiveScene);
        Host.UnloadScene();
        CamGarage g = Garage();
        float resumed = mutedMusic ? 0 : 12.5f;
        Assert.Equal(resumed, g.GetComponent<AudioSource>().time);
        Assert.Equal(!mutedMusic, g.GetComponent<AudioSource>().isPlaying);
        // On arrival only car 0 and its point are on.
        Assert.Equal(new[] { true }.Concat(Enumerable.Repeat(false, 14)), g.allCars.Select(c => c.activeSelf));
        Assert.Equal(new[] { "on" }.Concat(Enumerable.Repeat("off", 14)), g.allPoints.Select(p => p.sprite.name));
        Assert.Equal("0", g.txtStars.text);
        Assert.Equal(Info(g, 0).defaultColor, Info(g, 0).MainTexture.color);
        g.SetColor(new Color(0.1f, 0.2f, 0.3f));

        for (int visit = 1; visit <= 5; visit++)
        {
            Assert.Equal(1f, PlayerPrefs.GetFloat("visitedGarage"));
            Assert.Equal(visit, PlayerPrefs.GetInt("VisitGarageCount"));
            // Each arrival counts the visit; launchGarage follows the count but stops at 4.
            Assert.Equal(Math.Min(visit, 4), PlayerPrefs.GetInt("launchGarage"));
            g.clickBack();
            Host.UnloadScene();
            g = Garage(); // back through the menu, whose scene is left out here
            // A colour chosen for car 0 is kept for it on every later visit, while car 1 keeps its
            // default.
            Assert.Equal(new Color(0.1f, 0.2f, 0.3f), Info(g, 0).MainTexture.color);
            Assert.Equal(Info(g, 1).defaultColor, Info(g, 1).MainTexture.color);
            Assert.Equal(resumed, g.GetComponent<AudioSource>().time);
        }
    }

    [Fact]
    public void TheMenusTestMoveOpensTheGarageOnItsHelicopter()
    {
        Fresh.Process();
        MenuScene menu = MenuScene.Build();
        menu.menu.testMove = true;
        Host.Frame();
        Assert.Equal("Garage", Host.ActiveScene);
        Host.UnloadScene();
        CamGarage g = Garage();
        // The menu's testMove opens the garage on car 5.
        Assert.Equal(5, g.currentCar);
        Assert.True(g.allCars[5].activeSelf && !g.allCars[0].activeSelf);
        Assert.Equal(0, GarageAnalytics.heliName);
    }

    [Fact]
    public void EachCarShowsItsStatsNameAndStarPriceAndItsLockAfterAMoment()
    {
        CamGarage g = Open();
        Assert.Equal(1, Config.CAR);
        Assert.True(g.guiColorPick.gameObject.activeSelf);
        g.NextCar();
        Assert.Equal(new[] { 41f, 51f, 61f }, new[] { g.progressAcc.Value, g.progressSpeed.Value, g.progressHand.Value });
        Assert.Equal("Ranger", g.carName.text);
        Assert.Equal("or 10", g.txtStarU.text);
        // The lock is still hidden 0.16 s after the swap and shown by 0.2 s; a locked car does not
        // become Config.CAR.
        Host.Run(0.16f);
        Assert.False(g.gameobjectLock.activeSelf);
        Host.Run(0.04f);
        Assert.True(g.gameobjectLock.activeSelf && g.starUnlock.activeSelf);
        Assert.Equal(1, Config.CAR);
        Go(g, 2);
        Assert.False(g.guiColorPick.gameObject.activeSelf);
    }

    [Theory]
    [InlineData("owned", 1, true)]
    [InlineData("map 1 done", 3, true)]
    [InlineData("map 1 done", 4, false)]
    [InlineData("", 3, false)]
    public void ACarUnlocksByItsMapOrOwnershipAndOtherwiseShowsItsLock(string save, int car, bool unlocked)
    {
        CamGarage g = Open(0, () =>
        {
            if (save == "owned") PlayerPrefs.SetInt("iap-heli" + (car + 1), 1);
            // Missions 1 to 20 saved at 2 complete map 1, which unlocks car 3 but not car 4, which
            // needs map 2.
            if (save == "map 1 done") for (int id = 1; id <= 20; id++) PlayerPrefs.SetInt("mission_" + id, 2);
        });
        // Added only after the garage is open, so the map check comes from this object.
        Obj("Managers").AddComponent<checkCompleteLevels>();
        Go(g, car);
        Color color = Info(g, car).MainTexture.color;
        Assert.Equal(unlocked, Config.CAR == car + 1);
        // An unlocked car becomes the current car, and the car number and its colour are saved.
        Assert.Equal(unlocked, PlayerPrefs.GetInt("car") == car + 1 && PlayerPrefs.GetFloat("color-r") == color.r);
        Assert.Equal(!unlocked, g.gameobjectLock.activeSelf);
        Assert.Equal(!unlocked && car > 2, g.gameObjectLockMap.activeSelf);
        if (car > 2) Assert.Equal("Complete every mission of map " + (car - 2) + " to unlock it", g.txtMapUnlock.text);
    }

    [Theory]
    [InlineData(5, "LockTime")]
    [InlineData(6, "LockDate")]
    public void TimeAndDateLocksHoldWhateverTheSaveHolds(int car, string panel)
    {
        CamGarage g = Open(500, () =>
        {
            PlayerPrefs.SetInt("iap-heli" + (car + 1), 1);
            // Even owning the car, holding 500 stars and every mission of maps 1 and 2 leaves cars
            // 5 and 6 locked behind their panels.
            for (int id = 1; id <= 40; id++) PlayerPrefs.SetInt("mission_" + id, 3);
        });
        Obj("Managers").AddComponent<checkCompleteLevels>();
        Go(g, car);
        Host.Run(5f);
        Assert.True(GameObject.Find(panel).activeSelf);
        Assert.NotEqual(car + 1, Config.CAR);
        Assert.NotEqual(car + 1, PlayerPrefs.GetInt("car"));
    }

    [Fact]
    public void TheUnlockTimerCountsDownEachSecond()
    {
        CamGarage g = Open();
        Go(g, 4);
        g.NextCar();
        // Car 5 is reached with a final NextCar and a single 0.25 s frame.
        Host.Frame(0.25f);
        string first = g.txtTimeUnlock.text;
        Assert.StartsWith("47 : 59 : 5", first);
        Host.Run(3f, 0.25f);
        // Reads "HH : MM : SS", with hours at 0, minutes at 5 and seconds at 10; after 3 s of 0.25
        // s frames the countdown is exactly 3 s lower.
        Func<string, TimeSpan> parse = t => new TimeSpan(int.Parse(t.Substring(0, 2)), int.Parse(t.Substring(5, 2)), int.Parse(t.Substring(10, 2)));
        Assert.Equal(TimeSpan.FromSeconds(3), parse(first) - parse(g.txtTimeUnlock.text));
    }

    [Fact]
    public void TheCarouselSwapsCarsWithAScaleAnimationAndStopsAtBothEnds()
    {
        CamGarage g = Open();
        // Previous on the first car stays on car 0.
        g.PreviousCar();
        Host.Frame();
        Assert.Equal(0, g.currentCar);
        Assert.True(g.allCars[0].activeSelf && g.image.activeSelf);
        g.NextCar();
        // A second Next during a swap is ignored, so the carousel stops at car 1. Four frames in,
        // the new car is at scale 0.3 and the old at 0.2; after eight frames it is at full size
        // and the old one is hidden.
        g.NextCar();
        Assert.Equal(1, g.currentCar);
        Assert.Equal(Vector3.zero, g.allCars[1].transform.localScale);
        Host.Frames(4);
        Assert.Equal(0.3f, g.allCars[1].transform.localScale.x, 3);
        Assert.Equal(0.2f, g.allCars[0].transform.localScale.y, 3);
        Host.Frames(4);
        Assert.Equal(Vector3.one, g.allCars[1].transform.localScale);
        Assert.False(g.allCars[0].activeSelf);
        Assert.Equal(new[] { "off", "on" }, g.allPoints.Take(2).Select(p => p.sprite.name));

        Go(g, 12);
        // The image hides on the bought cars 12 to 14 and is shown again on car 11. Next on car 14
        // stays there.
        Assert.False(g.image.activeSelf);
        Go(g, 14);
        g.NextCar();
        Host.Run(0.2f);
        Assert.Equal(14, g.currentCar);
        Assert.True(g.allCars[14].activeSelf);
        g.PreviousCar();
        Host.Run(0.2f);
        g.PreviousCar();
        Host.Run(0.2f);
        Assert.Equal(12, g.currentCar);
        Assert.False(g.allCars[13].activeSelf || g.allCars[14].activeSelf);
        g.PreviousCar();
        Assert.True(g.image.activeSelf);
    }

    [Fact]
    public void StarsBuyACarAndTooFewShowTheNeedStarsToast()
    {
        CamGarage g = Open(25);
        Go(g, 1);
        // With 25 stars, car 1 costs 10, leaving 15 on screen, in Config and in the save, and car
        // 1 becomes owned and current.
        g.clickStarCar();
        Assert.Equal(15, Config.STARS);
        Assert.Equal(15, PlayerPrefs.GetInt("stars"));
        Assert.Equal("15", g.txtStars.text);
        Assert.Equal(2, Config.CAR);
        Assert.Equal(1, PlayerPrefs.GetInt("iap-heli2"));
        Assert.False(g.gameobjectLock.activeSelf);

        Go(g, 2);
        // Car 2 costs 20, more than 15: only the toast is sent, and nothing is spent or changed.
        g.clickStarCar();
        Assert.Equal(new[] { "showToast(You need more stars to unlock this helicopter)" }, Host.AndroidCalls);
        Assert.Equal(15, Config.STARS);
        Assert.Equal(2, Config.CAR);
        Assert.True(g.gameobjectLock.activeSelf);
        g.PreviousCar();
        Host.Run(0.2f);
        Assert.False(g.gameobjectLock.activeSelf);
    }

    [Fact]
    public void PaidCarsWaitForThePurchasesAnswer()
    {
        CamGarage g = Open(100);
        Go(g, 12);
        g.clickStarCar();
        // Buying sends only the two Android calls and hides BuyALL; stars, car and save stay
        // unchanged until a callback comes.
        g.Buy();
        Host.Run(1f);
        Assert.Equal(new[] { "BuyBuy", "BuyAll" }, Host.AndroidCalls);
        Assert.False(g.BuyALL.activeSelf);
        Assert.Equal(100, Config.STARS);
        Assert.Equal(1, Config.CAR);
        Assert.True(g.gameobjectLock.activeSelf);
        Assert.DoesNotContain(PlayerPrefs.All.Keys, k => k.StartsWith("iap-"));

        // The single-car callback owns and selects car 12, saved as heli13. The all-cars callback
        // then saves all fifteen, so car 13 becomes current.
        g.BuyBuyCallBack();
        Assert.Equal(13, Config.CAR);
        Assert.Equal(1, PlayerPrefs.GetInt("iap-heli13"));
        Assert.False(g.gameobjectLock.activeSelf);
        g.BuyAllCallBack();
        Assert.All(Enumerable.Range(1, 15), i => Assert.Equal(1, PlayerPrefs.GetInt("iap-heli" + i)));
        Go(g, 13);
        Assert.Equal(14, Config.CAR);
        Assert.False(g.gameobjectLock.activeSelf);
    }

    [Fact]
    public void ThePickerEnlargesOnAPressPicksTheColourUnderTheFingerAndShrinks()
    {
        CamGarage g = Open();
        Assert.Equal(128f, g.guiColorPick.pixelInset.width, 3);
        // A press on the small 128-wide picker enlarges it to 320.
        Touch(1190, 630, true);
        Rect big = g.guiColorPick.pixelInset;
        Assert.Equal(320f, big.height, 3);
        // 80 right of centre in a 320-wide picker is 0.5 + 80/320 = 0.75 across, and 80 below is
        // 0.25 up, so the colour is (0.75, 0.25, 0). It goes to the car's material, to Config and
        // to the save; releasing shrinks the picker.
        Touch(big.center.x + 80, big.center.y - 80, false);
        Color picked = new Color(0.75f, 0.25f, 0);
        Assert.Equal(picked, Info(g, 0).MainTexture.color);
        Assert.Equal(picked, Config.COLORCAR);
        Assert.Equal(0.25f, PlayerPrefs.GetFloat("color-heli1-g"), 4);
        Assert.Equal(0.75f, PlayerPrefs.GetFloat("color-r"), 4);
        Input.Release(KeyCode.Mouse0);
        Host.Frame();
        Assert.Equal(128f, g.guiColorPick.pixelInset.width, 3);
    }

    [Fact]
    public void ALockedColourShowsItsLockPanelInsteadOfThePicker()
    {
        CamGarage g = Open(0, () => PlayerPrefs.SetInt("iap-color", 0));
        Assert.True(g.guiColorPickLock.gameObject.activeSelf);
        // With the colour not bought, the press opens the lock panel and neither enlarges the
        // picker nor changes the colour.
        Touch(1190, 630, true);
        Host.Frame();
        Assert.True(g.gameobjectLockColor.activeSelf);
        Assert.Equal(128f, g.guiColorPick.pixelInset.width, 3);
        Assert.Equal(Info(g, 0).defaultColor, Info(g, 0).MainTexture.color);
        g.retourPurchaseOK("color");
        Assert.False(g.gameobjectLockColor.activeSelf || g.guiColorPickLock.gameObject.activeSelf);
    }

    [Fact]
    public void DraggingTurnsTheViewWithinItsPitchLimitsAndReleasedItKeepsTurning()
    {
        CamGarage g = Open();
        Transform cam = g.transform;
        Vector3 target = new Vector3(0, 0.5f, 0);
        // The view starts 5.6 from the point (0, 0.5, 0) at a pitch of 11.7451°.
        Assert.Equal(5.6f, (cam.position - target).magnitude, 3);
        Assert.Equal(11.7451f, cam.eulerAngles.x, 2);
        Touch(200, 300, true);
        float yaw = cam.eulerAngles.y;
        // Dragging 100 px right and 1000 down turns the view 10° in yaw and 15° in pitch.
        Touch(300, -700, false);
        Assert.Equal(26.7451f, cam.eulerAngles.x, 2);
        Assert.Equal(10f, Mathf.DeltaAngle(yaw, cam.eulerAngles.y), 2);
        // Dragging 2000 up would lower the pitch by 30°, but it stops at 1.7451°, still facing the
        // point.
        Touch(300, 1300, false);
        Assert.Equal(1.7451f, cam.eulerAngles.x, 2);
        Assert.True(Vector3.Distance((target - cam.position).normalized, cam.forward) < 1e-4f);
        Input.Release(KeyCode.Mouse0);
        Host.Frame();
        yaw = cam.eulerAngles.y;
        // Once released, the view keeps the last drag's speed and turns another 10° in a second.
        Host.Run(1f);
        Assert.Equal(10f, Mathf.DeltaAngle(yaw, cam.eulerAngles.y), 2);
    }

    [Theory]
    [InlineData("clickBack", "Menu")]
    [InlineData("Escape", "Menu")]
    [InlineData("clickPlay", "FreeFlight")]
    public void LeavingKeepsTheMusicTimeAndLoadsTheNextScene(string how, string scene)
    {
        Fresh.Process();
        CamGarage g = Garage();
        AudioSource music = g.GetComponent<AudioSource>();
        music.time = 30f;
        if (how == "Escape") Input.Press(KeyCode.Escape);
        else Host.Call(g, how);
        Host.Frame();
        Assert.Equal(scene, Host.ActiveScene);
        Assert.Equal(30f, Config.AudioTime);
        Assert.False(music.isPlaying);
        // Leaving for the menu logs the exit event; leaving for the flight starts the session
        // instead.
        Assert.Equal(scene == "Menu", Host.Logs.Contains("Analytics: garage exit"));
        Assert.Equal(scene != "Menu", GarageAnalytics.startSession);
    }

    // The session starts with the game: the first garage left for the menu sends the exit event, a later one not.
    [Fact]
    public void TheGarageSendsItsExitEventOncePerSession()
    {
        Fresh.Process();
        for (int visit = 0; visit < 2; visit++)
        {
            // Two garage visits, each left with clickBack, still log the exit event only once.
            Host.UnloadScene();
            Garage().clickBack();
        }
        Assert.Single(Host.Logs.Where(l => l == "Analytics: garage exit"));
    }

    [Fact]
    public void TheUpdateButtonOpensTheStorePage()
    {
        CamGarage g = Open();
        g.clickUpdateGame();
        // The only URL expected is the store page for the game.
        Assert.Equal(new[] { "market://details?id=com.example.heli" }, Host.OpenedUrls);
    }
}

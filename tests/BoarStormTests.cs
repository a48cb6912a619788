using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The flight scene as it holds a mission: the objects that the missions look up by name, the
/// ground, the landing pad "EndMission" at (50, 0, 50), the Player in the air, and a marker whose
/// mission prefab (saved inactive) the build fills. Launch brings in its copy, read back into the fields.
/// </summary>
class Flight
{
    /// <summary>
    /// Set by the constructor and the mission builders; after Launch, mission, storm, zone, beacon,
    /// colis, camPos and stars refer to the launched copy, not to the prefab.
    /// </summary>
    public GameObject player, mission, skyNorm, skyRain, controls, beacon, pad, colis, camPos;
    public GameObject[] stars;
    /// <summary>
    /// The player's own box collider, used as the "other" collider in every trigger and collision
    /// the tests fire.
    /// </summary>
    public Collider body;
    public HelicopterController heli;
    public Write write;
    public CameraMove cam;
    public StartMission marker;
    public Clignote warn;
    public TempestMain storm;
    public TempestSlowmode zone;

    public Flight(Action<Flight> build)
    {
        // Order matters: the process and mission tables are reset before the scene opens, and
        // everything until EndScene counts as the scene's contents.
        Fresh.Process();
        InitMissions.setAllMissions();
        Host.BeginScene();
        // Layer 8 is the player's layer; the zone test shows a second layer-8 collider counted as
        // part of the player while a layer-0 one is ignored.
        player = new GameObject("Player") { layer = 8 };
        player.transform.position = new Vector3(0, 50, 0);
        heli = player.AddComponent<HelicopterController>();
        player.AddComponent<Rigidbody>();
        body = player.AddComponent<BoxCollider>();
        // A 2000 by 1 by 2000 box centred half a unit down, so its top face lies at y = 0;
        // SetDown's height of 0.5 puts a default unit box collider on it.
        BoxCollider ground = (BoxCollider)Other("Ground", 0);
        ground.center = new Vector3(0, -0.5f, 0);
        ground.size = new Vector3(2000, 1, 2000);
        GameObject camera = new GameObject("Main Camera");
        write = camera.AddComponent<Write>();
        cam = camera.AddComponent<CameraMove>();
        GameObject missions = new GameObject("Missions");
        missions.AddComponent<ManageMission>();
        marker = Child("Start", missions).AddComponent<StartMission>();
        controls = new GameObject("AllControls");
        new GameObject("GuiControl").AddComponent<ManageGUI>().AllControls = controls;
        pad = Child("EndMission", null, new Vector3(50, 0, 50));
        warn = pad.AddComponent<Clignote>();
        pad.AddComponent<MeshRenderer>();
        BoxCollider padBox = pad.AddComponent<BoxCollider>();
        // A trigger ten wide and four high; the storm test expects its Clignote warning to start
        // once the parcel is delivered.
        padBox.isTrigger = true;
        padBox.size = new Vector3(10, 4, 10);
        GameObject sky = new GameObject("SkyBox");
        skyNorm = Child("SkyNorm", sky);
        skyRain = Child("SkyRain", sky);
        // Only the normal sky starts active; the storm tests expect the two to swap while a storm
        // exists and to swap back when it is destroyed.
        skyRain.SetActive(false);
        marker.missionPrefab = mission = Host.Prefab("Mission");
        // Kept inactive so that its components do not run as scene objects; the build callback
        // then adds the mission's parts to it before EndScene.
        mission.SetActive(false);
        mission.AddComponent<AudioSource>();
        build(this);
        Host.EndScene();
    }

    public static GameObject Child(string name, GameObject parent, Vector3 position = default(Vector3))
    {
        GameObject g = new GameObject(name);
        if (parent != null) g.transform.parent = parent.transform;
        // Set after parenting, so the given position is in world space whatever the parent's own
        // position.
        g.transform.position = position;
        return g;
    }

    /// <summary>The storm mission with its beacon, parcel, camera place, slow zone and three stars.</summary>
    public void Storm()
    {
        storm = mission.AddComponent<TempestMain>();
        storm.audioOk = Child("Ok", mission).AddComponent<AudioSource>();
        storm.myBeacon = Child("Beacon", mission);
        // Put at the pad's position; the slow-zone test expects the beacon to end up there once
        // the parcel is delivered.
        storm.beaconPos2 = Child("BeaconPos2", mission, pad.transform.position).transform;
        storm.Colis = Child("Colis", mission, new Vector3(10, 0, 10));
        storm.CameraFirstPos = Child("CamPos", mission, new Vector3(0, 5, -10)).transform;
        GameObject zoneObject = Child("Zone", mission);
        zoneObject.AddComponent<TempestSlowmode>();
        BoxCollider zoneBox = zoneObject.AddComponent<BoxCollider>();
        zoneBox.isTrigger = true;
        zoneBox.size = new Vector3(10, 10, 10);
        // The three stars are only named here; the mission gets just the middle one, "Star1",
        // which the intro test expects to be hidden until the intro ends.
        for (int i = 0; i < 3; i++) Child("Star" + i, mission).AddComponent<TempestStar>();
        storm.Star2 = mission.transform.Find("Star1").gameObject;
    }

    /// <summary>The player enters the marker of the mission with this ID; the fields then hold the mission's copy.</summary>
    public void Launch(int id)
    {
        marker.ID = id;
        // Entering the marker with the player's body is what starts the mission; afterwards
        // "Mission" is looked up again because the object found is the game's copy, not the
        // prefab.
        Host.TriggerEnter(marker.gameObject, body);
        mission = GameObject.Find("Mission");
        storm = mission.GetComponent<TempestMain>();
        // A hunt mission has no TempestMain, so its lookups stop here and only mission and storm
        // (null) are updated.
        if (storm == null) return;
        zone = mission.GetComponentInChildren<TempestSlowmode>();
        beacon = Part("Beacon");
        colis = Part("Colis");
        camPos = Part("CamPos");
        stars = new[] { Part("Star0"), Part("Star1"), Part("Star2") };
    }

    /// <summary>
    /// Throws if the launched copy has no child of that name, since Find then yields null.
    /// </summary>
    public GameObject Part(string name) { return mission.transform.Find(name).gameObject; }

    /// <summary>The helicopter set down at this place, half a metre above the ground; a frame lets it see the ground.</summary>
    public void SetDown(Vector3 at)
    {
        player.transform.position = new Vector3(at.x, 0.5f, at.z);
        Host.Frame();
    }

    public static Collider Other(string name, int layer)
    {
        // Each call makes a new collider; layer 8 makes it count as the player, layer 0 as some
        // other object.
        return new GameObject(name) { layer = layer }.AddComponent<BoxCollider>();
    }
}

public class BoarStormTests
{
    /// <summary>
    /// Builds a SanglierOne under the mission with the four clips it plays, a Rigidbody and a
    /// skinned mesh child whose visibility the distance test reads; set runs before the scene ends
    /// so the boar starts with those options.
    /// </summary>
    internal static SanglierOne Boar(Flight f, int id, Vector3 position, Action<SanglierOne> set = null)
    {
        GameObject g = Flight.Child("Boar" + id, f.mission, position);
        Animation anim = g.AddComponent<Animation>();
        foreach (string clip in new[] { "idle1", "walk", "run", "death" }) anim.AddClip(new AnimationClip { name = clip }, clip);
        g.AddComponent<Rigidbody>();
        Flight.Child("Mesh", g).AddComponent<SkinnedMeshRenderer>();
        SanglierOne boar = g.AddComponent<SanglierOne>();
        boar.ID = id;
        if (set != null) set(boar);
        return boar;
    }

    internal static Flight Hunt(Action<Flight> boars)
    {
        // Mission ID 3 is the hunt; one frame after launch lets the mission's first update run
        // before the tests read it.
        Flight f = new Flight(s => { s.mission.AddComponent<SanglierMain>(); boars(s); });
        f.Launch(3);
        Host.Frame();
        return f;
    }

    [Fact]
    public void TheHuntCountsDownTheMissionTimeAndFailsWhenTimeIsUp()
    {
        Flight f = Hunt(s => { });
        Assert.Equal(3, Config.currentMISSION.Id);
        Assert.Equal("Drive quickly & safely to the goal", f.write.topLeftMsg);
        Assert.Equal("60.0", Config.winScore);
        // The 60 s countdown is written with one decimal: after 30 s it reads "30.0", and after
        // another 30 s the mission fails.
        Host.Run(30f);
        Assert.Equal("30.0", Config.winScore);
        Assert.False(f.write.hasFailedExplication);
        Host.Run(30f);
        // On failure the step goes back to 0, the mission copy is destroyed and the reason is
        // shown.
        Assert.Equal(0, Config.Step);
        Assert.Null(GameObject.Find("Mission"));
        Assert.True(f.write.hasFailedExplication);
        Assert.Equal("Time is up...", f.write.failedExplication);
        Assert.Equal("0.0", Config.winScore);
    }

    [Fact]
    public void AHuntStartedAfterALostOneShowsNoFailureReason()
    {
        Flight f = Hunt(s => { });
        Host.Run(61f);
        Assert.Contains(Host.GUI, d => d.text == "Time is up...");
        // Launching again after the loss must clear the "Time is up..." reason both from Write and
        // from what is drawn.
        f.Launch(3);
        Host.Frame();
        Assert.False(f.write.hasFailedExplication);
        Assert.DoesNotContain(Host.GUI, d => d.text == "Time is up...");
    }

    [Theory]
    [InlineData(0, 3)]
    [InlineData(2, 2)]
    [InlineData(3, 1)]
    public void FewerHitsEarnMoreStars(int hits, int stars)
    {
        Flight f = Hunt(s => { for (int i = 0; i < 3; i++) Boar(s, i, new Vector3(0, 0, 500)); });
        SanglierOne[] boars = f.mission.GetComponentsInChildren<SanglierOne>();
        // Each hit plays the mission's sound once. The cases expect 0 hits to give 3 stars, 2 hits
        // 2 stars and 3 hits 1 star, with the score holding the hit count.
        for (int i = 0; i < hits; i++) Host.CollisionEnter(boars[i].gameObject, f.body);
        Assert.Equal(hits, f.mission.GetComponent<AudioSource>().playCount);
        Host.Call(f.mission.GetComponent<SanglierMain>(), "MissionOK");
        Assert.Equal(stars, Config.winNbStar);
        Assert.Equal(hits.ToString(), Config.winScore);
    }

    [Fact]
    public void ABoarIsCountedOnceAndOnlyByThePlayerWhileTheMissionRuns()
    {
        Flight f = Hunt(s => { for (int i = 0; i < 3; i++) Boar(s, i, new Vector3(0, 0, 500)); });
        SanglierOne[] boars = f.mission.GetComponentsInChildren<SanglierOne>();
        SanglierOne a = boars[0], b = boars[1], c = boars[2];
        // The second hit on the same boar and a hit on b by a layer-0 rock both leave the score at
        // 1; only a's first player hit counts.
        Host.CollisionEnter(a.gameObject, f.body);
        Host.CollisionEnter(a.gameObject, f.body);
        Host.CollisionEnter(b.gameObject, Flight.Other("Rock", 0));
        Assert.Equal(1, Config.currentScore);
        Animation anim = a.GetComponent<Animation>();
        Assert.Equal("death", anim.playing);
        // A counted boar plays its death clip at double speed; the untouched one stays on idle1.
        Assert.Equal(2f, anim["death"].speed);
        Assert.Equal("idle1", b.GetComponent<Animation>().playing);
        // After the mission fails, a further player hit on c does not add to the score.
        Host.Call(f.mission.GetComponent<SanglierMain>(), "missionFAILED");
        Host.CollisionEnter(c.gameObject, f.body);
        Assert.Equal(1, Config.currentScore);
    }

    [Theory]
    [InlineData(false, "walk")]
    [InlineData(true, "run")]
    public void ABoarShowsNearThePlayerAndRunsItsCourseOnce(bool fast, string clip)
    {
        Flight f = Hunt(s =>
        {
            // The near boar is given a move type (walk when slow, run when fast); the far one at z
            // = 250 has none and stays idle.
            Boar(s, 4, new Vector3(0, 0, 50), o => { o.typeMoveSlow = !fast; o.typeMoveFast = fast; });
            Boar(s, 7, new Vector3(0, 0, 250));
        });
        SanglierOne near = f.Part("Boar4").GetComponent<SanglierOne>(), far = f.Part("Boar7").GetComponent<SanglierOne>();
        Animation farAnim = far.GetComponent<Animation>();
        // The expected 7 matches the far boar's ID of 7: its idle clip does not start at time 0.
        Assert.Equal(7f, farAnim["idle1"].time);
        Assert.Equal("idle1", farAnim.playing);
        SkinnedMeshRenderer mesh = far.GetComponentInChildren<SkinnedMeshRenderer>();
        Assert.False(mesh.enabled);
        Assert.Equal(clip, near.GetComponent<Animation>().playing);
        // One frame after launch the near boar has already moved from z = 50 to 51.
        Assert.Equal(51f, near.transform.position.z, 3);
        Assert.False(mesh.enabled);
        // The player moves to 230 m from the far boar, which shows its mesh; at z = -20 (270 m) it
        // hides again.
        f.player.transform.position = new Vector3(0, 0, 20);
        Host.Frames(25);
        Assert.True(mesh.enabled);
        // After 25 more frames the near boar has stopped at z = 71 and gone idle; putting the
        // player on it afterwards leaves it at 71, so the course does not run again.
        Assert.Equal(71f, near.transform.position.z, 3);
        Assert.Equal("idle1", near.GetComponent<Animation>().playing);
        f.player.transform.position = new Vector3(0, 0, -20);
        Host.Frame();
        Assert.False(mesh.enabled);
        f.player.transform.position = near.transform.position;
        Host.Frames(5);
        Assert.Equal(71f, near.transform.position.z, 3);
    }

    [Theory]
    [InlineData(true, 2f, 0f)]
    [InlineData(false, 50f, 3f)]
    public void ATurningBoarKeepsTurning(bool circle, float accRot, float aRot)
    {
        Flight f = Hunt(s => Boar(s, 1, new Vector3(0, 0, 50), o => { o.typeTurnCircle = circle; o.typeTurnZigZag = !circle; o.accRot = accRot; o.aRot = aRot; }));
        SanglierOne boar = f.mission.GetComponentInChildren<SanglierOne>();
        // With Hunt's frame, 29 more give 30 frames. A circle adds accRot each frame (30 × 2 =
        // 60°); a zig-zag adds sin(0.02·k·accRot)·aRot for frame k. The boar has no move type, so
        // it stays at z = 50.
        Host.Frames(29);
        float y = 0;
        for (int k = 1; k <= 30; k++) y += circle ? accRot : Mathf.Sin(0.02f * k * accRot) * aRot;
        Assert.Equal(0f, Mathf.DeltaAngle(y, boar.transform.eulerAngles.y), 2);
        Assert.Equal(50f, boar.transform.position.z);
    }

    internal static Flight Storm()
    {
        Flight f = new Flight(s => s.Storm());
        // Mission ID 20 is the storm.
        f.Launch(20);
        Host.Frame();
        return f;
    }

    internal static void EndIntro(Flight f)
    {
        // Waits past the 2 s before which a click cannot end the intro, then clicks for one frame.
        Host.Run(2.1f);
        Input.Press(KeyCode.Mouse0);
        Host.Frame();
        Input.Release(KeyCode.Mouse0);
    }

    [Theory]
    [InlineData(1f, 12f)]
    [InlineData(3f, 3f)]
    public void TheStormOpensOnTheIntroCameraUntilAClickAfter2sOr12s(float clickAt, float endAt)
    {
        Flight f = Storm();
        Assert.True(f.skyRain.activeSelf && !f.skyNorm.activeSelf);
        Assert.Equal("Fly to the top of the mountain", f.write.topLeftMsg);
        // The first of the three storm help texts; the slow-zone test expects the second and then
        // the third.
        Assert.Equal(FPLocalization.Instance.ArrayStrings["level_help_message_tempest"][0], f.write.instructionMsg);
        Assert.True(f.cam.isDecroche);
        Assert.Equal(f.camPos.transform.position, f.cam.transform.position);
        // The intro camera stands at the CamPos copy, detached from the helicopter, and looks
        // along (10, -3, 20).
        Assert.True(Vector3.Distance(new Vector3(10, -3, 20).normalized, f.cam.transform.forward) < 1e-4f);
        Assert.False(f.controls.activeSelf || f.beacon.activeSelf || f.stars[1].activeSelf);
        while (f.storm.StepIntro)
        {
            // Presses just before the frame that reaches clickAt. A click at 1 s is ignored and
            // the intro ends by itself at 12 s; a click at 3 s ends it at 3 s.
            if (Mathf.Abs(Time.time + 0.02f - clickAt) < 0.001f) Input.Press(KeyCode.Mouse0);
            Host.Frame();
            Input.Release(KeyCode.Mouse0);
        }
        Assert.InRange(Time.time, endAt - 0.001f, endAt + 0.021f);
        Assert.True(f.controls.activeSelf && f.beacon.activeSelf && f.stars[1].activeSelf);
        Assert.False(f.cam.isDecroche);
        Assert.Null(f.write.instructionMsg);
        // The first gust is expected between 3.4 and 3.6 s after the intro ends.
        Host.Run(3.4f);
        Assert.Equal(0, f.storm.isForceForce);
        Host.Run(0.2f);
        Assert.NotEqual(0, f.storm.isForceForce);
        f.heli.tempestRight = 0.2f;
        // Destroying the mission must restore the normal sky and reset the helicopter's
        // tempestRight to 0.
        UnityEngine.Object.Destroy(f.mission);
        Assert.True(f.skyNorm.activeSelf && !f.skyRain.activeSelf);
        Assert.Equal(0f, f.heli.tempestRight);
    }

    /// <summary>Frames for the given seconds, checking each push and roll step and timing the gusts and their pauses.</summary>
    static void Gusts(Flight f, Func<int> dir, Func<int> up, Func<float> roll, float upForce, float seconds, float pauseMin, float pauseMax)
    {
        Rigidbody rb = f.player.GetComponent<Rigidbody>();
        var lengths = new List<float>[] { new List<float>(), new List<float>() };
        float since = -1;
        for (float end = Time.time + seconds; Time.time < end;)
        {
            int d = dir(), u = up();
            float target = roll(), r = f.heli.tempestRight;
            // Velocity is zeroed before each frame so the next read holds only that frame's push:
            // 4500 × direction × 0.02 sideways and upForce × up × 0.02 upward.
            rb.velocity = Vector3.zero;
            Host.Frame();
            Assert.Equal(4500 * d * 0.02f, rb.velocity.x, 3);
            Assert.Equal(upForce * u * 0.02f, rb.velocity.y, 3);
            // The roll moves toward its target by at most 0.02 per frame, and during a gust the
            // target is 0.33 times the gust's direction.
            Assert.Equal(Mathf.MoveTowards(r, target, 0.02f), f.heli.tempestRight, 4);
            if (dir() != 0) Assert.Equal(0.33f * dir(), roll(), 4);
            // A gust starting or stopping closes the span since the previous change: a gust if it
            // was pushing before, a pause otherwise. The first change only starts the clock.
            if ((d != 0) != (dir() != 0))
            {
                if (since >= 0) lengths[d != 0 ? 0 : 1].Add(Time.time - since);
                since = Time.time;
            }
        }
        Assert.True(lengths[0].Count >= 2 && lengths[1].Count >= 2);
        // Gusts last 2.5 to 4.5 s and pauses fall in the caller's range, with slack for frames of
        // 0.02 s.
        Assert.All(lengths[0], l => Assert.InRange(l, 2.49f, 4.53f));
        Assert.All(lengths[1], l => Assert.InRange(l, pauseMin - 0.01f, pauseMax + 0.03f));
    }

    [Fact]
    public void StormGustsAlternateAndPushTheHelicopterOffTheGround()
    {
        Flight f = Storm();
        EndIntro(f);
        Gusts(f, () => f.storm.isForceForce, () => f.storm.isForceForceUP, () => f.storm.isForceRoll, 4400, 40f, 0.7f, 2.7f);
        // Once set down on the ground, eight seconds pass with the velocity and roll unchanged, so
        // no gust pushes a landed helicopter.
        f.SetDown(Vector3.zero);
        Vector3 v = f.player.GetComponent<Rigidbody>().velocity;
        float r = f.heli.tempestRight;
        Host.Run(8f);
        Assert.Equal(v, f.player.GetComponent<Rigidbody>().velocity);
        Assert.Equal(r, f.heli.tempestRight);
    }

    [Fact]
    public void LandingInTheSlowZoneStopsTheEngineAndFinishes3sLater()
    {
        Flight f = Storm();
        Host.TriggerEnter(f.zone.gameObject, f.body);
        Assert.True(f.storm.SlowMode && f.heli.ForceStopEngine);
        Assert.Equal("Land in the low-oxygen zone", f.write.topLeftMsg);
        Assert.Equal(FPLocalization.Instance.ArrayStrings["level_help_message_tempest"][1], f.write.instructionMsg);
        // At a height of 5.5 the helicopter counts as airborne: four seconds there do not deliver
        // the parcel.
        f.player.transform.position = new Vector3(0, 5.5f, 0);
        Host.Run(4f);
        Assert.True(f.colis.activeSelf);
        f.SetDown(Vector3.zero);
        // Still there after 2.94 s on the ground and gone by 5.94 s. Delivery then plays audioOk
        // once, moves on to objective 2, moves the beacon to the pad and starts the pad's warning.
        Host.Run(2.94f);
        Assert.True(f.colis.activeSelf);
        Assert.False(f.warn.isWarning);
        Host.Run(3f);
        Assert.False(f.colis.activeSelf);
        Assert.Equal(1, f.storm.audioOk.playCount);
        Assert.Equal("Land on the landing pad", f.write.topLeftMsg);
        Assert.Equal(2, f.write.topLeftNb);
        Assert.Equal(FPLocalization.Instance.ArrayStrings["level_help_message_tempest"][2], f.write.instructionMsg);
        Assert.Equal(f.pad.transform.position, f.beacon.transform.position);
        Assert.True(f.warn.isWarning);
    }

    [Fact]
    public void TheZoneCountsThePlayersCollidersAndAStarScoresOnce()
    {
        Flight f = Storm();
        Collider second = Flight.Other("Skid", 8), rock = Flight.Other("Rock", 0);
        // Only the player's layer counts: a layer-0 rock leaves SlowMode off.
        Host.TriggerEnter(f.zone.gameObject, rock);
        Assert.False(f.storm.SlowMode);
        Host.TriggerEnter(f.zone.gameObject, f.body);
        Host.TriggerEnter(f.zone.gameObject, second);
        // SlowMode holds while any player collider is inside: it stays on after the body leaves
        // and goes off when the skid leaves.
        Host.TriggerExit(f.zone.gameObject, f.body);
        Assert.True(f.storm.SlowMode);
        Host.TriggerExit(f.zone.gameObject, second);
        Assert.False(f.storm.SlowMode);
        // An extra exit while the count is already zero must not carry over: the next enter and
        // exit pair behaves as before.
        Host.TriggerExit(f.zone.gameObject, second);
        Host.TriggerEnter(f.zone.gameObject, f.body);
        Host.TriggerEnter(f.zone.gameObject, second);
        Host.TriggerExit(f.zone.gameObject, f.body);
        Assert.True(f.storm.SlowMode);
        Host.TriggerExit(f.zone.gameObject, second);
        Assert.False(f.storm.SlowMode);

        // A star ignores other layers, scores once on the player's first touch, hides itself and
        // plays the mission sound; the second touch adds nothing.
        Host.TriggerEnter(f.stars[0], rock);
        Host.TriggerEnter(f.stars[0], f.body);
        Host.TriggerEnter(f.stars[0], f.body);
        Assert.False(f.stars[0].activeSelf);
        Assert.Equal(1, Config.currentScore);
        Assert.Equal(1, f.mission.GetComponent<AudioSource>().playCount);
    }

    [Theory]
    [InlineData(3, 3)]
    [InlineData(2, 2)]
    [InlineData(1, 1)]
    public void MoreStarsPickedEarnMoreStars(int picked, int stars)
    {
        Flight f = Storm();
        EndIntro(f);
        Host.Frame();
        // Each case expects the stars earned to equal the stars picked, the score to hold that
        // count, and no invoke to be left pending after MissionOK.
        for (int i = 0; i < picked; i++) Host.TriggerEnter(f.stars[i], f.body);
        Host.Call(f.storm, "MissionOK");
        Assert.Equal(stars, Config.winNbStar);
        Assert.Equal(picked.ToString(), Config.winScore);
        Assert.False(f.storm.IsInvoking());
    }

    static TempestSimple Rescue()
    {
        GameObject g = new GameObject("Rescue");
        TempestSimple t = g.AddComponent<TempestSimple>();
        // RescueHeli serves as the mission whose Step TempestSimple reads.
        t.myMission = g.AddComponent<RescueHeli>();
        return t;
    }

    [Fact]
    public void TheRescueStormGustsFrom3sAfterAwake()
    {
        TempestSimple t = null;
        Flight f = new Flight(s => t = Rescue());
        Assert.True(f.skyRain.activeSelf && !f.skyNorm.activeSelf);
        // Nothing gusts for the first 3.48 s after Awake; the rescue storm pushes up with 4200 and
        // pauses for 1 to 3 s.
        Host.Run(3.48f);
        Assert.Equal(0, t.isForceForce);
        Gusts(f, () => t.isForceForce, () => t.isForceForceUP, () => t.isForceRoll, 4200, 40f, 1f, 3f);
        UnityEngine.Object.Destroy(t.gameObject);
        Assert.True(f.skyNorm.activeSelf && !f.skyRain.activeSelf);
        Assert.Equal(0f, f.heli.tempestRight);
    }

    [Theory]
    [InlineData("ground")]
    [InlineData("step5")]
    [InlineData("findMission")]
    public void TheRescueStormIsSuspended(string why)
    {
        TempestSimple t = null;
        Flight f = new Flight(s => t = Rescue());
        // Each case suspends the storm for one reason: on the ground, mission step 5, or
        // findMission set. Step 1 is used for the cases that are not about the step.
        if (why == "ground") f.SetDown(Vector3.zero);
        t.myMission.Step = why == "step5" ? 5 : 1;
        t.findMission = why == "findMission";
        Host.Run(20f);
        Assert.Equal(Vector3.zero, f.player.GetComponent<Rigidbody>().velocity);
        Assert.Equal(0f, f.heli.tempestRight);
        // The invoke is still scheduled although 20 s brought no push or roll.
        Assert.True(t.IsInvoking());
    }
}

/*
 * Checks three mission pieces each on its own small scene. A CanadairFire loses life only while
 * water is in it and the drop control is held. A WaterTop resets the mission step when a boat on
 * the player layer with the right tag touches it. A WeaponSystem fires rockets from four launch
 * points in turn, limited by a reload delay, homing on a set target and faster in a car mission.
 * Each test starts a fresh process, builds its objects between BeginScene and EndScene, and then
 * drives frames, triggers and calls.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FireWaterRocketTests
{
    // ---- the water-bomber's fire ----

    [Fact]
    public void TheWaterDroppedWhileTheDropControlIsHeldBurnsTheFiresLifeDownOver2Point6Seconds()
    {
        Fresh.Process();
        Host.BeginScene();
        GameObject mission = new GameObject("Canadair", typeof(AudioSource), typeof(CanadairMain));
        GameObject fires = new GameObject("Fires");
        fires.transform.SetParent(mission.transform);
        GameObject fireObject = new GameObject("Fire");
        fireObject.transform.SetParent(fires.transform);
        GameObject colFire = new GameObject("ColFire");
        colFire.transform.SetParent(fireObject.transform);
        CanadairFire fire = fireObject.AddComponent<CanadairFire>();
        // Both particle emitters must be present: the fire switches both off when its life runs
        // out.
        fire.effect1 = new GameObject("Flames", typeof(ParticleEmitter)).GetComponent<ParticleEmitter>();
        fire.effect2 = new GameObject("Smoke", typeof(ParticleEmitter)).GetComponent<ParticleEmitter>();
        // Layer 14 marks the water; the layer-8 body entering the fire neither sets isPlayerIn nor
        // burns it down.
        Collider water = new GameObject("Water", typeof(BoxCollider)) { layer = 14 }.GetComponent<Collider>();
        Collider body = new GameObject("Body", typeof(BoxCollider)) { layer = 8 }.GetComponent<Collider>();
        Host.EndScene();
        CanadairMain main = mission.GetComponent<CanadairMain>();
        AudioSource sound = mission.GetComponent<AudioSource>();
        Host.Frame();

        Host.TriggerEnter(fireObject, body);
        main.onVidangeDown();
        // Holding the drop control with only the body inside leaves the life at 1 after a second.
        Host.Run(1f);
        Assert.False(fire.isPlayerIn);
        Assert.Equal(1f, fire.isLife);

        Host.TriggerEnter(fireObject, water);
        // With water inside but the drop control released, the life also stays at 1.
        main.onVidangeUp();
        Host.Run(1f);
        Assert.Equal(1f, fire.isLife);

        main.onVidangeDown();
        // Water plus a held drop burns life at 1/2.6 per second: 1.3 s takes it from 1 to 0.5.
        // Leaving the water stops the loss, and the fire keeps burning.
        Host.Run(1.3f);
        Assert.Equal(0.5f, fire.isLife, 2);
        Host.TriggerExit(fireObject, water);
        Host.Run(1f);
        Assert.Equal(0.5f, fire.isLife, 2);
        Assert.True(fire.effect1.emit && colFire.activeSelf);

        Host.TriggerEnter(fireObject, water);
        // The control is still held from before, so 1.4 s more makes 2.7 s in all, past 2.6. The
        // fire goes out once: effects stop, the sound plays once and ColFire is hidden.
        Host.Run(1.4f);
        Assert.True(fire.isLife <= 0f);
        Assert.False(fire.effect1.emit || fire.effect2.emit);
        Assert.Equal(1, sound.playCount);
        Assert.False(colFire.activeSelf);
        Assert.False(fire.isPlayerIn);
        // Water entering a fire that is already out no longer sets isPlayerIn.
        Host.TriggerEnter(fireObject, water);
        Assert.False(fire.isPlayerIn);
    }

    // ---- the water top ----

    [Theory]
    [InlineData(1, 8, "TopWater", true)]
    [InlineData(5, 8, "TopWater", true)]
    [InlineData(2, 8, "TopWater", false)]
    [InlineData(1, 9, "TopWater", false)]
    [InlineData(1, 8, "Untagged", false)]
    public void ABoatTouchingTheWaterTopFailsTheBoatSteps(int step, int layer, string tag, bool fails)
    {
        Fresh.Process();
        Host.BeginScene();
        new GameObject("Missions", typeof(ManageMission));
        new GameObject("Player", typeof(CarPhysics));
        GameObject top = new GameObject("WaterTop", typeof(BoxCollider), typeof(WaterTop));
        Collider boat = new GameObject("Boat", typeof(BoxCollider)) { layer = layer, tag = tag }.GetComponent<Collider>();
        Host.EndScene();
        Config.Step = step;

        Host.TriggerEnter(top, boat);

        Assert.Equal(fails ? 0 : step, Config.Step);
    }

    // ---- the rocket launcher ----

    class Flight
    {
        public WeaponSystem weapons;
        public ManageGUI gui;
        public Transform ladder, target;
        public GameObject[] m;
        public Texture ready, reload;
        public Rocket[] Rockets() { return Object.FindObjectsOfType<Rocket>(); }
    }

    static Flight Build(bool carMission = false)
    {
        Fresh.Process();
        var f = new Flight();
        GameObject prefab = Host.Prefab("Rocket");
        Rocket r = prefab.AddComponent<Rocket>();
        // The prefab's base speeds; the car-mission case expects 200, 90 and 135, twice the speed
        // and three times the seeking.
        r.MAX_VITESSE = 100f;
        r.VitesseChercheuseX = 30f;
        r.VitesseChercheuseY = 45f;
        Host.BeginScene();
        f.gui = new GameObject("GuiControl").AddComponent<ManageGUI>();
        f.gui.SecondBT = new GameObject("SecondBT").AddComponent<GUITexture>();
        f.gui.txtSecondBTReady = f.ready = new Texture();
        f.gui.txtSecondBTReload = f.reload = new Texture();
        new GameObject("Player").AddComponent<HelicopterController>().SpeedForward = 20f;
        f.ladder = new GameObject("PlayerLadder").transform;
        f.ladder.position = new Vector3(0, 10, 0);
        // Turned 90° about y, so the ladder faces +x. The launcher is expected 0.8 behind and 0.23
        // below it at (-0.8, 9.77, 0), and the sight 25 ahead at (24.2, 9.77, 0).
        f.ladder.rotation = Quaternion.Euler(0, 90, 0);
        GameObject all = new GameObject("AllTarget");
        // Two DemolitionHeliOne and one NoEscapeOne under AllTarget; the launcher is expected to
        // find two targets and one car target.
        foreach (System.Type t in new[] { typeof(DemolitionHeliOne), typeof(DemolitionHeliOne), typeof(NoEscapeOne) })
            new GameObject("T", t).transform.SetParent(all.transform);
        f.target = all.transform.GetChild(0);
        f.target.position = new Vector3(100, 20, 30);
        GameObject launcher = new GameObject("Weapons");
        f.m = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            f.m[i] = new GameObject("m" + (i + 1));
            f.m[i].transform.SetParent(launcher.transform);
            // Four launch points spaced one unit apart, fired in order m1 to m4.
            f.m[i].transform.localPosition = new Vector3(i - 1.5f, 0, 0);
        }
        f.weapons = launcher.AddComponent<WeaponSystem>();
        f.weapons.m1 = f.m[0]; f.weapons.m2 = f.m[1]; f.weapons.m3 = f.m[2]; f.weapons.m4 = f.m[3];
        f.weapons.RocketT = prefab;
        f.weapons.ViseurPos = new GameObject("Viseur").transform;
        f.weapons.isCarMission = carMission;
        Host.EndScene();
        // One frame lets the launcher pick up its targets, its position and the ready texture.
        Host.Frame();
        return f;
    }

    [Fact]
    public void TheLauncherFollowsTheLadderAndFiresHomingOrStraightRockets()
    {
        Flight f = Build();
        Assert.Equal(2, f.weapons.AllTarget.Length);
        Assert.Single(f.weapons.AllTargetCar);
        Assert.Same(f.ready, f.gui.SecondBT.texture);
        Assert.True(new Vector3(-0.8f, 9.77f, 0) == f.weapons.transform.position);
        Assert.True(new Vector3(24.2f, 9.77f, 0) == f.weapons.ViseurPos.position);

        f.weapons.currentTarget = f.target;
        Vector3 m1At = f.m[0].transform.position;
        f.weapons.Launch();
        Assert.False(f.m[0].activeSelf);
        Assert.Same(f.reload, f.gui.SecondBT.texture);
        Rocket homing = f.Rockets().Single();
        Assert.True(m1At == homing.transform.position);
        Assert.Same(f.target, homing.currentTarget);
        Assert.True(homing.isTeteChercheuse);
        Host.Frame();
        // The first frame moves the homing rocket 21.2 × 0.02 units; within a second it points at
        // the target to within 1°.
        Assert.Equal(21.2f * 0.02f, (homing.transform.position - m1At).magnitude, 3);
        Host.Run(1f);
        Assert.True(Vector3.Angle(homing.transform.forward, f.target.position - homing.transform.position) < 1f);

        f.weapons.currentTarget = null;
        // Just past the 2 s reload, with no target, the next rocket flies straight along the
        // ladder's +x, about 50.6 units in one second.
        Host.Run(1.05f);
        Vector3 m2At = f.m[1].transform.position;
        f.weapons.Launch();
        Rocket straight = f.Rockets().Single(r => r != homing);
        Assert.False(straight.isTeteChercheuse);
        Host.Run(1f);
        Assert.Equal(50.6f, straight.transform.position.x - m2At.x, 1);
        Assert.True((straight.transform.position - m2At).normalized == Vector3.right);
    }

    [Fact]
    public void OneShotIsAllowedEveryTwoSeconds()
    {
        Flight f = Build();
        f.weapons.Launch();
        // At 1.9 s the second launch is refused and m2 stays shown; at 2.05 s the ready texture is
        // back and m2 fires.
        Host.Run(1.9f);
        f.weapons.Launch();
        Assert.Single(f.Rockets());
        Assert.True(f.m[1].activeSelf);
        Assert.Same(f.reload, f.gui.SecondBT.texture);
        Host.Run(0.15f);
        Assert.Same(f.ready, f.gui.SecondBT.texture);
        f.weapons.Launch();
        Assert.Equal(2, f.Rockets().Length);
        Assert.False(f.m[1].activeSelf);
    }

    [Fact]
    public void AllFourReappear1Point5SecondsAfterTheFourthAndTheFirstFiresAgain()
    {
        Flight f = Build();
        for (int i = 0; i < 4; i++)
        {
            Assert.True(f.m[i].activeSelf);
            Vector3 from = f.m[i].transform.position;
            f.weapons.Launch();
            Assert.False(f.m[i].activeSelf);
            Assert.Contains(f.Rockets(), r => r.transform.position == from);
            if (i < 3) Host.Run(2.05f);
        }
        // After the fourth shot all four points stay hidden for 1.45 s and are back by 1.55 s. The
        // next shot, past the reload, comes from m1 again.
        Host.Run(1.45f);
        Assert.False(f.m[3].activeSelf);
        Host.Run(0.1f);
        Assert.True(f.m.All(m => m.activeSelf));
        Host.Run(0.5f);
        Vector3 m1At = f.m[0].transform.position;
        f.weapons.Launch();
        Assert.False(f.m[0].activeSelf);
        Assert.True(f.m[1].activeSelf);
        Assert.Contains(f.Rockets(), r => r.transform.position == m1At);
    }

    [Theory]
    [InlineData(false, 100f, 30f, 45f)]
    [InlineData(true, 200f, 90f, 135f)]
    public void CarMissionRocketsAreTwiceAsFastAndSeekThreeTimesHarder(bool car, float max, float seekX, float seekY)
    {
        Flight f = Build(car);
        f.weapons.Launch();
        Rocket r = f.Rockets().Single();
        Assert.Equal(max, r.MAX_VITESSE);
        Assert.Equal(seekX, r.VitesseChercheuseX);
        Assert.Equal(seekY, r.VitesseChercheuseY);
    }
}

// Missions from their marker to their end on the flight scene that Flight builds: the start that
// brings in the mission's objects, the win on the landing pad that saves its stars, the loss;
// and what the scene shows: the mission texts, the pad's blinking, the camera.
using System.Linq;
using UnityEngine;
using Xunit;

public class MissionTests
{
    [Fact]
    public void AMarkerBringsInItsMissionWhichStartsOnItAndAMarkerEnteredDuringItStartsNothing()
    {
        StartMission other = null;
        Flight f = new Flight(s =>
        {
            s.mission.AddComponent<SanglierMain>();
            other = Flight.Child("Start7", GameObject.Find("Missions")).AddComponent<StartMission>();
            other.ID = 7;
            other.missionPrefab = s.mission;
        });
        // Frames alone never start a mission.
        Host.Frames(5);
        Assert.Null(GameObject.Find("Mission"));
        Assert.Null(Config.currentMISSION);

        // Launch plus one frame starts mission 5 at step 1; winScore holds the time limit as text
        // with one decimal.
        f.Launch(5);
        Host.Frame();
        Assert.Equal(5, Config.currentMISSION.Id);
        Assert.Equal(1, Config.Step);
        Assert.Equal("Drive quickly & safely to the goal", f.write.topLeftMsg);
        Assert.Equal("60.0", Config.winScore);

        Host.TriggerEnter(other.gameObject, f.body);
        Assert.Equal(5, Config.currentMISSION.Id);
        Assert.Single(Object.FindObjectsOfType<SanglierMain>());
    }

    [Fact]
    public void LandingOnThePadWinsTheStormWhichSavesItsStarsAndGivesTheSkyBack()
    {
        Flight f = BoarStormTests.Storm();
        BoarStormTests.EndIntro(f);
        Host.Frame();
        // Two stars are collected before landing, so the win records 2.
        Host.TriggerEnter(f.stars[0], f.body);
        Host.TriggerEnter(f.stars[1], f.body);
        // Hovering 1.5 m over the pad does not end the mission, and landing at (60, 0, 50) counts
        // as off the pad, so the step stays 1.
        f.player.transform.position = new Vector3(50, 1.5f, 50);
        Host.Frames(3);
        f.SetDown(new Vector3(60, 0, 50));
        Host.Frames(3);
        Assert.Equal(1, Config.Step);

        // Landing at (52, 0, 48) is on the pad. The win sets step 0, saves 2 under mission_20 and
        // in tabStar at index 19 (the id minus one), removes the mission object and turns the rain
        // sky back to the normal one.
        f.SetDown(new Vector3(52, 0, 48));
        Assert.Equal(0, Config.Step);
        Assert.Equal(2, Config.winNbStar);
        Assert.Equal(2, PlayerPrefs.GetInt("mission_20"));
        Assert.Equal(2, GameObject.Find("Missions").GetComponent<ManageMission>().tabStar[19]);
        Assert.Null(GameObject.Find("Mission"));
        Assert.True(f.skyNorm.activeSelf && !f.skyRain.activeSelf);
    }

    [Fact]
    public void ASecondRunSavesItsStarsOnlyWhenMoreAndTheLevelCountsReadThem()
    {
        Flight f = BoarStormTests.Hunt(s => { for (int i = 0; i < 3; i++) BoarStormTests.Boar(s, i, new Vector3(0, 0, 500 + 10 * i)); });
        ManageMission manage = GameObject.Find("Missions").GetComponent<ManageMission>();
        checkCompleteLevels levels = new GameObject("Managers").AddComponent<checkCompleteLevels>();
        // Runs with 1, 3 and 0 boars hit. The first saves 2 stars, the second keeps 2 because its
        // result is not higher, and the third, with no boar hit, raises it to 3. checkArray
        // recounts after each run, so stars1 follows the saved best and map 1 stays complete.
        foreach (int hits in new[] { 1, 3, 0 })
        {
            // The first run reuses the mission Hunt already started; later runs lift the player
            // off the pad and launch mission 3 again.
            if (hits != 1)
            {
                f.player.transform.position = new Vector3(0, 50, 0);
                f.Launch(3);
                Host.Frame();
            }
            SanglierOne[] boars = f.mission.GetComponentsInChildren<SanglierOne>();
            for (int i = 0; i < hits; i++) Host.CollisionEnter(boars[i].gameObject, f.body);
            f.SetDown(new Vector3(50, 0, 50));
            int best = hits == 0 ? 3 : 2;
            Assert.Equal(best, PlayerPrefs.GetInt("mission_3"));
            Assert.Equal(best, manage.tabStar[2]);
            levels.checkArray();
            Assert.Equal(best, levels.stars1);
            Assert.Equal(1, levels.completeMap1);
        }
    }

    [Fact]
    public void AFireMissionLandedAfterABoarWinSavesNoStars()
    {
        StartMission fireMarker = null;
        Flight f = BoarStormTests.Hunt(s =>
        {
            for (int i = 0; i < 3; i++) BoarStormTests.Boar(s, i, new Vector3(0, 0, 500));
            fireMarker = Flight.Child("Start7", GameObject.Find("Missions")).AddComponent<StartMission>();
            fireMarker.ID = 7;
            fireMarker.missionPrefab = Host.Prefab("Canadair");
            fireMarker.missionPrefab.SetActive(false);
            fireMarker.missionPrefab.AddComponent<CanadairMain>();
        });
        // One boar hit and a landing win mission 3 with 2 stars.
        Host.CollisionEnter(f.mission.GetComponentInChildren<SanglierOne>().gameObject, f.body);
        f.SetDown(new Vector3(50, 0, 50));
        Assert.Equal(2, PlayerPrefs.GetInt("mission_3"));

        f.player.transform.position = new Vector3(0, 50, 0);
        Host.TriggerEnter(fireMarker.gameObject, f.body);
        Assert.Equal(7, Config.currentMISSION.Id);
        // Landing also ends the fire mission (step 0), yet no mission_7 key is written.
        f.SetDown(new Vector3(50, 0, 50));
        Assert.Equal(0, Config.Step);
        Assert.False(PlayerPrefs.HasKey("mission_7"));
    }

    /// <summary>
    /// Returns the one recorded GUI draw with that kind and text, or null; two matching draws would
    /// make SingleOrDefault throw.
    /// </summary>
    static Drawn Drawn(string kind, string text) { return Host.GUI.SingleOrDefault(d => d.kind == kind && d.text == text); }

    static void Near(Rect expected, Rect actual)
    {
        // Passes when the summed absolute differences of the four fields stay under 0.001; the
        // actual rect becomes the failure message.
        Assert.True(Mathf.Abs(expected.x - actual.x) + Mathf.Abs(expected.y - actual.y) + Mathf.Abs(expected.width - actual.width) + Mathf.Abs(expected.height - actual.height) < 1e-3f, actual.ToString());
    }

    [Fact]
    public void TheScreenShowsTheObjectiveTheInstructionBoxForItsSecondsAndTheFailureReason()
    {
        Flight f = BoarStormTests.Storm();
        Screen.width = 800;
        Screen.height = 480;
        string[] help = FPLocalization.Instance.ArrayStrings["level_help_message_tempest"];
        Host.Run(1f);
        // On an 800×480 screen the label sits at 2% of the width and height, half the width wide
        // and a tenth of the height tall: (16, 9.6, 400, 48).
        Near(new Rect(16, 9.6f, 400, 48), Drawn("Label", "Fly to the top of the mountain").rect);
        Assert.NotNull(Drawn("Box", help[0]));
        // The first help box lasts until the intro ends.
        BoarStormTests.EndIntro(f);
        Assert.Null(Drawn("Box", help[0]));
        Host.TriggerEnter(f.zone.gameObject, f.body);
        Host.Run(5.9f);
        // The second box, shown on entering the zone, spans 20–80% across and 20–40% down: (160,
        // 96, 480, 96). It is still up after 5.9 s and gone by 6.1 s.
        Near(new Rect(160, 96, 480, 96), Drawn("Box", help[1]).rect);
        Host.Run(0.2f);
        Assert.DoesNotContain(Host.GUI, d => d.kind == "Box");

        f = BoarStormTests.Hunt(s => { });
        // The hunt's limit: the objective still shows at 59.9 s and the failure text by 60.9 s,
        // matching a winScore of "60.0".
        Host.Run(59.9f);
        Assert.NotNull(Drawn("Label", "Drive quickly & safely to the goal"));
        Assert.Null(Drawn("Label", "Time is up..."));
        Host.Run(1f);
        Assert.NotNull(Drawn("Label", "Time is up..."));
    }

    [Fact]
    public void AfterTheStormsSlowModeLandingThePadBlinksUntilTheLandingOnIt()
    {
        Flight f = BoarStormTests.Storm();
        Renderer pad = f.pad.GetComponent<Renderer>();
        Host.TriggerEnter(f.zone.gameObject, f.body);
        f.SetDown(Vector3.zero);
        Host.Run(2.9f);
        while (!f.warn.isWarning) Host.Frame();
        Host.Run(0.1f);
        // Once the warning starts, the pad is sampled every 0.25 s: two samples on, two off, so it
        // blinks with a one-second period. Landing on it ends the mission and leaves it visible.
        var shown = new bool[8];
        for (int i = 0; i < 8; i++)
        {
            shown[i] = pad.enabled;
            Host.Run(0.25f);
        }
        Assert.Equal(new[] { true, true, false, false, true, true, false, false }, shown);
        f.SetDown(f.pad.transform.position);
        Assert.Equal(0, Config.Step);
        Host.Run(0.5f);
        Assert.True(pad.enabled);
    }

    [Fact]
    public void AfterTheStormsIntroTheCameraFollowsTheHelicopterFromBehindAndAbove()
    {
        Flight f = BoarStormTests.Storm();
        Host.Run(1f);
        // During the intro the camera sits exactly at camPos.
        Assert.Equal(f.camPos.transform.position, f.cam.transform.position);
        BoarStormTests.EndIntro(f);
        // Turned 90°, the helicopter faces +x. The camera ends 10 behind and 4 above at (-5, 34,
        // 5), looking along (10, -4, 0), that is straight at the helicopter.
        f.player.transform.rotation = Quaternion.Euler(0, 90, 0);
        f.player.transform.position = new Vector3(5, 30, 5);
        Host.Frame();
        Assert.True(Vector3.Distance(new Vector3(-5, 34, 5), f.cam.transform.position) < 1e-3f);
        Assert.True(Vector3.Distance(new Vector3(10, -4, 0).normalized, f.cam.transform.forward) < 1e-3f);
    }
}

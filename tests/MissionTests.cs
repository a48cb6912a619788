// Missions from their marker to their end on the flight scene that Flight builds: the start that
// brings in the mission's objects, the win on the landing pad that saves its stars, the loss.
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
        Host.Frames(5);
        Assert.Null(GameObject.Find("Mission"));
        Assert.Null(Config.currentMISSION);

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
        Host.TriggerEnter(f.stars[0], f.body);
        Host.TriggerEnter(f.stars[1], f.body);
        f.player.transform.position = new Vector3(50, 1.5f, 50);
        Host.Frames(3);
        f.SetDown(new Vector3(60, 0, 50));
        Host.Frames(3);
        Assert.Equal(1, Config.Step);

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
        foreach (int hits in new[] { 1, 3, 0 })
        {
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
}

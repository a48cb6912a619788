// The in-flight map (MapGui) on a flight scene built as the scene holds it, and the map
// chooser's totals (MapsProgress).
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapTests
{
    /// <summary>
    /// The flight scene at 1280 x height: StartUp places the Player at its saved pose (300, -600,
    /// heading 90), "Missions" holds three markers, the map object holds its 200 px button rect,
    /// its sound and MapGui. The menu built the missions earlier in the process.
    /// </summary>
    static MapGui Fly(int height = 720, int stars5 = 2)
    {
        Fresh.Process();
        Screen.width = 1280;
        Screen.height = height;
        PlayerPrefs.SetFloat("lastposx1", 300f);
        PlayerPrefs.SetFloat("lastposz1", -600f);
        PlayerPrefs.SetFloat("lastroty1", 90f);
        PlayerPrefs.SetInt("mission_5", stars5);
        InitMissions.setAllMissions();
        Config.missionsInit = true;
        MenuScene.RegisterResources();
        Host.BeginScene();
        StartUp start = new GameObject("StartUp").AddComponent<StartUp>();
        start.initCAR = true;
        start.MapN = 1;
        GameObject missions = new GameObject("Missions");
        missions.AddComponent<ManageMission>();
        // Mission 5 stands at (1000, 0, 500) and reads its stars from mission_5. Missions 18 and
        // 11 share the origin.
        Marker(missions, 5, 3, new Vector3(1000, 0, 500));
        Marker(missions, 18, 7, Vector3.zero);
        Marker(missions, 11, 9, Vector3.zero);
        GameObject g = new GameObject("Map");
        g.AddComponent<GuiButtonRect>().myRect = new Rect(1080, 0, 200, 200);
        g.AddComponent<AudioSource>();
        MapGui map = g.AddComponent<MapGui>();
        map.mapN = 1;
        map.garageButton = new GameObject("GarageButton");
        map.txtMap = new Texture { name = "map" };
        map.txtPlayer = new Texture { name = "player" };
        map.txtLevel = new Texture { name = "level" };
        map.txtStarOn = new Texture { name = "on" };
        map.txtStarOff = new Texture { name = "off" };
        Host.EndScene();
        Host.Frame();
        return map;
    }

    static void Marker(GameObject missions, int id, int nb, Vector3 position)
    {
        GameObject g = new GameObject("Mission" + id);
        g.transform.parent = missions.transform;
        g.transform.position = position;
        StartMission s = g.AddComponent<StartMission>();
        s.ID = id;
        s.nbMission = nb;
    }

    static Drawn[] Drawn(string texture) { return Host.GUI.Where(d => d.texture != null && d.texture.name == texture).ToArray(); }

    /// <summary>
    /// Compares each side of the rect to two decimal places.
    /// </summary>
    static void Near(Rect r, float x, float y, float w, float h)
    {
        Assert.Equal(x, r.x, 2);
        Assert.Equal(y, r.y, 2);
        Assert.Equal(w, r.width, 2);
        Assert.Equal(h, r.height, 2);
    }

    /// <summary>Where the GUI matrix a drawing was made with puts a screen point.</summary>
    static Vector3 Turned(Drawn d, float x, float y) { return d.matrix.MultiplyPoint(new Vector3(x, y, 0)); }

    [Theory]
    [InlineData(720, 660f)]
    [InlineData(600, 600f)]
    public void TheMapStartsWithTheSceneAndSizesItselfFromTheButtonAndTheScreen(int height, float whole)
    {
        MapGui map = Fly(height);
        Near(Drawn("map").Single().rect, 1080, 0, 200, 200);
        // The minimap's player icon is 20 px, a tenth of the 200 px button, centred in it at
        // (1170, 90).
        Near(Drawn("player").Single().rect, 1170, 90, 20, 20);

        map.wholemapShow();
        Host.Run(0.5f);
        // The whole map is expected to be 660 px wide at height 720 and 600 px at height 600,
        // anchored to the right edge. Its width covers 3000 world units and the icon is 5% of the
        // map. At 660, x 300 gives 620 + 66 + 330 − 16.5 = 999.5 across, and z −600 gives 132 +
        // 330 − 16.5 = 445.5 down.
        Near(Drawn("map").Single().rect, 1280 - whole, 0, whole, whole);
        Assert.Equal(3, Drawn("level").Length);
        Near(Drawn("player").Single().rect, 1280 - whole + 300 * whole / 3000 + whole / 2 - whole * 0.025f, 600 * whole / 3000 + whole / 2 - whole * 0.025f, whole * 0.05f, whole * 0.05f);
    }

    [Fact]
    public void TheMinimapCentresOnThePlayerAndTurnsItsIconByTheHeading()
    {
        Fly();
        Drawn[] drawn = Host.GUI.ToArray();
        Assert.Equal(new[] { "DrawTextureWithTexCoords", "DrawTexture" }, drawn.Select(d => d.kind));
        Assert.Equal("map", drawn[0].texture.name);
        // The texture coordinates centre on the player: x 300 gives 0.5 + 300/3000 = 0.6 and z
        // −600 gives 0.5 − 0.2 = 0.3. A 0.3-wide window around that point starts at (0.45, 0.15).
        Near(drawn[0].texCoords, 0.45f, 0.15f, 0.3f, 0.3f);
        Assert.Equal(Matrix4x4.identity, drawn[0].matrix);
        Assert.Equal("player", drawn[1].texture.name);
        // The icon's matrix turns it about its centre (1180, 100) by the heading: the point 10 px
        // right of the centre lands 10 px below it.
        Vector3 p = Turned(drawn[1], 1190, 100);
        Assert.Equal(1180f, p.x, 3);
        Assert.Equal(110f, p.y, 3);
    }

    [Fact]
    public void TheWholeMapGrowsShowsTheMissionsAndShrinksBack()
    {
        MapGui map = Fly();
        AudioSource sound = map.GetComponent<AudioSource>();
        map.wholemapShow();
        Assert.False(map.garageButton.activeSelf);
        Assert.Equal(1, sound.playCount);
        Host.Frame();
        float w = Drawn("map").Single().rect.width;
        // One frame into the animation the map is between its two sizes, and no mission markers
        // are drawn yet.
        Assert.True(w > 200 && w < 660);
        Assert.Empty(Drawn("level"));

        Host.Run(0.5f);
        Drawn[] levels = Drawn("level");
        // Mission 5 at (1000, 500) gives 620 + 220 + 330 − 16.5 = 1153.5 across and 330 − 110 −
        // 16.5 = 203.5 down. The two missions at the origin share (933.5, 313.5) and are pushed
        // 9.9 px apart in opposite directions.
        Near(levels[0].rect, 1153.5f, 203.5f, 33, 33);
        Near(levels[1].rect, 933.5f, 313.5f + 9.9f, 33, 33);
        Near(levels[2].rect, 933.5f + 9.9f, 313.5f - 9.9f, 33, 33);
        Drawn[] labels = Host.GUI.Where(d => d.kind == "Label").ToArray();
        // Each marker is labelled with its nbMission and drawn with three star textures, nine
        // stars in all.
        Assert.Equal(new[] { "3", "7", "9" }, labels.Select(l => l.text));
        Near(labels[0].rect, 1153.5f, 206.8f, 33, 19.8f);
        Assert.Same(Config.guiskin.GetStyle("GameLabelMission"), labels[0].style);
        Assert.Equal(16, labels[0].style.fontSize);
        Assert.Equal(9, Host.GUI.Count(d => d.texture != null && (d.texture.name == "on" || d.texture.name == "off")));
        // The player icon is drawn last, over the markers, and turned about its centre (1016,
        // 462).
        Drawn player = Host.GUI.Last();
        Assert.Equal("player", player.texture.name);
        Near(player.rect, 999.5f, 445.5f, 33, 33);
        Vector3 p = Turned(player, 1026f, 462f);
        Assert.Equal(1016f, p.x, 2);
        Assert.Equal(472f, p.y, 2);

        // Hiding brings back the garage button and plays the sound again. Once the map has shrunk
        // it returns to the tex-coord minimap in the button rect.
        map.wholemapHide();
        Assert.True(map.garageButton.activeSelf);
        Assert.Equal(2, sound.playCount);
        Host.Frame();
        w = Drawn("map").Single().rect.width;
        Assert.True(w > 200 && w < 660);
        Host.Run(0.5f);
        Assert.Equal("DrawTextureWithTexCoords", Drawn("map").Single().kind);
        Near(Drawn("map").Single().rect, 1080, 0, 200, 200);
    }

    [Theory]
    [InlineData(0, "off off off")]
    [InlineData(1, "on off off")]
    [InlineData(2, "on on off")]
    [InlineData(3, "on on on")]
    public void TheSavedStarsOfTheMissionLightItsStarsFromTheLeft(int saved, string lit)
    {
        MapGui map = Fly(stars5: saved);
        map.wholemapShow();
        Host.Run(0.5f);
        // Stars on the row at y 223.3 belong to mission 5, whose saved count in mission_5 lights
        // that many stars from the left.
        var stars = Host.GUI.Where(d => d.texture != null && d.texture.name.StartsWith("o") && Mathf.Abs(d.rect.y - 223.3f) < 0.01f);
        Assert.Equal(lit, string.Join(" ", stars.OrderBy(d => d.rect.x).Select(d => d.texture.name)));
    }

    [Fact]
    public void AnInactiveMapDrawsNothingAndIgnoresItsButtons()
    {
        MapGui map = Fly();
        // With isActive false nothing is drawn, and wholemapShow neither hides the garage button
        // nor plays the sound. Setting isActive back to true draws the minimap again.
        map.isActive = false;
        Host.Frame();
        Assert.Empty(Host.GUI);
        map.wholemapShow();
        Host.Run(0.5f);
        Assert.True(map.garageButton.activeSelf);
        Assert.Equal(0, map.GetComponent<AudioSource>().playCount);
        map.isActive = true;
        Host.Frame();
        Near(Drawn("map").Single().rect, 1080, 0, 200, 200);
    }

    [Fact]
    public void TheMapChooserShowsEachMapsMissionsAndStars()
    {
        Fresh.Process();
        // The expected totals count missions 1, 2 and 3 for the first map (3 + 1 + 2 = 6 stars)
        // and 21 and 40 for the second (2 + 3 = 5). Mission 22, saved with 0 stars, is not counted
        // as done.
        foreach (var saved in new[] { (1, 3), (2, 1), (3, 2), (21, 2), (40, 3), (22, 0) })
            PlayerPrefs.SetInt("mission_" + saved.Item1, saved.Item2);
        MenuScene.RegisterResources();
        Host.BeginScene();
        new GameObject("StartUp").AddComponent<StartUp>();
        new GameObject("Managers").AddComponent<checkCompleteLevels>();
        MapsProgress p = new GameObject("MapsProgress").AddComponent<MapsProgress>();
        p.levels1 = new GameObject("levels1").AddComponent<Text>();
        p.levels2 = new GameObject("levels2").AddComponent<Text>();
        p.stars1 = new GameObject("stars1").AddComponent<Text>();
        p.stars2 = new GameObject("stars2").AddComponent<Text>();
        Host.EndScene();
        Host.Frame();
        Assert.Equal("Missions: 3/20", p.levels1.text);
        Assert.Equal("Missions: 2/20", p.levels2.text);
        Assert.Equal("Stars: 6/90", p.stars1.text);
        Assert.Equal("Stars: 5/90", p.stars2.text);
    }
}

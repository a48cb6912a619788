using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's shared settings and state. The fields are static, so they survive scene loads;
/// StartUp fills the saved settings once per process.
/// </summary>
public static class Config {

    public static bool DEBUG = false;
    public static bool isInitailzed;
    public static bool missionsInit;

    // Screen classes and the fictive screen that the interface is laid out on: 800 x 480, the
    // 480 px reference height. StartUp widens or heightens it to the screen's aspect.
    public static float screenDPI;
    public static bool Tablette, MiniTablette, Mini;
    public static float FictifWidth = 800f;
    public static float FictifHeight = 480f;
    public static float WidthRealRatio, WidthRatio, HeightRatio, HeightRealRatio;
    public static GUISkin guiskin;
    public static float refreshObjectQualityTime;

    // Saved settings.
    public static int STARS;
    public static int CAR = 1;
    public static Color COLORCAR;
    /// <summary>MaxSpeed is saved in m/s; SpeedAdjust turns it into km/h.</summary>
    public static float MaxSpeed;
    public static float SpeedAdjust = 3.6f;
    public static float DistanceKM;
    public static bool LOW_FPS, forceLOWFPS, leftHand, NOADS, missionTutorial, muteAll, muteMusic;
    public static int PadMode, Quality;
    public static int PubProvider, PubHz;

    // Menu and session state.
    public static List<MissionInfo> AllMissions = new List<MissionInfo>();
    public static MissionInfo currentMISSION;
    public static float AudioTime;
    public static bool toMenu;
    public static int menHangar;
    public static bool StatOnce;
    public static string BundleID = "com.example.heli";
    public static Toast myToast = new Toast();

    // The mission being played: Step 1 while it runs.
    public static int Step;
    public static int currentScore, currentScore2;
    public static string winScore;
    public static int winNbStar;
}

/// <summary>
/// Builds Config.AllMissions: each map holds 20 missions, map 1 the IDs 1 to 20 and map 2 the
/// IDs 21 to 40.
/// </summary>
public static class InitMissions {

    public const int MissionsPerMap = 20;

    public static void setAllMissions()
    {
        Config.AllMissions.Clear();
        for (int id = 1; id <= 2 * MissionsPerMap; id++)
        {
            Config.AllMissions.Add(new MissionInfo(id, 60f, 2, 0));
        }
    }
}

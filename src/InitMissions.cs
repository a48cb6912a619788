/// <summary>
/// Builds Config.AllMissions: each map holds 20 missions, map 1 the IDs 1 to 20 and map 2 the
/// IDs 21 to 40. A boar hunt's stars count the hits, fewer being better (0 for 3 stars, 2 for 2);
/// a storm's (TempestMain) count the stars picked, more being better (3 for 3 stars, 2 for 2).
/// No file tells which IDs the storms have: here the last mission of each map.
/// </summary>
public static class InitMissions {

    public const int MissionsPerMap = 20;

    public static void setAllMissions()
    {
        Config.AllMissions.Clear();
        for (int id = 1; id <= 2 * MissionsPerMap; id++)
        {
            if (id % MissionsPerMap == 0)
                Config.AllMissions.Add(new MissionInfo(id, 60f, 2, 3));
            else
                Config.AllMissions.Add(new MissionInfo(id, 60f, 2, 0));
        }
    }
}

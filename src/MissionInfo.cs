/// <summary>
/// One mission of Config.AllMissions: its ID, its time limit in seconds (opt1) and the score
/// limits of its 2 and 3 stars.
/// </summary>
public class MissionInfo {

    public int Id;
    public float opt1;
    public int star2;
    public int star3;

    public MissionInfo(int id, float opt1, int star2, int star3)
    {
        Id = id;
        this.opt1 = opt1;
        this.star2 = star2;
        this.star3 = star3;
    }
}

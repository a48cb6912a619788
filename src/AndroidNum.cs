/// <summary>
/// The number that the Android side sends for the coin panel; "0" until it sends one.
/// </summary>
public static class AndroidNum {

    public static string Num = "0";
}

using UnityEngine;

/// <summary>
/// The garage's state and events for the analytics service. The service is not part of the
/// game: each event is logged as the service would receive it.
/// </summary>
public static class GarageAnalytics {

    /// <summary>The car to show when the garage opens; 0 shows Config.CAR.</summary>
    public static int heliName;
    /// <summary>The garage was visited in this process.</summary>
    public static bool visitedGarage;
    /// <summary>An analytics session is running: the garage then sends its events.</summary>
    public static bool startSession;

    public static void ChangeColorAfterMessage(int car)
    {
        Debug.Log("Analytics: garage change color, heli " + car);
    }

    public static void buyCarAfterMessage(int car)
    {
        Debug.Log("Analytics: garage buy car, heli " + car);
    }

    public static void buyCarAfterMessageIAP(int car)
    {
        Debug.Log("Analytics: garage buy car IAP, heli " + car);
    }

    public static void JustExitGarage()
    {
        Debug.Log("Analytics: garage exit");
    }
}

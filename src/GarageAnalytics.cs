/// <summary>
/// The garage's state for the analytics service.
/// </summary>
public static class GarageAnalytics {

    /// <summary>The car to show when the garage opens; 0 shows Config.CAR.</summary>
    public static int heliName;
}

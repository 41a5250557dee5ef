/*
 * Holds a flight plan as an immutable record. The constructor takes the title, endpoints and
 * waypoints, and optional runway and pattern details are init-only properties that default to
 * empty or zero. Derived flags are read from these values.
 */
namespace FlightHelper.Core.Model;

public sealed record FlightRoute(
    string Title,
    string DepartureId,
    string DestinationId,
    IReadOnlyList<RouteWaypoint> Waypoints
)
{
    /// <summary>
    /// A shared blank plan with no waypoints, so HasRoute is false and IsDirect is true.
    /// </summary>
    public static FlightRoute Empty { get; } = new(
        Title: string.Empty,
        DepartureId: string.Empty,
        DestinationId: string.Empty,
        Waypoints: Array.Empty<RouteWaypoint>()
    );

    public string PlanType { get; init; } = string.Empty;
    public string DepartureRunway { get; init; } = string.Empty;
    public string ArrivalRunway { get; init; } = string.Empty;
    public string ApproachPatternType { get; init; } = string.Empty;
    public double ApproachPatternDistanceNm { get; init; }
    public double ApproachPatternAltitudeFeet { get; init; }
    public double DeparturePatternDistanceNm { get; init; }
    public double DeparturePatternAltitudeFeet { get; init; }

    // Vom Anwender bestätigte Konstruktion des Anflugs (Bahn, Muster, Abstand).
    public bool HatAnflugplanung =>
        ArrivalRunway.Length > 0
        || ApproachPatternType.Length > 0
        || ApproachPatternDistanceNm > 0;

    /// <summary>True, wenn der Plan ohne Soll-Wegpunkte direkt von A nach B geht.</summary>
    public bool IsDirect => Waypoints.Count(w => w.Kind != RouteWaypointKind.Airport) == 0;

    /// <summary>
    /// Airport waypoints count here as well, so a plan holding only airports is both a route and
    /// direct.
    /// </summary>
    public bool HasRoute => Waypoints.Count > 0;
}

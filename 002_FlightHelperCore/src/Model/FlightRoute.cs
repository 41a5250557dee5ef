/*
 * An immutable route plan holds the title, the departure and destination ids and the ordered
 * waypoint list. Runway and traffic-pattern details are init-only properties that default to empty
 * strings or zero. The boolean properties are computed from these values each time they are read,
 * so they always match the current data.
 */
namespace FlightHelper.Core.Model;

/// <summary>Eine geplante Route mit Start, Ziel, Wegpunkten und Platzrunden.</summary>
public sealed record FlightRoute(
    string Title,
    string DepartureId,
    string DestinationId,
    IReadOnlyList<RouteWaypoint> Waypoints)
{
    /// <summary>
    /// This shared instance has empty strings and no waypoints, so HasRoute is false for it and
    /// IsDirect is true.
    /// </summary>
    public static FlightRoute Empty { get; } =
        new(string.Empty, string.Empty, string.Empty, Array.Empty<RouteWaypoint>());

    /// <summary>
    /// Wofür der Flugplan gemacht ist: die Flugart, danach Start- und Zielbahn.
    /// </summary>
    public string PlanType { get; init; } = string.Empty;

    public string DepartureRunway { get; init; } = string.Empty;
    public string ArrivalRunway { get; init; } = string.Empty;
    public string ApproachPatternType { get; init; } = string.Empty;
    /// <summary>
    /// Zero means no distance was planned. Only a positive value counts toward HatAnflugplanung.
    /// </summary>
    public double ApproachPatternDistanceNm { get; init; }

    /// <summary>In Fuß.</summary>
    public double ApproachPatternAltitudeFeet { get; init; }

    public double DeparturePatternDistanceNm { get; init; }

    /// <summary>In Fuß.</summary>
    public double DeparturePatternAltitudeFeet { get; init; }

    /// <summary>„Hat er eine Anflugplanung gemacht".</summary>
    public bool HatAnflugplanung =>
        ArrivalRunway.Length > 0 || ApproachPatternType.Length > 0 || ApproachPatternDistanceNm > 0;

    /// <summary>Fliegt er geradeaus hin: nur der Start, nur das Ziel?</summary>
    public bool IsDirect =>
        Waypoints.Count(w => w.Kind != RouteWaypointKind.Airport) == 0;

    public bool HasRoute => Waypoints.Count > 0;
}

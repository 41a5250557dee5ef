/*
 * Holds one entry of a route sequence, either a waypoint or a procedure, with optional position
 * and altitude.
 */
namespace FlightHelper.Core.Model;

/// <summary>
/// Ein Datensatz der Flugplan-Sequenz. Die Geo-Koordinaten sind optional.
/// </summary>
public sealed record RouteWaypoint(
    string Ident, RouteWaypointKind Kind)
{
    public double? Latitude { get; init; }
    public double? Longitude { get; init; }
    public double? AltitudeFeet { get; init; }

    /// <summary>
    /// Both coordinates are required, so altitude alone gives false.
    /// </summary>
    public bool HasPosition => Latitude.HasValue && Longitude.HasValue;
}

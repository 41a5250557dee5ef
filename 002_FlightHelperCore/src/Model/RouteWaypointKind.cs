/*
 * Five kinds of route point, with plain Waypoint as the zero default.
 */
namespace FlightHelper.Core.Model;

/// <summary>Art eines Routenpunkts.</summary>
public enum RouteWaypointKind
{
    Waypoint,
    Airport,
    Vor,
    Ndb,
    Intersection
}

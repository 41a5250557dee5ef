/*
 * Kinds of flight plan position: waypoint, airport, VOR, NDB, intersection.
 */
using System.Text.Json.Serialization;

namespace FlightHelper.Core.Model;

/// <summary>Art einer Flugplan-Position.</summary>
public enum RouteWaypointKind
{
	Waypoint,
	Airport,
	Vor,
	Ndb,
	Intersection,
}

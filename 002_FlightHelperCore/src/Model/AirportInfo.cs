/*
 * Immutable, value-compared record holding an airport's identifier, region, coordinates and
 * altitude in meters.
 */
namespace FlightHelper.Core.Model;

public sealed record AirportInfo(
    string Ident,
    string Region,
    double Latitude,
    double Longitude,
    double AltitudeMeters);

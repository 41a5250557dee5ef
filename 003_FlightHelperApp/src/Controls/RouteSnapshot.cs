using System.Collections.Generic;

namespace FlightHelper.App.Controls;

/// <summary>
/// Ein Punkt auf der Route. <paramref name="Ident"/> ist der Ortsname.
/// </summary>
public sealed record RoutePoint(string Ident, double Latitude, double Longitude, bool IsAirport)
{
    public bool IsNext { get; init; }
}

/// <summary>
/// Die Route wie der <see cref="RouteMapControl"/> sie zeichnen soll.
/// </summary>
public sealed record RouteSnapshot
{
    public string Title { get; init; } = string.Empty;
    public string Info { get; init; } = string.Empty;

    public IReadOnlyList<RoutePoint> Points { get; init; } = System.Array.Empty<RoutePoint>();

    public double AircraftLatitude { get; init; }
    public double AircraftLongitude { get; init; }
    public double AircraftHeading { get; init; }
    public bool HasAircraft { get; init; }

    /// <summary>
    /// Warum das Sim die Route nicht liefert, wenn es sie nicht liefert.
    /// </summary>
    public string Problem { get; init; } = string.Empty;

    public bool HasRoute => Points.Count >= 2;
}

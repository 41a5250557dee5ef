namespace FlightHelper.Core.Model;

/// <summary>Art eines Wegpunkts der Route.</summary>
public enum RouteWaypointKind
{
    Airport,
    Vor,
    Ndb,
    Fix,
    Unknown,
}

/// <summary>Wegpunkt einer Route mit optionaler Position und Höhe.</summary>
public sealed record RouteWaypoint(string Ident, RouteWaypointKind Kind)
{
    /// <summary>Position des Wegpunkts; leer, wenn sie nicht bekannt ist.</summary>
    public double? Latitude { get; init; }
    public double? Longitude { get; init; }

    /// <summary>Höhe in Fuß.</summary>
    public double? AltitudeFeet { get; init; }
    public bool HasPosition => Latitude.HasValue && Longitude.HasValue;
}

namespace FlightHelper.Core.Model;

public sealed record RunwayInfo(
    string PrimaryName,
    string SecondaryName,
    double HeadingTrue,
    double LengthMeters,
    double WidthMeters,
    double Latitude = 0.0,
    double Longitude = 0.0,
    double AltitudeMeters = 0.0)
{
    public bool HatLage => Latitude != 0.0 || Longitude != 0.0;
    public string Name => SecondaryName.Length > 0 ? PrimaryName + " / " + SecondaryName : PrimaryName;
    public double OppositeHeadingTrue => (HeadingTrue + 180.0) % 360.0;

    public string PrimaryIlsIcao { get; init; } = string.Empty;
    public string PrimaryIlsRegion { get; init; } = string.Empty;
    public string SecondaryIlsIcao { get; init; } = string.Empty;
    public string SecondaryIlsRegion { get; init; } = string.Empty;
    public Landehilfe? PrimaryIls { get; init; }
    public Landehilfe? SecondaryIls { get; init; }

    public double PatternAltitudeFeet { get; init; }
    public int EdgeLights { get; init; }
    public int CenterLights { get; init; }
    public bool PrimaryClosed { get; init; }
    public bool SecondaryClosed { get; init; }

    // Per-end landing eligibility. The default initialisers keep every direct
    // `RunwayInfo(...)` construction treating both ends as eligible.
    public bool PrimaryLanding { get; init; } = true;
    public bool SecondaryLanding { get; init; } = true;

    public string NameOf(bool primaer) => primaer ? PrimaryName : SecondaryName;
    public double HeadingOf(bool primaer) => primaer ? HeadingTrue : OppositeHeadingTrue;
    public Landehilfe? IlsOf(bool primaer) => primaer ? PrimaryIls : SecondaryIls;
    public string IlsIcaoOf(bool primaer) => primaer ? PrimaryIlsIcao : SecondaryIlsIcao;

    // Whether this end may be chosen: not closed, and allowed to land on.
    // When neither end of a two-ended runway carries a landing flag, the end
    // stays selectable rather than being filtered out. The closed flag is
    // never relaxed by this switch.
    public bool LandingAllowedOn(bool primaer)
    {
        bool geschlossen = primaer ? PrimaryClosed : SecondaryClosed;
        bool flagsFehlen = !PrimaryLanding && !SecondaryLanding && SecondaryName.Length > 0;
        return !geschlossen && ((primaer ? PrimaryLanding : SecondaryLanding) || flagsFehlen);
    }
}

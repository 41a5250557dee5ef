/*
 * Models an airport's radio frequencies with short type labels and builds runway designators from
 * numeric codes. It bundles runways and frequencies with the airport identifier and name in
 * AirportDetail. Labels for ground, tower, approach, departure and unknown kinds go through
 * Sprache.T, while acronyms stay fixed.
 */
using FlightHelper.Core.Sprachen;

namespace FlightHelper.Core.Model;

/// <summary>
/// Eine Funkfrequenz eines Flughafens.
/// </summary>
public sealed record FrequencyInfo(FrequencyKind Kind, double Megahertz, string Name)
{
    /// <summary>Kompakte Bezeichnung der Art (ATIS, TURM, …).</summary>
    public string KindLabel => Kind switch
    {
        FrequencyKind.Atis      => "ATIS",
        FrequencyKind.Multicom  => "MULTICOM",
        FrequencyKind.Unicom    => "UNICOM",
        FrequencyKind.Ctaf      => "CTAF",
        FrequencyKind.Ground    => Sprache.T("ROLLKONTROLLE"),
        FrequencyKind.Tower     => Sprache.T("TURM"),
        FrequencyKind.Clearance => "CLEARANCE",
        FrequencyKind.Approach  => Sprache.T("ANFLUG"),
        FrequencyKind.Departure => Sprache.T("ABFLUG"),
        FrequencyKind.Center    => "CENTER",
        FrequencyKind.Fss       => "FSS",
        FrequencyKind.Awos      => "AWOS",
        FrequencyKind.Asos      => "ASOS",
        FrequencyKind.ClearancePreTaxi => "CPT",
        FrequencyKind.RemoteClearance  => "GCO",
        _                       => Sprache.T("FUNK"),
    };
}

/// <summary>Pistenbezeichnung zusammensetzen: Nummer + Zusatzbuchstabe (9, 1 → „09L“).</summary>
public static class RunwayNaming
{
    /// <summary>
    /// Runway numbers 1–36 are zero-padded, and 37–44 stand for compass directions. Designators 1–6
    /// append a letter. For example, Format(41, 2) gives "SR", and Format(27, 0) gives "27".
    /// </summary>
    public static string Format(int number, int designator)
    {
        string num = number switch
        {
            >= 1 and <= 36 => number.ToString("00"),
            37 => "N",
            38 => "NE",
            39 => "E",
            40 => "SE",
            41 => "S",
            42 => "SW",
            43 => "W",
            44 => "NW",
            _  => string.Empty,
        };
        // An unusable number returns empty at once, so a designator letter never appears alone.
        // For example, Format(0, 1) gives "" and not "L".
        if (num.Length == 0) return string.Empty;
        // Designator 0, or any value outside 1–6, adds no letter.
        string des = designator switch
        {
            1 => "L",
            2 => "R",
            3 => "C",
            4 => "W",
            5 => "A",
            6 => "B",
            _ => string.Empty,
        };
        return num + des;
    }
}

/// <summary>Komplettes Flughafen-Datenpaket: Stammdaten + Pisten + Frequenzen.</summary>
public sealed record AirportDetail(
    string Ident,
    string Name,
    IReadOnlyList<RunwayInfo> Runways,
    IReadOnlyList<FrequencyInfo> Frequencies);

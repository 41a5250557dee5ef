namespace FlightHelper.Core.Model;

/// <summary>Flugplatz mit Bahnen und Funkfrequenzen.</summary>
public sealed record AirportDetail(
    string Ident,
    string Name,
    IReadOnlyList<RunwayInfo> Runways,
    IReadOnlyList<FrequencyInfo> Frequencies);

/// <summary>Übersetzt eine Bahnnummer und den Platz-Indikator in die übliche
/// Bahnbezeichnung: 8/R → „08R", 2/L → „02L", 2/C → „02C", 2/W → „02W",
/// 2/A → „02A", 2/B → „02B". Ohne Indikator bleibt die Nummer allein stehen;
/// eine unbekannte Nummer ergibt eine leere Bezeichnung.
/// 1..36 = Kompassrichtung, 37..44 = N, NE, E, SE, S, SW, W, NW.</summary>
public static class RunwayNaming
{
    public static string Format(int number, int designator)
    {
        var name = number switch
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
            _ => string.Empty,
        };
        if (name.Length == 0)
        {
            return string.Empty;
        }
        var suffix = designator switch
        {
            1 => "L",
            2 => "R",
            3 => "C",
            4 => "W",
            5 => "A",
            6 => "B",
            _ => string.Empty,
        };
        return name + suffix;
    }
}

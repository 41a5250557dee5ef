/*
 * Turns an aircraft title and maximum engine speed into tachometer arc limits, sorts a current
 * speed into a range against those limits, and builds a German hint for the pilot. Grenzen
 * supplies the limits that Bestimmen and Hinweis both take, and a null limit set yields Unbekannt
 * and a fixed message.
 */
namespace FlightHelper.Core.Flight;

/// <summary>
/// Die drei Farbbogen des Drehzahlmessers in U/min.
/// </summary>
public sealed record Drehzahlgrenzen(double GruenAb, double GelbAb, double RotAb);

public static class Drehzahlband
{
    // Für unbekannte Muster: grün ab 60 %, gelb ab 95 % der Höchstdrehzahl.
    private const double GruenAbAnteil = 0.6;
    private const double GelbAbAnteil = 0.95;
    private const double MindestMax = 500.0; // darunter wird nichts geschätzt

    private static readonly (string Muster, Drehzahlgrenzen Grenzen)[] Bekannt =
    {
        ("c172", new Drehzahlgrenzen(2100, 2700, 2700)),
        ("cessna 172", new Drehzahlgrenzen(2100, 2700, 2700)),
        ("c152", new Drehzahlgrenzen(1900, 2550, 2550)),
        ("cessna 152", new Drehzahlgrenzen(1900, 2550, 2550)),
    };

    /// <summary>
    /// Known types take precedence over the estimate. The first table entry found in the lowercased
    /// title is returned; otherwise the arcs scale from the maximum, so 2400 gives green 1440,
    /// yellow 2280 and red 2400.
    /// </summary>
    public static Drehzahlgrenzen? Grenzen(string titel, double hoechstdrehzahl)
    {
        // A null title becomes empty, so it matches no entry.
        string kleingeschrieben = (titel ?? string.Empty).ToLowerInvariant();
        foreach (var (muster, grenzen) in Bekannt)
        {
            if (kleingeschrieben.Contains(muster, StringComparison.Ordinal))
                return grenzen;
        }

        if (hoechstdrehzahl < MindestMax)
            return null; // kein verlässlicher Maßstab — das Band bleibt leer

        return new Drehzahlgrenzen(
            hoechstdrehzahl * GruenAbAnteil,
            hoechstdrehzahl * GelbAbAnteil,
            hoechstdrehzahl);
    }

    public static Drehzahlbereich Bestimmen(double drehzahl, Drehzahlgrenzen? grenzen)
    {
        if (grenzen is null)
            return Drehzahlbereich.Unbekannt;
        // Red is tested first. For the listed types, yellow and red start at the same value, so
        // 2700 counts as Rot, 2699 counts as Gruen, and the yellow band is empty.
        if (drehzahl >= grenzen.RotAb)
            return Drehzahlbereich.Rot;
        if (drehzahl >= grenzen.GelbAb)
            return Drehzahlbereich.Gelb;
        if (drehzahl >= grenzen.GruenAb)
            return Drehzahlbereich.Gruen;
        return Drehzahlbereich.Unterhalb;
    }

    public static string Hinweis(Drehzahlbereich bereich, Drehzahlgrenzen? grenzen, bool gemessen)
    {
        if (grenzen is null)
            return "Für dieses Muster sind keine Drehzahlgrenzen bekannt.";

        string quelle = gemessen
            ? $"grün ab {Zahl(grenzen.GruenAb)}, rot ab {Zahl(grenzen.RotAb)} U/min"
            : "geschätzt aus der Höchstdrehzahl von " + Zahl(grenzen.RotAb) + " U/min";

        // Any other range, such as Unbekannt, returns only the limits text.
        string text = bereich switch
        {
            Drehzahlbereich.Rot => "Über der roten Linie — Leistung sofort zurücknehmen (" + quelle + ").",
            Drehzahlbereich.Gelb => "Gelber Bereich — kurzzeitig in Ordnung, nicht auf Dauer (" + quelle + ").",
            Drehzahlbereich.Gruen => "Im grünen Bogen (" + quelle + ").",
            Drehzahlbereich.Unterhalb => "Unter dem grünen Bogen — Leerlauf oder Rollen (" + quelle + ").",
            _ => quelle,
        };
        return text;
    }

    /// <summary>
    /// Uses German digit grouping, so 2700 reads as 2.700.
    /// </summary>
    private static string Zahl(double wert) => wert.ToString("N0", System.Globalization.CultureInfo.GetCultureInfo("de-DE"));
}

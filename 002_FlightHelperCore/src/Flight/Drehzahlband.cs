/*
 * Engine speed is rated against green, yellow and red limits for an aircraft type. Grenzen looks
 * the limits up by a substring of the lower-cased title or estimates them from the maximum RPM.
 * Bestimmen sorts a reading into a range, and Hinweis builds the spoken sentence from both.
 * Translation and number format come from Sprache.
 */
using FlightHelper.Core.Sprachen;

namespace FlightHelper.Core.Flight;

/// <summary>
/// Die Drehzahlgrenzen eines Musters: ab wann grün, gelb und rot.
/// </summary>
public sealed record Drehzahlgrenzen(double GruenAb, double GelbAb, double RotAb);

public static class Drehzahlband
{
    /// <summary>
    /// The list is searched in order by substring, so the first match wins. Yellow and red start at
    /// the same value for these types, so Bestimmen never returns Gelb for them.
    /// </summary>
    private static readonly (string Marke, Drehzahlgrenzen Grenzen)[] Bekannt =
    {
        ("c172", new Drehzahlgrenzen(2100, 2700, 2700)),
        ("cessna 172", new Drehzahlgrenzen(2100, 2700, 2700)),
        ("c152", new Drehzahlgrenzen(1900, 2550, 2550)),
        ("cessna 152", new Drehzahlgrenzen(1900, 2550, 2550)),
    };

    // Nur fürs Schätzen aus der Höchstdrehzahl, wenn die Marke nicht in der Liste steht.
    internal const double GruenAbAnteil = 0.6;
    private const double GelbAbAnteil = 0.95;

    /// <summary>
    /// <see langword="null"/>, wenn das Muster keine Drehzahl hat oder zu wenig, um aus
    /// der Höchstdrehzahl ein ganzes Band zu leiten.
    /// </summary>
    public static Drehzahlgrenzen? Grenzen(string titel, double hoechstdrehzahl)
    {
        // A null title is treated as empty, so it matches no known type and falls through to the
        // estimate.
        string marke = (titel ?? string.Empty).ToLowerInvariant();
        foreach ((string bekannt, Drehzahlgrenzen grenzen) in Bekannt)
        {
            if (marke.Contains(bekannt, StringComparison.Ordinal))
            {
                return grenzen;
            }
        }

        // Maximum values below 500, including zero or negative ones, give no estimated band.
        if (hoechstdrehzahl < MindestMax)
        {
            return null;
        }

        // Example: a maximum of 2500 gives green from 1500, yellow from 2375 and red from 2500.
        return new Drehzahlgrenzen(hoechstdrehzahl * GruenAbAnteil, hoechstdrehzahl * GelbAbAnteil, hoechstdrehzahl);
    }

    const double MindestMax = 500;

    public static Drehzahlbereich Bestimmen(double drehzahl, Drehzahlgrenzen? grenzen)
    {
        if (grenzen is null)
        {
            return Drehzahlbereich.Unbekannt;
        }
        // The limits are checked from the top down, so a reading exactly on a limit belongs to the
        // higher range. Example with 2100/2700/2700: 2700 is Rot, 2650 is Gruen and 1000 is
        // Unterhalb.
        if (drehzahl >= grenzen.RotAb)
        {
            return Drehzahlbereich.Rot;
        }
        if (drehzahl >= grenzen.GelbAb)
        {
            return Drehzahlbereich.Gelb;
        }
        if (drehzahl >= grenzen.GruenAb)
        {
            return Drehzahlbereich.Gruen;
        }
        return Drehzahlbereich.Unterhalb;
    }

    /// <summary>
    /// Der Satz zum Drehzahlbereich. <paramref name="gemessen"/> sagt, ob die Grenzen
    /// bekannt sind oder aus der Höchstdrehzahl geschätzt.
    /// </summary>
    public static string Hinweis(Drehzahlbereich bereich, Drehzahlgrenzen? grenzen, bool gemessen)
    {
        if (grenzen is null)
        {
            return Sprache.T("Für dieses Muster sind keine Drehzahlgrenzen bekannt.");
        }

        // Der ganze Satz ist die Übersetzungseinheit, damit die Grenzen in derselben Sprache stehen.
        string band = gemessen
            ? Sprache.T("grün ab {0}, rot ab {1} U/min", Zahl(grenzen.GruenAb), Zahl(grenzen.RotAb))
            : Sprache.T("geschätzt aus der Höchstdrehzahl von {0} U/min", Zahl(grenzen.RotAb));

        // Unbekannt with known limits falls to the default and returns only the band text.
        return bereich switch
        {
            Drehzahlbereich.Rot => Sprache.T("Über der roten Linie — Leistung sofort zurücknehmen ({0}).", band),
            Drehzahlbereich.Gelb => Sprache.T("Gelber Bereich — kurzzeitig in Ordnung, nicht auf Dauer ({0}).", band),
            Drehzahlbereich.Gruen => Sprache.T("Im grünen Bogen ({0}).", band),
            Drehzahlbereich.Unterhalb => Sprache.T("Unter dem grünen Bogen — Leerlauf oder Rollen ({0}).", band),
            _ => band,
        };
    }

    private static string Zahl(double wert) => wert.ToString("N0", Sprache.Kultur);

}

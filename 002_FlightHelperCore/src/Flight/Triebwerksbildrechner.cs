using FlightHelper.Core.Model;
using FlightHelper.Core.Sprachen;
using System.Globalization;

namespace FlightHelper.Core.Flight;

/// <summary>
/// Das Bild eines Triebwerks, wie die Anzeige es zeichnet: Skala, Wert,
/// Grenzen, Texte und, bei Kolbenmotoren mit Verstellpropeller, der
/// Ladedruck.
/// </summary>
public sealed record Triebwerksbild(Triebwerksskala Skala, double Wert, double Skalenende,
    Drehzahlgrenzen? Grenzen, Drehzahlbereich Bereich, string Werttext, string Einheit,
    double? PropellerProzent, string Fusszeile)
{
    /// <summary>Ab diesem Ladedruck gilt der gemeldete Wert als gemessen.</summary>
    public const double Brauchbar = 2;

    /// <summary>Anfang der Ladedruckskala in inHg.</summary>
    public const double LadedruckAnfang = 10;

    /// <summary>Ende der Ladedruckskala in inHg.</summary>
    public const double LadedruckEnde = 35;

    public bool Laeuft { get; init; } = true;

    public double? LadedruckInHg { get; init; }

    /// <summary>
    /// Wo der Ladedruck auf seiner Skala steht, von Null bis Eins.
    /// </summary>
    public double LadedruckAnteil
    {
        get
        {
            return LadedruckInHg is double druck
                ? Math.Clamp((druck - LadedruckAnfang) / (LadedruckEnde - LadedruckAnfang), 0, 1)
                : 0;
        }
    }

    public string Ladedrucktext
    {
        get
        {
            return LadedruckInHg is double druck
                ? druck.ToString("N1", Sprache.Kultur)
                : "—";
        }
    }
}

/// <summary>
/// Das Triebwerksbild des Dach-Tastenbildes.
///
/// Bei einem Kolbenmotor zeigt es die Drehzahl mit ihren Grenzen und den
/// Ladedruck, bei einer Turbine die Fanstufe N1. Ein Luftfahrzeug ohne
/// Triebwerk bekommt ein leeres Bild.
/// </summary>
public static class Triebwerksbildrechner
{
    private const double Skalenzugabe = 1.08;

    /// <summary>Triebwerksart Strahltriebwerk.</summary>
    private const int Jet = 1;

    /// <summary>Triebwerksart "kein Triebwerk".</summary>
    private const int KeinTriebwerk = 2;

    /// <summary>Triebwerksart Hubschrauberturbine.</summary>
    private const int Hubschrauberturbine = 3;

    /// <summary>Triebwerksart Turboprop.</summary>
    private const int Turboprop = 5;

    /// <summary>Ende der Fanstufenskala in Prozent.</summary>
    private const double FanstufenEnde = 110;

    /// <summary>Skalenende der Drehzahl, wenn weder Grenzen noch Hoechstdrehzahl bekannt sind.</summary>
    private const double ErsatzSkalenende = 3000;

    /// <param name="s">das Momentbild des Luftfahrzeugs</param>
    /// <param name="verstellpropeller">ob das Luftfahrzeug einen Verstellpropeller hat</param>
    /// <param name="letzterLadedruck">der zuletzt gezeigte Ladedruck; er bleibt stehen,
    /// solange kein brauchbarer Wert gemeldet wird</param>
    public static Triebwerksbild Bestimmen(AircraftState s, bool verstellpropeller,
        double? letzterLadedruck = null)
    {
        double? propeller = verstellpropeller
            ? Math.Clamp(s.PropellerPercent, 0, 100)
            : null;

        return s.EngineType switch
        {
            Hubschrauberturbine or Jet or Turboprop => Turbine(s, propeller),
            KeinTriebwerk => Ohne(Sprache.T("Dieses Luftfahrzeug hat kein Triebwerk.")),
            _ => Kolbenmotor(s, propeller, letzterLadedruck),
        };
    }

    private static Triebwerksbild Kolbenmotor(AircraftState s, double? propeller,
        double? letzterLadedruck)
    {
        Drehzahlgrenzen? grenzen = Drehzahlband.Grenzen(s.Title, s.MaxEngineRpm);
        Drehzahlbereich bereich = s.EngineRunning
            ? Drehzahlband.Bestimmen(s.EngineRpm, grenzen)
            : Drehzahlbereich.Unbekannt;

        double ende = grenzen is not null
            ? grenzen.RotAb * Skalenzugabe
            : s.MaxEngineRpm > 0
                ? s.MaxEngineRpm * Skalenzugabe
                : ErsatzSkalenende;

        double wert = s.EngineRunning ? Math.Max(0, s.EngineRpm) : 0;

        return new Triebwerksbild(
            Triebwerksskala.Drehzahl,
            wert,
            ende,
            grenzen,
            bereich,
            Zahl(wert),
            Sprache.T("U/min"),
            propeller,
            Fusszeile(s, grenzen, bereich)
        )
        { Laeuft = s.EngineRunning, LadedruckInHg = Ladedruck(s, propeller, letzterLadedruck) };
    }

    /// <summary>
    /// Welcher Ladedruck im Bild steht.
    ///
    /// Nur mit Verstellpropeller gibt es einen. Liegt der gemeldete Wert
    /// unter dem brauchbaren, behaelt die Anzeige den letzten.
    /// </summary>
    private static double? Ladedruck(AircraftState s, double? propeller, double? letzter)
    {
        if (propeller is null)
            return null;

        return s.ManifoldPressureInHg >= Triebwerksbild.Brauchbar
            ? s.ManifoldPressureInHg
            : letzter;
    }

    private static Triebwerksbild Turbine(AircraftState s, double? propeller)
    {
        // Laeuft das Triebwerk, ohne dass eine Fanstufe gemeldet wird,
        // gibt es keine Skala.
        if (s.TurbineN1Percent <= 0 && s.EngineRunning)
            return Ohne(Sprache.T(
                "Der Simulator gibt für dieses Triebwerk keine Fanstufe heraus."
            )) with
            {
                PropellerProzent = propeller
            };

        double wert = s.EngineRunning
            ? Math.Clamp(s.TurbineN1Percent, 0, FanstufenEnde)
            : 0;

        return new Triebwerksbild(
            Triebwerksskala.Fanstufe,
            wert,
            FanstufenEnde,
            null,
            Drehzahlbereich.Unbekannt,
            Zahl(wert),
            "% N1",
            propeller,
            s.EngineRunning ? Sprache.T("Fanstufe — Grenzwerte stehen im Handbuch des Musters") : Sprache.T("Triebwerk aus")
        )
        { Laeuft = s.EngineRunning };
    }

    private static Triebwerksbild Ohne(string grund)
    {
        return new Triebwerksbild(
            Triebwerksskala.Keine,
            0,
            1,
            null,
            Drehzahlbereich.Unbekannt,
            "—",
            string.Empty,
            null,
            grund
        )
        { Laeuft = false };
    }

    private static string Fusszeile(
        AircraftState s,
        Drehzahlgrenzen? grenzen,
        Drehzahlbereich bereich
    )
    {
        if (!s.EngineRunning)
            return Sprache.T("Triebwerk aus");

        if (grenzen is null)
            return Sprache.T("keine Drehzahlgrenzen bekannt");

        if (bereich == Drehzahlbereich.Rot)
            return Sprache.T("über der roten Linie — Leistung wegnehmen");

        if (bereich == Drehzahlbereich.Gelb)
            return Sprache.T("gelber Bereich — nicht auf Dauer");

        bool geschaetzt = s.MaxEngineRpm > 0 && Math.Abs(grenzen.GruenAb - s.MaxEngineRpm * Drehzahlband.GruenAbAnteil) <= 1;

        return geschaetzt
            ? Sprache.T("grün ab {0} (geschätzt), rot ab {1}", Zahl(grenzen.GruenAb), Zahl(grenzen.RotAb))
            : Sprache.T("grüner Bogen {0}–{1}", Zahl(grenzen.GruenAb), Zahl(grenzen.RotAb));
    }

    private static string Zahl(double wert)
    {
        return wert.ToString("N0", Kultur);
    }

    private static CultureInfo Kultur => Sprache.Kultur;
}

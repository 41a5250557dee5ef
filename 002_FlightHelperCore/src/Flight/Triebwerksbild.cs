using System.Globalization;
using FlightHelper.Core.Model;

namespace FlightHelper.Core.Flight;

public enum Triebwerksskala
{
    /// <summary>Kolbenmotor: angezeigt wird die Drehzahl.</summary>
    Drehzahl,
    /// <summary>Turbine: angezeigt wird die Fanstufe, nicht U/min.</summary>
    Fanstufe,
    /// <summary>Kein Triebwerk an Bord.</summary>
    Keine
}

public enum Drehzahlbereich
{
    Unbekannt,
    Unter,
    Gruen,
    Gelb,
    Rot
}

/// <summary>
/// Das Triebwerksinstrument: Zeiger, Zahl, Bogen und Fußzeile; bei einem
/// Verstellpropeller dazu Propellerstellung und Ladedruck.
/// </summary>
public sealed record Triebwerksbild(
    Triebwerksskala Skala,
    double Wert,
    double Skalenende,
    Drehzahlgrenzen? Grenzen,
    Drehzahlbereich Bereich,
    string Werttext,
    string Einheit,
    double? PropellerProzent,
    string Fusszeile)
{
    /// <summary>Läuft das Triebwerk?</summary>
    public bool Laeuft { get; init; } = true;

    /// <summary>Ladedruck in Zoll Quecksilbersäule; null ohne Verstellpropeller.</summary>
    public double? LadedruckInHg { get; init; }

    public double LadedruckAnteil => LadedruckInHg is { } l
        ? Math.Clamp((l - LadedruckAnfang) / (LadedruckEnde - LadedruckAnfang), 0.0, 1.0)
        : 0.0;

    public string Ladedrucktext => LadedruckInHg is { } l
        ? l.ToString("N1", CultureInfo.GetCultureInfo("de-DE"))
        : "—";

    public const double Brauchbar = 2.0;
    public const double LadedruckAnfang = 10.0;
    public const double LadedruckEnde = 35.0;
}

public static class Triebwerksbildrechner
{
    // Triebwerksarten des Simulators.
    private const int Jet = 1;
    private const int KeinTriebwerk = 2;
    private const int Hubschrauberturbine = 3;
    private const int Turboprop = 5;

    /// <summary>Der Bogen reicht über Rot hinaus, damit die roten Bänder ein Ende haben.</summary>
    private const double Skalenzugabe = 1.08;

    /// <summary>Skalenende der Fanstufe (N1, in Prozent).</summary>
    private const double FanstufenEnde = 110.0;

    /// <summary>Wo es keinen Bogen gibt, trotzdem einen Zeiger zu zeichnen.</summary>
    private const double ErsatzSkalenende = 3000.0;

    /// <param name="verstellpropeller">
    /// Hat das Muster einen Verstellpropeller? Nur dann gibt es Propellerstellung
    /// und Ladedruck.
    /// </param>
    public static Triebwerksbild Bestimmen(AircraftState s, bool verstellpropeller,
        double? letzterLadedruck = null)
    {
        double? prop = verstellpropeller ? Math.Clamp(s.PropellerPercent, 0.0, 100.0) : null;

        return s.EngineType switch
        {
            Jet or Hubschrauberturbine or Turboprop => Turbine(s, prop),
            KeinTriebwerk => Ohne("Dieses Luftfahrzeug hat kein Triebwerk."),
            _ => Kolbenmotor(s, prop, letzterLadedruck) // Kolbenmotor und alles unbekannte
        };
    }

    private static Triebwerksbild Kolbenmotor(AircraftState s, double? propeller, double? letzterLadedruck)
    {
        var grenzen = Drehzahlband.Grenzen(s.Title, s.MaxEngineRpm);
        var bereich = s.EngineRunning ? Drehzahlband.Bestimmen(s.EngineRpm, grenzen) : Drehzahlbereich.Unbekannt;

        var enden = grenzen is not null ? grenzen.RotAb * Skalenzugabe
            : s.MaxEngineRpm > 0 ? s.MaxEngineRpm * Skalenzugabe
            : ErsatzSkalenende;

        var wert = s.EngineRunning ? Math.Max(0, s.EngineRpm) : 0;

        return new Triebwerksbild(
            Triebwerksskala.Drehzahl, wert, enden, grenzen, bereich,
            Zahl(wert), "U/min", propeller,
            Fusszeile(s, grenzen, bereich))
        {
            Laeuft = s.EngineRunning,
            LadedruckInHg = Ladedruck(s, propeller, letzterLadedruck)
        };
    }

    /// <summary>
    /// Ohne Verstellpropeller gibt es keinen Ladedruck. Liegt der gemeldete Wert
    /// unter <see cref="Triebwerksbild.Brauchbar"/>, bleibt der letzte brauchbare.
    /// </summary>
    private static double? Ladedruck(AircraftState s, double? propeller, double? letzter)
        => propeller is null ? null
            : s.ManifoldPressureInHg < Triebwerksbild.Brauchbar ? letzter
            : s.ManifoldPressureInHg;

    private static Triebwerksbild Turbine(AircraftState s, double? propeller)
    {
        // Kein positiver Wert bei laufendem Triebwerk heißt: der Simulator gibt
        // keine Fanstufe heraus. Der Zeiger stünde dann auf Null, und Null Schub
        // ist keine Anzeige, sondern ein Fehler — also kein Zeiger.
        if (s.TurbineN1Percent <= 0 && s.EngineRunning)
            return Ohne("Der Simulator gibt für dieses Triebwerk keine Fanstufe heraus.") with
            {
                PropellerProzent = propeller
            };

        var wert = s.EngineRunning ? Math.Clamp(s.TurbineN1Percent, 0.0, FanstufenEnde) : 0.0;

        return new Triebwerksbild(
            Triebwerksskala.Fanstufe, wert, FanstufenEnde, null, Drehzahlbereich.Unbekannt,
            Zahl(wert), "% N1", propeller,
            s.EngineRunning
                ? "Fanstufe — Grenzwerte stehen im Handbuch des Musters"
                : "Triebwerk aus")
        {
            Laeuft = s.EngineRunning
        };
    }

    private static Triebwerksbild Ohne(string grund) => new(
        Triebwerksskala.Keine, 0, 1, null, Drehzahlbereich.Unbekannt,
        "—", string.Empty, null, grund)
        {
            Laeuft = false
        };

    private static string Fusszeile(AircraftState s, Drehzahlgrenzen? grenzen, Drehzahlbereich bereich)
    {
        if (!s.EngineRunning) return "Triebwerk aus";
        if (grenzen is null) return "keine Drehzahlgrenzen bekannt";

        if (bereich == Drehzahlbereich.Rot) return "über der roten Linie — Leistung wegnehmen";
        if (bereich == Drehzahlbereich.Gelb) return "gelber Bereich — nicht auf Dauer";

        // Liegt der grüne Anfang bei 60 % der Höchstdrehzahl, ist er geschätzt.
        var geschaetzt = s.MaxEngineRpm > 0 && Math.Abs(grenzen.GruenAb - s.MaxEngineRpm * 0.6) <= 1;
        return geschaetzt
            ? $"grün ab {Zahl(grenzen.GruenAb)} (geschätzt), rot ab {Zahl(grenzen.RotAb)}"
            : $"grüner Bogen {Zahl(grenzen.GruenAb)}–{Zahl(grenzen.RotAb)}";
    }

    private static string Zahl(double wert) => wert.ToString("N0", Kultur);

    private static readonly CultureInfo Kultur = CultureInfo.GetCultureInfo("de-DE");
}

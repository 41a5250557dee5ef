using System.Globalization;
using FlightHelper.Core.Model;
using FlightHelper.Core.Sprachen;

namespace FlightHelper.Core.Flight;

/// <summary>
/// Eine Trimmwert-Anzeige: die Stellung als <b>Anteil −1…+1</b> für einen zentrierten Balken,
/// dazu der Wert als Text und ob die Achse neutral steht.
/// </summary>
public sealed record Trimmwert(
    Trimmachse Achse,
    string Name,
    double Anteil,
    string Wert,
    bool Neutral);

/// <summary>
/// <para>Der <b>Trimmrechner</b> beschreibt, wo die drei Trimmachsen stehen. Er gibt für jede Achse den Anteil
/// am möglichen Ausschlag und eine Zahl: <b>Grad beim Höhenruder, Prozent bei Quer- und Seitenruder</b>.</para>
/// </summary>
public static class Trimmrechner
{
    /// <summary>
    /// <b>Ersatzgrenze des Höhenrudertrimms (Grad)</b>, wenn das Flugzeug keine brauchbare Grenze meldet.
    /// </summary>
    public const double ErsatzGrenzeGrad = 20.0;

    /// <summary>Neutral: unter einem halben Prozent des Ausschlags.</summary>
    private const double NeutralSchwelle = 0.005;
    private static CultureInfo Kultur => Sprache.Kultur;

    /// <summary>
    /// Die Trimmwerte in der Reihenfolge <b>Höhe · Quer · Seite</b>.
    /// </summary>
    public static IReadOnlyList<Trimmwert> Bestimmen(AircraftState s) =>
    [
        Hoehe(s),
        Prozentachse(Trimmachse.Quer, Sprache.T("QUERRUDER"), s.AileronTrimPercent),
        Prozentachse(Trimmachse.Seite, Sprache.T("SEITENRUDER"), s.RudderTrimPercent),
    ];

    private static Trimmwert Hoehe(AircraftState s)
    {
        var grad = s.ElevatorTrimDegrees;
        // Nach oben gilt die obere Grenze, nach unten die untere.
        var grenze = grad >= 0 ? s.ElevatorTrimUpLimitDegrees : s.ElevatorTrimDownLimitDegrees;
        grenze = Math.Abs(grenze);
        if (grenze < 0.5)
            grenze = ErsatzGrenzeGrad;
        var anteil = Math.Clamp(grad / grenze, -1.0, 1.0);

        return new Trimmwert(Trimmachse.Hoehe, Sprache.T("HÖHENRUDER"), anteil,
            grad.ToString("N1", Kultur) + "°", Math.Abs(anteil) < NeutralSchwelle);
    }

    private static Trimmwert Prozentachse(Trimmachse achse, string name, double prozent)
    {
        var anteil = Math.Clamp(prozent / 100.0, -1.0, 1.0);
        return new Trimmwert(achse, name, anteil,
            prozent.ToString("N1", Kultur) + " %", Math.Abs(anteil) < NeutralSchwelle);
    }
}

/// <summary>
/// <b>Ein Prüfergebnis</b> mit Stufe, Kurzfassung und Hinweis.
/// </summary>
public sealed record Befund(Stufe Stufe, string Kurzfassung, string Hinweis);

/// <summary>
/// <para><b>Die Gewichtsprüfung</b> vergleicht das Gesamtgewicht mit dem Höchstgewicht: darüber eine Warnung,
/// <b>über 95 %</b> ein Achtung, sonst ruhig.</para>
///
/// <para>Fehlen die Gewichtsangaben, gibt es keinen Befund.</para>
/// </summary>
public static class Gewichtspruefung
{
    private const double PfundJeKilo = 2.20462;
    private const double Grenze = 1.0;
    private const double Knapp = 0.95;

    public static Befund? Pruefen(AircraftState s)
    {
        if (s.TotalWeightPounds <= 0 || s.MaxGrossWeightPounds <= 0)
            return null;

        var anteil = s.TotalWeightPounds / s.MaxGrossWeightPounds;
        var gewicht = Kilo(s.TotalWeightPounds);
        var maximum = Kilo(s.MaxGrossWeightPounds);
        var rahmen = Sprache.T("{0} von {1} kg", gewicht, maximum);

        if (anteil > Grenze)
        {
            var zu_viel = Kilo(s.TotalWeightPounds - s.MaxGrossWeightPounds);
            return new Befund(Stufe.Warnung,
                Sprache.T("{0} — {1} kg zu viel", rahmen, zu_viel),
                Sprache.T("Über dem Höchstgewicht. Das Flugzeug fliegt trotzdem, aber es braucht mehr Bahn, "
                        + "steigt schlechter und die zulässigen Geschwindigkeiten gelten nicht mehr. "
                        + "Sprit ablassen oder Gewicht ausladen."));
        }

        if (anteil > Knapp)
        {
            return new Befund(Stufe.Achtung,
                Sprache.T("{0} — knapp", rahmen),
                Sprache.T("{0} des Höchstgewichts. An einem warmen Tag oder auf einem hoch gelegenen Platz wird "
                          + "die Startstrecke damit deutlich länger als gewohnt.", Prozent(anteil)));
        }

        return new Befund(Stufe.Ruhig, rahmen,
            Sprache.T("{0} des Höchstgewichts — im Rahmen.", Prozent(anteil)));
    }

    private static string Kilo(double pfund) =>
        (pfund / PfundJeKilo).ToString("N0", Sprache.Kultur);

    private static string Prozent(double anteil) =>
        (anteil * 100).ToString("N0", Sprache.Kultur) + " %";
}

/// <summary>
/// <para><b>Die Vereisungsprüfung</b> prüft in der Luft, ob schon Eis ansetzt oder ob das Flugzeug bei
/// <b>Temperaturen zwischen −25 °C und +5 °C</b> in einer Wolke oder im Niederschlag fliegt.</para>
///
/// <para>Am Boden gibt es keinen Befund.</para>
/// </summary>
public static class Vereisungspruefung
{
    /// <summary>Die höchste Temperatur, bei der <b>Vereisungsgefahr</b> angenommen wird.</summary>
    private const double Obergrenze = 5.0;

    /// <summary>Die niedrigste Temperatur, bei der Vereisungsgefahr angenommen wird.</summary>
    private const double Untergrenze = -25.0;

    /// <summary>
    /// <b>Ab diesem Eisansatz (Prozent) gilt Eis als am Flugzeug.</b>
    /// </summary>
    private const double EisSpuerbar = 1.0;

    public static Befund? Pruefen(AircraftState s)
    {
        if (s.OnGround)
            return null;

        var temp = s.OutsideTemperatureCelsius;
        var kalt = temp <= Obergrenze && temp >= Untergrenze;
        var feucht = s.InCloud || s.PrecipitationState >= 2;
        var wert = temp.ToString("N0", Sprache.Kultur) + " °C";

        if (s.StructuralIcePercent >= EisSpuerbar)
        {
            return new Befund(Stufe.Warnung,
                Sprache.T("Eis am Flugzeug · {0}", wert),
                Sprache.T("Es setzt bereits Eis an. Enteisung einschalten, wenn vorhanden, und die Höhe verlassen: "
                        + "tiefer in wärmere Luft oder hinauf über die Wolke."));
        }

        if (kalt && feucht)
        {
            var quelle = s.InCloud ? Sprache.T("in Wolke") : Sprache.T("im Niederschlag");
            return new Befund(Stufe.Achtung,
                Sprache.T("Vereisungsgefahr · {0} {1}", wert, quelle),
                Sprache.T("Feuchtigkeit und Temperatur um den Gefrierpunkt — die Mischung, aus der Eis wird. "
                        + "Pitot-Heizung an, Vergaservorwärmung nach Handbuch, und die Fahrt im Auge behalten."));
        }

        if (kalt)
        {
            return new Befund(Stufe.Ruhig, Sprache.T("kalt, aber trocken · {0}", wert),
                Sprache.T("Kalt genug für Eis, aber ohne Feuchtigkeit passiert nichts. In eine Wolke sollte "
                          + "man bei dieser Temperatur trotzdem nicht hineinfliegen."));
        }

        return new Befund(Stufe.Ruhig, Sprache.T("keine Gefahr · {0}", wert),
            Sprache.T("Zu warm für Eis."));
    }
}

using System.Globalization;
using FlightHelper.Core.Model;

namespace FlightHelper.Core.Flight;

/// <summary>Eine Trimm-Achse, nach Handbuchregel (s. docs/szenarien/flugpraxis.md, F-2.2).</summary>
public enum Trimmachse
{
    Quer,
    Hoehe,
    Seite,
    ElektrischeQuerruder
}

/// <summary>Ein Trimmwert zum Flugzustand. Anteil in [-1..+1]; Neutral, wenn der Anzeiger auf der Mittelmarke steht.</summary>
public sealed record Trimmwert(Trimmachse Achse, string Name, double Anteil, string Wert, bool Neutral);

/// <summary>
/// Verdichtet die Trimm-Rohwerte zu je einem normierten Anteil pro Achse — derselbe Maßstab wie
/// überall, damit alle Anzeiger zu demselben Flugzustand stehen (erkenntnisse.md, Mess-Abschnitt A-4).
/// </summary>
public static class Trimmrechner
{
    private static readonly CultureInfo De = new("de-DE");

    /// <summary>Ersatzgrenze für den Höhenruder-Trimm, wenn die Maschine keine Grenzen nennt (flugpraxis.md, F-2.2).</summary>
    public const double ErsatzGrenzeGrad = 20.0;

    /// <summary>Was so klein ist, dass der Anzeiger auf der Mittelmarke steht (flugpraxis.md, F-2.2-3).</summary>
    private const double NeutralSchwelle = 0.005;

    /// <summary>
    /// Bestimmt die Trimmwerte zum Flugzustand, eine Zeile je Achse. Höhenruder von den eigenen
    /// Grenzen, Seiten- und Querruder aus der Bedienstellung in Prozent.
    /// </summary>
    public static IReadOnlyList<Trimmwert> Bestimmen(AircraftState s)
    {
        return
        [
            Hoehe(s),
            Prozentachse(Trimmachse.Quer, "QUERRUDER", s.AileronTrimPercent),
            Prozentachse(Trimmachse.Seite, "SEITENRUDER", s.RudderTrimPercent)
        ];
    }

    /// <summary>
    /// Das Höhenruder hat eine eigene Regel (F-2.2-2): erst die Grenze wählen, dann den Anteil bilden.
    /// Die Richtung trägt schon der Rohwert; ein positiver Wert wird an der oberen Grenze gemessen.
    /// </summary>
    private static Trimmwert Hoehe(AircraftState s)
    {
        double grad = s.ElevatorTrimDegrees;
        double grenze = grad >= 0 ? s.ElevatorTrimUpLimitDegrees : s.ElevatorTrimDownLimitDegrees;
        grenze = Math.Abs(grenze);
        if (grenze < 0.5)
        {
            grenze = ErsatzGrenzeGrad;
        }

        double anteil = Math.Clamp(grad / grenze, -1.0, 1.0);
        return new Trimmwert(
            Trimmachse.Hoehe, "HÖHENRUDER",
            anteil, grad.ToString("N1", De) + "°",
            Math.Abs(anteil) < NeutralSchwelle);
    }

    /// <summary>
    /// Die Prozentachsen — Quer- und Seitenruder — teilen sich die Regel
    /// (flugpraxis.md, F-2.2-2).
    /// </summary>
    private static Trimmwert Prozentachse(Trimmachse achse, string name, double prozent)
    {
        double anteil = Math.Clamp(prozent / 100.0, -1.0, 1.0);
        return new Trimmwert(
            achse, name,
            anteil, prozent.ToString("N1", De) + " %",
            Math.Abs(anteil) < NeutralSchwelle);
    }
}

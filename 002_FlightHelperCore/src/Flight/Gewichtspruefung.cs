/*
 * Rates the aircraft's total weight against its maximum gross weight and returns a Befund, or null
 * when either weight is not positive. The ratio of the two pound values picks the level: above 1.0
 * gives Warnung with the excess, above 0.95 gives Achtung, and anything lower gives Ruhig. All
 * displayed weights are converted to whole kilograms with German number formatting.
 */
using System.Globalization;
using FlightHelper.Core.Model;

namespace FlightHelper.Core.Flight;

/// <summary>
/// Gewicht gegen Höchstgewicht. Das Gesamtgewicht kommt in Pfund und wird in Kilogramm angezeigt.
/// </summary>
public static class Gewichtspruefung
{
    private const double PfundJeKilo = 2.20462;

    /// <summary>Über dieser Anteilsgrenze ist das Flugzeug zu schwer (Anteil des Höchstgewichts).</summary>
    private const double Grenze = 1.0;

    /// <summary>Über dieser Anteilsgrenze wird es knapp.</summary>
    private const double Knapp = 0.95;

    /// <summary>Stuft das Gewicht ab; ohne belastbare Werte kein Urteil.</summary>
    public static Befund? Pruefen(AircraftState s)
    {
        // Non-positive weights give no verdict, and this check also prevents division by zero.
        if (s.TotalWeightPounds <= 0 || s.MaxGrossWeightPounds <= 0)
        {
            return null;
        }

        // Example: 2,500 lb of 2,550 lb gives about 0.98, which is between Knapp and Grenze, so
        // Achtung.
        double anteil = s.TotalWeightPounds / s.MaxGrossWeightPounds;
        string ist = Kilo(s.TotalWeightPounds);
        string max = Kilo(s.MaxGrossWeightPounds);
        string zeile = ist + " von " + max + " kg";

        // A ratio of exactly 1.0 is not over the limit and falls through to the Achtung check.
        if (anteil > Grenze)
        {
            // Example: 2,700 − 2,550 = 150 lb, which shows as "68".
            string zuViel = Kilo(s.TotalWeightPounds - s.MaxGrossWeightPounds);
            return new Befund(
                Stufe.Warnung,
                zeile + " — " + zuViel + " kg zu viel",
                "Über dem Höchstgewicht. Das Flugzeug fliegt trotzdem, aber es braucht "
                    + "mehr Bahn, steigt schlechter und die zulässigen Geschwindigkeiten gelten "
                    + "nicht mehr. Sprit ablassen oder Gewicht ausladen.");
        }

        if (anteil > Knapp)
        {
            return new Befund(
                Stufe.Achtung,
                zeile + " — knapp",
                Prozent(anteil) + " des Höchstgewichts. An einem warmen Tag oder auf einem "
                    + "hoch gelegenen Platz wird die Startstrecke damit deutlich länger als "
                    + "gewohnt.");
        }

        return new Befund(
            Stufe.Ruhig,
            zeile,
            Prozent(anteil) + " des Höchstgewichts — im Rahmen.");
    }

    private static string Kilo(double pfund)
    {
        CultureInfo de = CultureInfo.GetCultureInfo("de-DE");
        // N0 rounds to a whole number with de-DE grouping, so 2,550 lb shows as "1.157".
        return (pfund / PfundJeKilo).ToString("N0", de);
    }

    private static string Prozent(double anteil)
    {
        CultureInfo de = CultureInfo.GetCultureInfo("de-DE");
        return (anteil * 100.0).ToString("N0", de) + " %";
    }
}

using System;

namespace FlightHelper.Core.Flight;

/// <summary>
/// Leitet die Fahrtmesser-Muster aus den Flugzeugdaten des Simulators ab.
/// </summary>
public static class Musterspeedrechner
{
    private const double AnflugFaktor = 1.3;

    private const double AbhebenFaktor = 1.15;

    private const double SteigenFaktor = 1.4;

    /// <summary>Musterspeeds aus den Flugzeugdaten, <c>null</c> wenn die Daten dafür nicht taugen.</summary>
    public static Musterspeeds? Bestimmen(FlightHelper.Core.Model.AircraftState s)
    {
        double anflug = Plausibel(s.StallSpeedLandingKnots);
        double sauber = Plausibel(s.StallSpeedCleanKnots);
        if (anflug == 0 && sauber == 0)
            return null;

        if (anflug == 0) anflug = sauber * 0.9; // mit Klappen ist das Überziehen leichter
        if (sauber == 0) sauber = anflug * 1.1;

        double start = Plausibel(s.DesignTakeoffSpeedKnots);
        if (start == 0) start = sauber * AbhebenFaktor;

        double steigen = Plausibel(s.DesignClimbSpeedKnots);
        if (steigen == 0) steigen = sauber * SteigenFaktor;

        return new Musterspeeds(
            Runden(start),
            Runden(steigen),
            Runden(anflug * AnflugFaktor),
            // Kein DesignCruiseSpeed -> 0, Hinweis ohne Reise.
            Runden(Plausibel(s.DesignCruiseSpeedKnots)),
            Runden(anflug),
            Runden(sauber));
    }

    /// <summary>
    /// Anzeigetext zu den Musterspeeds.
    /// </summary>
    public static string Hinweis(Musterspeeds speeds)
    {
        string reise = speeds.Reise > 0 ? $"Reise {speeds.Reise} · " : string.Empty;
        return reise +
            $"Überziehen {speeds.UeberziehenLandung} mit Klappen, {speeds.UeberziehenSauber} ohne — " +
            "aus den Daten des Musters, Anflug als " + "1,3" +
            "-faches der Überziehgeschwindigkeit. Im echten Flug gilt das Handbuch.";
    }

    /// <summary>
    /// Werte außerhalb von 20 bis 400 Kt gelten als fehlend (0).
    /// </summary>
    private static double Plausibel(double wert)
        => wert >= Untergrenze && wert <= Obergrenze ? wert : 0;

    // Nicht Math.Round allein: .5-Werte fielen auf Banker's Rounding (216,5 -> 216).
    // AwayFromZero für reproduzierbare Grenzen.
    private static int Runden(double wert)
        => (int)Math.Round(wert, MidpointRounding.AwayFromZero);

    private const double Untergrenze = 20;
    private const double Obergrenze = 400;
}

using System.Globalization;
using FlightHelper.Core.Model;

namespace FlightHelper.Core.Flight;

/// <summary>
/// Vereisung: kalt und feucht in der Luft, oder es setzt bereits Eis an.
/// </summary>
public static class Vereisungspruefung
{
    /// <summary>
    /// Obergrenze der Außentemperatur in °C, bis zu der Vereisung möglich ist.
    /// </summary>
    private const double Obergrenze = 5.0;

    /// <summary>Untergrenze der Außentemperatur in °C, ab der Vereisung möglich ist.</summary>
    private const double Untergrenze = -25.0;

    /// <summary>Ab diesem Eisansatz in Prozent wird gewarnt.</summary>
    private const double EisSpuerbar = 1.0;

    /// <summary>
    /// Stuft Vereisungsgefahr ab — aus der Lage des <c>AircraftState</c>, ohne Oberfläche.
    /// </summary>
    public static Befund? Pruefen(AircraftState s)
    {
        if (s.OnGround)
        {
            return null; // Am Boden gibt es keine Vorwarnung.
        }

        double aussen = s.OutsideTemperatureCelsius;
        bool kalt = aussen <= Obergrenze && aussen >= Untergrenze;
        bool feucht = s.InCloud || s.PrecipitationState >= 2;
        string temp = aussen.ToString("N0", CultureInfo.GetCultureInfo("de-DE")) + " °C";

        // Eis, das schon ansetzt, geht jeder Wetterlage vor.
        if (s.StructuralIcePercent >= EisSpuerbar)
        {
            return new Befund(
                Stufe.Warnung,
                "Eis am Flugzeug · " + temp,
                "Es setzt bereits Eis an. Enteisung einschalten, wenn vorhanden, und "
                    + "die Höhe verlassen: tiefer in wärmere Luft oder hinauf über "
                    + "die Wolke.");
        }

        if (kalt && feucht)
        {
            string wo = s.InCloud ? "in Wolke" : "im Niederschlag";
            return new Befund(
                Stufe.Achtung,
                "Vereisungsgefahr · " + temp + " " + wo,
                "Feuchtigkeit und Temperatur um den Gefrierpunkt — die Mischung, aus der "
                    + "Eis wird. Pitot-Heizung an, Vergaservorwärmung nach Handbuch, und "
                    + "die Fahrt im Auge behalten.");
        }

        if (kalt)
        {
            return new Befund(
                Stufe.Ruhig,
                "kalt, aber trocken · " + temp,
                "Kalt genug für Eis, aber ohne Feuchtigkeit passiert nichts. In eine "
                    + "Wolke sollte man bei dieser Temperatur trotzdem nicht hineinfliegen.");
        }

        return new Befund(
            Stufe.Ruhig,
            "keine Gefahr · " + temp,
            "Zu warm für Eis.");
    }
}

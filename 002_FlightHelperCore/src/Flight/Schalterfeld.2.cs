/*
 * Builds the panel's lamp list from one AircraftState, always in the same eleven-entry order. Nine
 * plain switches light green when on and dark when off. The parking brake and landing gear each
 * get a derived colour and a matching text.
 */
using FlightHelper.Core.Model;

namespace FlightHelper.Core.Flight;

/// <summary>
/// Das Schalterfeld: die Schalter des Panels als Lampen, darunter Parkbremse
/// und Fahrwerk.
///
/// Die Reihenfolge der Liste ist fest und gehört zum Vertrag mit dem Frontend.
/// </summary>
public static class Schalterfeld
{
    /// <summary>
    /// Gear at or above this percent counts as fully extended.
    /// </summary>
    private const double AusgefahrenProzent = 99.0;
    /// <summary>
    /// Gear at or below this percent counts as retracted; anything strictly between the two
    /// thresholds, e.g. 50, counts as in transit.
    /// </summary>
    private const double EingefahrenProzent = 1.0;

    public static IReadOnlyList<Lampe> Bestimmen(AircraftState s) =>
    [
        new Lampe("BATT", "Batterie-Hauptschalter", Schalter(s.MasterBatteryOn)),
        new Lampe("AVIONIK", "Avionik-Hauptschalter", Schalter(s.AvionicsMasterOn)),
        new Lampe("SPRITPUMPE", "Kraftstoffpumpe", Schalter(s.FuelPumpOn)),
        new Lampe("PITOTHEIZUNG", "Staurohrheizung — hält das Röhrchen eisfrei, aus dem die Fahrt kommt", Schalter(s.PitotHeatOn)),
        new Lampe("BEACON", "Rundumlicht", Schalter(s.BeaconLightOn)),
        new Lampe("NAV", "Positionslichter", Schalter(s.NavLightOn)),
        new Lampe("STROBE", "Blitzlichter", Schalter(s.StrobeLightOn)),
        new Lampe("LANDELICHT", "Landescheinwerfer", Schalter(s.LandingLightOn)),
        new Lampe("ROLLLICHT", "Rollscheinwerfer", Schalter(s.TaxiLightOn)),
        new Lampe("PARKBREMSE", Parkbremsentext(s), Parkbremse(s)),
        new Lampe("FAHRWERK", Fahrwerkstext(s), Fahrwerk(s))
    ];

    private static Lampenfarbe Schalter(bool an) => an ? Lampenfarbe.Gruen : Lampenfarbe.Dunkel;

    /// <summary>
    /// A set brake shows amber rather than the green that the switch lamps use.
    /// </summary>
    private static Lampenfarbe Parkbremse(AircraftState s) =>
        s.ParkingBrakeOn ? Lampenfarbe.Bernstein : Lampenfarbe.Dunkel;

    private static string Parkbremsentext(AircraftState s) =>
        s.ParkingBrakeOn ? "Parkbremse angezogen" : "Parkbremse gelöst";

    /// <summary>
    /// The extended check runs first, so 99 or more is green, 1 or less is dark, and e.g. 42.5 is
    /// amber.
    /// </summary>
    private static Lampenfarbe Fahrwerk(AircraftState s) =>
        s.GearPositionPercent >= AusgefahrenProzent ? Lampenfarbe.Gruen
        : s.GearPositionPercent <= EingefahrenProzent ? Lampenfarbe.Dunkel
        : Lampenfarbe.Bernstein;

    /// <summary>
    /// Uses the same thresholds and order as Fahrwerk, so the text always agrees with the lamp
    /// colour.
    /// </summary>
    private static string Fahrwerkstext(AircraftState s) =>
        s.GearPositionPercent >= AusgefahrenProzent ? "Fahrwerk ausgefahren"
        : s.GearPositionPercent <= EingefahrenProzent ? "Fahrwerk eingefahren"
        : "Fahrwerk fährt gerade";
}

using FlightHelper.Core.Model;
using FlightHelper.Core.Sprachen;

namespace FlightHelper.Core.Flight;

/// <summary>
/// Das Schalterfeld des Dach - Tastenbildes.
///
/// Es liest die Schalter und Anzeigen eines Momentbildes und setzt sie
/// in Lampen um: dunkel fuer aus, gruen fuer "gut" und bernstein fuer
/// "Achtung".
/// </summary>
public static class Schalterfeld
{
    /// <summary>
    /// Wie weit ein Radfahrwerk ausgefahren sein muss, damit wir es
    /// fuer gruen halten. Der Simulator meldet die Stellung von Null bis
    /// Hundert; was zwischen den beiden Grenzen liegt, bleibt bernstein.
    /// </summary>
    private const double AusgefahrenProzent = 99;

    /// <summary>
    /// Wie weit ein Radfahrwerk eingefahren sein muss, damit seine
    /// Lampe dunkel bleibt.
    /// </summary>
    private const double EingefahrenProzent = 1;

    /// <summary>
    /// Liest die Schalteranzeigen eines Momentbildes und gibt sie in
    /// fester Reihenfolge zurueck.
    /// </summary>
    public static IReadOnlyList<Lampe> Bestimmen(AircraftState s)
    {
        return

        [
            new("BATT", Sprache.T("Bordbatterie"), Schalter(s.MasterBatteryOn)),
            new("AVIONIK", Sprache.T("Bordelektronik"), Schalter(s.AvionicsMasterOn)),
            new(
                "SPRITPUMPE",
                Sprache.T("Kraftstoffpumpe"),
                Schalter(s.FuelPumpOn)
            ),
            new(
                "PITOTHEIZUNG",
                Sprache.T(
                    "Staurohrheizung — hält das Röhrchen eisfrei, aus dem die Fahrt kommt"
                ),
                Schalter(s.PitotHeatOn)
            ),
            new(
                "BEACON",
                Sprache.T("Rundumlicht"),
                Schalter(s.BeaconLightOn)
            ),
            new(
                "NAV",
                Sprache.T("Positionslichter"),
                Schalter(s.NavLightOn)
            ),
            new(
                "STROBE",
                Sprache.T("Blitzlichter"),
                Schalter(s.StrobeLightOn)
            ),
            new(
                "LANDELICHT",
                Sprache.T("Landescheinwerfer"),
                Schalter(s.LandingLightOn)
            ),
            new(
                "ROLLLICHT",
                Sprache.T("Bodenbeleuchtung"),
                Schalter(s.TaxiLightOn)
            ),
            new("PARKBREMSE", Parkbremsentext(s), Parkbremse(s)),
            new("FAHRWERK", Fahrwerkstext(s), Fahrwerk(s)),
        ];
    }

    /// <summary>
    /// Ein eingeschalteter Schalter leuchtet gruen, ein ausgeschalteter
    /// bleibt dunkel.
    /// </summary>
    private static Lampenfarbe Schalter(bool an)
    {
        return an ? Lampenfarbe.Gruen : Lampenfarbe.Dunkel;
    }

    /// <summary>
    /// Eine angezogene Parkbremse ist kein Notfall, verdient aber
    /// Aufmerksamkeit - darum bernstein.
    /// </summary>
    private static Lampenfarbe Parkbremse(AircraftState s)
    {
        return s.ParkingBrakeOn ? Lampenfarbe.Bernstein : Lampenfarbe.Dunkel;
    }

    /// <summary>
    /// Die Worte, die der Schirmleser zur Lampe der Parkbremse sagt.
    /// </summary>
    private static string Parkbremsentext(AircraftState s)
    {
        return s.ParkingBrakeOn
            ? Sprache.T("Parkbremse angezogen")
            : Sprache.T("Parkbremse gelöst");
    }

    /// <summary>
    /// Gruen, wenn das Fahrwerk ausgefahren ist, dunkel, wenn es
    /// eingefahren ist, und bernstein, solange es faehrt.
    /// </summary>
    private static Lampenfarbe Fahrwerk(AircraftState s)
    {
        double p = s.GearPositionPercent;
        if (p >= AusgefahrenProzent)
            return Lampenfarbe.Gruen;
        return p <= EingefahrenProzent ? Lampenfarbe.Dunkel : Lampenfarbe.Bernstein;
    }

    /// <summary>
    /// Was der Schirmleser zu der Farbe des Fahrwerks sagt - bernstein
    /// heisst "faehrt gerade", dunkel "eingefahren", gruen "ausgefahren".
    /// </summary>
    private static string Fahrwerkstext(AircraftState s)
    {
        double p = s.GearPositionPercent;
        if (p >= AusgefahrenProzent)
            return Sprache.T("Fahrwerk ausgefahren");
        return p <= EingefahrenProzent ? Sprache.T("Fahrwerk eingefahren") : Sprache.T("Fahrwerk fährt gerade");
    }
}

/*
 * Holds a fixed, ordered table of cockpit controls. Each entry pairs an id and a display name with
 * a reader that pulls one number out of AircraftState, a formatter that turns that number into
 * text, two direction words and a numeric step value. Boolean switches go through Kippschalter,
 * which turns their true/false state into 1/0 so that they fit the same numeric shape as levers
 * and dials. Zonenfinder walks Alle from top to bottom and checks each entry's Stichworte, so the
 * order of this list decides which entry wins when two keywords of equal length match. Frequenz
 * and Zahl are the formatting and parsing helpers for the radio and transponder entries.
 */
#nullable enable

using FlightHelper.Core.Model;

namespace FlightHelper.Core.Steuerung;

/// <summary>
/// Alle Schalter, die das Plugin bisher schaltet, als datengetriebene Liste.
/// Wer einen weiteren Schalter einbaut, traegt einen Eintrag ein.
/// </summary>
public static class Schalterliste
{
    /// <summary>Ein-/aus-Schalter: Werte ueber 0,5 gelten als an.</summary>
    private static string AnAus(double wert) => wert > 0.5 ? "an" : "aus";

    /// <summary>
    /// Builds an entry for a boolean switch. The reader maps true to 1 and false to 0, and AnAus
    /// reads above 0.5 as on, so true is shown as "an" and false as "aus". The step value passed is
    /// also 0.5. The direction words default to "an"/"aus" and the short name defaults to an empty
    /// string. Ruhewert is left unset here, unlike most of the entries built directly with new
    /// Schalter.
    /// </summary>
    private static Schalter Kippschalter(
        string kennung, string klartext,
        Func<AircraftState, bool> lesen, string[] stichworte,
        string mehr = "an", string weniger = "aus", string kurz = "")
        => new(kennung, klartext,
            s => lesen(s) ? 1d : 0d,
            AnAus,
            mehr, weniger, 0.5)
        {
            Stichworte = stichworte,
            Kurz = kurz,
        };

    /// <summary>
    /// Order matters for Zonenfinder: the longest matching keyword wins, and on a tie the entry
    /// listed higher wins. For example, the text "Parkbremse lösen" contains both "parkbremse" (10
    /// characters, parking brake) and "bremse" (6 characters, wheel brake). Because 10 is longer,
    /// the parking brake wins. Some entries, such as the autopilot targets, COM 1 standby, COM 2
    /// and NAV 1 standby, set no Stichworte, so a keyword match cannot pick them.
    /// </summary>
    public static IReadOnlyList<Schalter> Alle { get; } =
    [
        new Schalter("klappen", "Klappen",
            s => s.FlapsHandleIndex,
            w => $"Stufe {w:0}",
            "ausfahren", "einfahren", 0.5)
        {
            // Keywords must be written in lower case. Zonenfinder lowercases the text with
            // ToLowerInvariant and then compares ordinally, so a keyword that contains capital
            // letters could never match.
            Stichworte = ["klappen", "flaps"],
        },

        new Schalter("fahrwerk", "Fahrwerk",
            s => s.GearPositionPercent,
            w => w > 50 ? "ausgefahren" : "eingefahren",
            "ausfahren", "einfahren", 25)
        {
            Stichworte = ["fahrwerk", "gear"],
            Ruhewert = 50,
        },

        Kippschalter("parkbremse", "Parkbremse",
            s => s.ParkingBrakeOn, ["parkbremse", "park brake", "parking brake"],
            "anziehen", "lösen"),

        new Schalter("radbremse", "Radbremse",
            s => Math.Max(s.BrakeLeftPercent, s.BrakeRightPercent),
            w => $"{w:N0} %",
            "betätigen", "lösen", 8)
        {
            Stichworte = ["bremse", "bremsen", "brakes", "radbremse"],
            Ruhewert = 5,
        },

        new Schalter("stoerklappen", "Störklappen",
            s => s.SpoilersPercent,
            w => $"{w:N0} %",
            "ausfahren", "einfahren", 8)
        {
            Stichworte = ["störklappen", "stoerklappen", "spoiler", "speedbrake", "bremsklappen"],
            Kurz = "Störklappen",
            Ruhewert = 5,
        },

        new Schalter("propeller", "Propellerverstellung",
            s => s.PropellerPercent,
            w => $"{w:N0} %",
            "auf steil", "auf flach", 4)
        {
            Stichworte = ["propeller", "prop", "verstellpropeller"],
            Kurz = "Propeller",
            Ruhewert = double.MaxValue,
        },

        Kippschalter("kraftstoffpumpe", "Kraftstoffpumpe",
            s => s.FuelPumpOn, ["kraftstoffpumpe", "benzinpumpe", "fuel pump", "boost pump"],
            kurz: "Spritpumpe"),

        new Schalter("quertrimmung", "Querrudertrimmung",
            s =>s.AileronTrimPercent,
            w => $"{w:N0} %",
            "nach rechts", "nach links", 1.5)
        {
            Stichworte = ["querrudertrimmung", "aileron trim"],
            Kurz = "Quertrimm",
            Ruhewert = double.MaxValue,
        },

        new Schalter("seitentrimmung", "Seitenrudertrimmung",
            s =>s.RudderTrimPercent,
            w => $"{w:N0} %",
            "nach rechts", "nach links", 1.5)
        {
            Stichworte = ["seitenrudertrimmung", "rudder trim"],
            Kurz = "Seitentrimm",
            Ruhewert = double.MaxValue,
        },

        Kippschalter("triebwerk", "Triebwerk",
            s => s.EngineRunning, ["triebwerk", "engine", "anlasser", "starter", "ignition", "magnet"],
            "anlassen", "abstellen"),

        Kippschalter("batterie", "Batterie-Hauptschalter",
            s => s.MasterBatteryOn, ["batterie", "master", "battery", "bat 1", "bat 2"],
            kurz: "Batterie"),

        Kippschalter("avionik", "Avionik-Hauptschalter",
            s => s.AvionicsMasterOn, ["avionik", "avionics"],
            kurz: "Avionik"),

        Kippschalter("pitot", "Pitotheizung",
            s => s.PitotHeatOn, ["pitot", "probe heat", "enteisung", "anti-ice", "anti ice"]),

        Kippschalter("landelicht", "Landelicht",
            s => s.LandingLightOn, ["landelicht", "landing light", "landescheinwerfer"]),

        Kippschalter("rolllicht", "Rolllicht",
            s => s.TaxiLightOn, ["rolllicht", "taxi light"]),

        Kippschalter("positionslicht", "Positionslicht",
            s => s.NavLightOn, ["positionslicht", "positionslichter", "nav light", "navigationslichter"]),

        Kippschalter("blitzlicht", "Blitzlicht",
            s => s.StrobeLightOn, ["blitzlicht", "blitzlichter", "strobe"]),

        Kippschalter("antikollisionslicht", "Antikollisionslicht",
            s => s.BeaconLightOn, ["antikollision", "zusammenstoßlicht", "beacon"],
            kurz: "Antikollision"),

        Kippschalter("autopilot", "Autopilot",
            s => s.AutopilotMaster, ["autopilot", "ap/yd", "yaw damper", "gierdämpfer"]),

        new Schalter("autopilot-hoehe", "Autopilot-Zielhöhe",
            s => s.AutopilotAltitudeTargetFeet,
            w => $"{w:N0} ft",
            "höher", "niedriger", 50)
        {
            Kurz = "AP-Zielhöhe",
            Ruhewert = double.MaxValue,
        },

        new Schalter("autopilot-kurs", "Autopilot-Zielkurs",
            s => s.AutopilotHeadingTargetDegrees,
            w => $"{w:N0}°",
            "verstellen", "verstellen", 2)
        {
            Kurz = "AP-Zielkurs",
            Ruhewert = double.MaxValue,
        },

        new Schalter("gas", "Gas",
            s =>s.ThrottlePercent,
            w => $"{w:N0} %",
            "erhöhen", "zurücknehmen", 4)
        {
            Stichworte = ["gashebel", "throttle", "leistung"],
            Ruhewert = double.MaxValue,
        },

        new Schalter("gemisch", "Gemisch",
            s => s.MixturePercent,
            w => $"{w:N0} %",
            "anfetten", "abmagern", 4)
        {
            Stichworte = ["gemisch", "mixture"],
            Ruhewert = double.MaxValue,
        },

        new Schalter("trimmung", "Höhenrudertrimmung",
            s =>s.ElevatorTrimDegrees,
            w => $"{w:N1}°",
            "kopflastiger", "schwanzlastiger", 0.3)
        {
            Stichworte = ["trimmung", "trim"],
            Kurz = "Trimmung",
            Ruhewert = double.MaxValue,
        },

        new Schalter("hoehenmesser", "Höhenmesser-Einstellung",
            s => s.AltimeterSettingHpa,
            w => $"{w:N0} hPa",
            "verstellen", "verstellen", 0.6)
        {
            Stichworte = ["höhenmesser", "hoehenmesser", "altimeter", "qnh"],
            Kurz = "Höhenmesser",
            Ruhewert = double.MaxValue,
        },

        new Schalter("com1-aktiv", "COM 1 aktiv",
            s => s.Com1ActiveMhz,
            Frequenz,
            "verstellen", "verstellen", 0.004)
        {
            Stichworte = ["funk", "com", "frequenz"],
            Ruhewert = double.MaxValue,
        },

        new Schalter("com1-standby", "COM 1 Standby",
            s => s.Com1StandbyMhz,
            Frequenz,
            "verstellen", "verstellen", 0.004)
        {
            Ruhewert = double.MaxValue,
        },

        new Schalter("com2-aktiv", "COM 2 aktiv",
            s => s.Com2ActiveMhz,
            Frequenz,
            "verstellen", "verstellen", 0.004)
        {
            Ruhewert = double.MaxValue,
        },

        new Schalter("nav1-aktiv", "NAV 1 aktiv",
            s => s.Nav1ActiveMhz,
            Frequenz,
            "verstellen", "verstellen", 0.004)
        {
            Stichworte = ["nav", "ils", "navigationsgerät"],
            Kurz = "NAV 1",
            Ruhewert = double.MaxValue,
        },

        new Schalter("nav1-standby", "NAV 1 Standby",
            s => s.Nav1StandbyMhz,
            Frequenz,
            "verstellen", "verstellen", 0.004)
        {
            Ruhewert = double.MaxValue,
        },

        new Schalter("transponder", "Transpondercode",
            s => Zahl(s.TransponderCode),
            w => w > 0 ? $"{w:0000}" : "—",
            "verstellen", "verstellen", 0.5)
        {
            Stichworte = ["transponder", "squawk"],
            Ruhewert = double.MaxValue,
        },
    ];

    /// <summary>
    /// Values below 100 are treated as no usable frequency and shown as a dash. For example, 0
    /// gives "—" and 118.5 gives "118.500 MHz". N3 uses the current culture, so under German
    /// settings the output is "118,500 MHz".
    /// </summary>
    private static string Frequenz(double mhz) => mhz >= 100 ? $"{mhz:N3} MHz" : "—";

    /// <summary>
    /// Parses the transponder code with the current culture's number rules. Null, empty or
    /// unparseable text gives 0, which the transponder formatter shows as "—". A code such as
    /// "0200" parses to 200, and the formatter's 0000 pattern pads it back to "0200".
    /// </summary>
    private static double Zahl(string code)
        => double.TryParse(code, out var wert) ? wert : 0;
}

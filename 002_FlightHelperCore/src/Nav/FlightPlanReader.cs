/*
 * Reads the simulator's saved flight-plan XML into a FlightRoute. Load opens the file with shared
 * access, takes the FlightPlan.FlightPlan element, maps each ATCWaypoint through ToWaypoint, and
 * fills runways and visual-pattern values through Text and Zahl. ToWaypoint matches the
 * WorldPosition text against the compiled pattern, and ToDegrees converts its degree, minute and
 * second groups. A missing file, a missing element or any exception ends in FlightRoute.Empty, or
 * in empty strings and zeros, never in a thrown error.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using FlightHelper.Core.Model;

namespace FlightHelper.Core.Nav;

/// <summary>
/// Liest den Flugplan, den der Spieler in MSFS angelegt hat (<c>CUSTOMFLIGHT.PLN</c>).
///
/// Die Datei wird mit <see cref="FileShare.ReadWrite"/> geöffnet, damit sie sich bei laufendem Sim einlesen lässt.
///
/// Nur das Nötige: Kopf, die <c>ATCWaypoint</c>s, die Pisten und die vereinfachte Platzrunde
/// für Anflug und Abflug.
/// </summary>
public static class FlightPlanReader
{
    /// <summary>
    /// When Datenablage.Umgebogen is set, the path comes from Datenablage.Datei; otherwise it is
    /// the fixed package folder under local application data. It is computed once, when the class
    /// is initialised.
    /// </summary>
    public static string DefaultPath { get; } = Datenablage.Umgebogen
        ? Datenablage.Datei("CUSTOMFLIGHT.PLN")
        : System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Packages", "Microsoft.Limitless_8wekyb3d8bbwe", "LocalState", "MISSIONS", "Custom", "CustomFlight", "CUSTOMFLIGHT.PLN");

    /// <summary>Der Flugplan aus der Datei; gibt es nichts zu lesen, ein leerer — keine Ausnahme.</summary>
    public static FlightRoute Load(string? path = null)
    {
        // A null path means the default location.
        path ??= DefaultPath;
        if (!File.Exists(path)) { return FlightRoute.Empty; }
        try
        {
            using FileStream datei = new(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            XDocument doc = XDocument.Load(datei);
            // Everything is read from the root's FlightPlan.FlightPlan child; without it the route
            // is empty.
            XElement? plan = doc.Root?.Element("FlightPlan.FlightPlan");
            if (plan is null) { return FlightRoute.Empty; }

            // Missing IDs become empty strings, which the airport fallback and the default title
            // below rely on.
            string von = (string?)plan.Element("DepartureID") ?? string.Empty;
            string nach = (string?)plan.Element("DestinationID") ?? string.Empty;
            // Waypoints whose trimmed id is empty are dropped.
            var wege = plan.Elements("ATCWaypoint").Select(ToWaypoint).Where(w => w.Ident.Length > 0).ToList();
            // Die vereinfachte Platzrunde: Abstand und Höhe des Musters für Anflug und Abflug.
            XElement? anflug = plan.Element("ApproachDetails")?.Element("ApproachVisualPattern");
            XElement? abflug = plan.Element("DepartureDetails")?.Element("DepartureVisualPattern");

            // Keine Wegpunkte im Plan — dann stehen die beiden Flughäfen für die Route.
            if (wege.Count == 0)
            {
                // With no usable waypoints, the route becomes departure then destination as
                // airport entries, skipping whichever ID is empty.
                if (von.Length > 0) { wege.Add(new RouteWaypoint(von, RouteWaypointKind.Airport)); }
                if (nach.Length > 0) { wege.Add(new RouteWaypoint(nach, RouteWaypointKind.Airport)); }
            }
            // Without a Title, the name is built from the two IDs joined by a dash. A missing
            // pattern element gives an empty type and zero distance and altitude.
            return new FlightRoute((string?)plan.Element("Title") ?? $"{von} – {nach}", von, nach, wege)
            {
                PlanType = (string?)plan.Element("FPType") ?? string.Empty,
                DepartureRunway = (string?)plan.Element("DepartureDetails")?.Element("RunwayNumberFP") ?? string.Empty,
                ArrivalRunway = (string?)plan.Element("ArrivalDetails")?.Element("RunwayNumberFP") ?? string.Empty,
                ApproachPatternType = Text(anflug, "ApproachVisualPatternType"),
                ApproachPatternDistanceNm = Zahl(anflug, "VisualPatternDistance"),
                ApproachPatternAltitudeFeet = Zahl(anflug, "VisualPatternAltitude"),
                DeparturePatternDistanceNm = Zahl(abflug, "VisualPatternDistance"),
                DeparturePatternAltitudeFeet = Zahl(abflug, "VisualPatternAltitude"),
            };
        }
        catch (Exception)
        {
            // Eine unlesbare Datei gibt einen leeren Plan.
            return FlightRoute.Empty;
        }
    }

    /// <summary>Der Text des Unterelements, ohne die Leerzeichen rundherum — fehlt es, <see cref="string.Empty"/>.</summary>
    private static string Text(XElement? eltern, string name) => ((string?)eltern?.Element(name) ?? string.Empty).Trim();

    /// <summary>Die Zahl des Unterelements; fehlt es oder ist es keine, 0.</summary>
    private static double Zahl(XElement? eltern, string name) => double.TryParse(Text(eltern, name), NumberStyles.Float, CultureInfo.InvariantCulture, out double zahl) ? zahl : 0;

    // Der Flugplan schreibt die Himmelsrichtung als N/S und E/W/O (O für Ost).
    private static readonly Regex WorldPosition = new(
        @"(?<latSign>[NS])\s*(?<latDeg>[\d.]+)°\s*(?<latMin>[\d.]+)'\s*(?<latSec>[\d.]+)""\s*,\s*(?<lonSign>[EWO])\s*(?<lonDeg>[\d.]+)°\s*(?<lonMin>[\d.]+)'\s*(?<lonSec>[\d.]+)""\s*(?:,\s*(?<alt>[+\-][\d.]+))?",
        RegexOptions.Compiled | RegexOptions.CultureInvariant);

    private static RouteWaypoint ToWaypoint(XElement element)
    {
        // The trimmed id attribute; Load drops the waypoint when it is empty.
        string ident = ((string?)element.Attribute("id") ?? string.Empty).Trim();
        // The type is compared in lower case, so "VOR" and "vor" match alike; an unknown or
        // missing type becomes a plain waypoint.
        RouteWaypointKind art = ((string?)element.Element("ATCWaypointType") ?? string.Empty).ToLowerInvariant() switch
        {
            "airport" => RouteWaypointKind.Airport,
            "vor" => RouteWaypointKind.Vor,
            "ndb" => RouteWaypointKind.Ndb,
            "intersection" => RouteWaypointKind.Intersection,
            _ => RouteWaypointKind.Waypoint,
        };

        RouteWaypoint wp = new(ident, art);
        string? position = (string?)element.Element("WorldPosition");
        // With no WorldPosition, or text that does not match the pattern, only the id and kind are
        // set.
        if (position is null) { return wp; }

        Match match = WorldPosition.Match(position);
        if (!match.Success) { return wp; }
        // E.g. N47° 30' 0.00",E8° 15' 0.00",+001500.00 gives 47.5, 8.25 and 1,500 ft; without the
        // trailing altitude group, AltitudeFeet is null.
        return wp with
        {
            Latitude = ToDegrees(match, "lat"),
            Longitude = ToDegrees(match, "lon"),
            AltitudeFeet = match.Groups["alt"].Success
                ? double.Parse(match.Groups["alt"].Value, CultureInfo.InvariantCulture) : null,
        };
    }

    /// <summary>Grad + Bogenminuten + Bogensekunden + Himmelsrichtung → Dezimalgrad; Süd und West sind negativ.</summary>
    private static double ToDegrees(Match match, string prefix)
    {
        double grad = double.Parse(match.Groups[prefix + "Deg"].Value, CultureInfo.InvariantCulture);
        double minuten = double.Parse(match.Groups[prefix + "Min"].Value, CultureInfo.InvariantCulture);
        double sekunden = double.Parse(match.Groups[prefix + "Sec"].Value, CultureInfo.InvariantCulture);
        // E.g. 47° 30' 36" gives 47 + 30/60 + 36/3600 = 47.51.
        double dezimal = grad + minuten / 60 + sekunden / 3600;
        string richtung = match.Groups[prefix + "Sign"].Value;
        // Only S and W negate the value; N, E and O stay positive.
        return richtung is "S" or "W" ? -dezimal : dezimal;
    }
}

/*
 * Reads the simulator's custom flight plan XML into a FlightRoute. Load opens the file and
 * descends to the FlightPlan.FlightPlan element. It turns each ATCWaypoint into a RouteWaypoint
 * through ToWaypoint, which uses the WorldPosition pattern and ToDegrees for coordinates, and it
 * fills the runway and visual-pattern fields through Text and Zahl. A missing file, a missing plan
 * element or any exception while reading yields FlightRoute.Empty, so a failed read never returns
 * a partly filled route.
 */
using System.Text.RegularExpressions;
using System.Xml.Linq;
using FlightHelper.Core.Model;

namespace FlightHelper.Core.Nav;

/// <summary>
/// Liest den aktiven MSFS-Flugplan.
///
/// Die Datei liegt unter
/// %LocalAppData%\Packages\Microsoft.Limitless_8wekyb3d8bbwe\LocalState\MISSIONS\Custom\CustomFlight\CUSTOMFLIGHT.PLN.
/// Das Format ist eine XML-Datei.
/// </summary>
public static class FlightPlanReader
{
    public static string DefaultPath { get; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "Packages",
        "Microsoft.Limitless_8wekyb3d8bbwe",
        "LocalState",
        "MISSIONS",
        "Custom",
        "CustomFlight",
        "CUSTOMFLIGHT.PLN");

    /// <summary>
    /// Matches position text such as N47° 27' 50.00",E8° 33' 18.00",+001416.00, where the altitude
    /// part is optional and the longitude letter may be E, W or O; the group names share the lat
    /// and lon prefixes so ToDegrees can build them by concatenation.
    /// </summary>
    private static readonly Regex WorldPosition = new(
        @"(?<latSign>[NS])\s*(?<latDeg>[\d.]+)°\s*(?<latMin>[\d.]+)'\s*(?<latSec>[\d.]+)""" +
        @"\s*,\s*(?<lonSign>[EWO])\s*(?<lonDeg>[\d.]+)°\s*(?<lonMin>[\d.]+)'\s*(?<lonSec>[\d.]+)"
        + "\"" +
        @"\s*(?:,\s*(?<alt>[+\-][\d.]+))?",
        RegexOptions.Compiled | RegexOptions.CultureInvariant);

    public static FlightRoute Load(string? path = null)
    {
        // Null selects the default location; an explicit path is used exactly as given.
        path ??= DefaultPath;
        if (!File.Exists(path))
            return FlightRoute.Empty;

        try
        {
            // MSFS hält die Datei während des Fluges zum Schreiben offen.
            // FileShare.ReadWrite braucht es dafür.
            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            // Root?. covers a document without a root, and a plan whose root lacks this child is
            // treated the same as no plan.
            var root = XDocument.Load(stream)
                .Root?.Element("FlightPlan.FlightPlan");
            if (root == null)
                return FlightRoute.Empty;

            var departure = (string?)root.Element("DepartureID") ?? string.Empty;
            var destination = (string?)root.Element("DestinationID") ?? string.Empty;

            // ToWaypoint runs before the filter, so entries without an id attribute are dropped
            // rather than kept with an empty identifier.
            var waypoints = root.Elements("ATCWaypoint")
                .Select(ToWaypoint)
                .Where(w => w.Ident.Length > 0)
                .ToList();

            // Die Musterangaben stehen in ApproachDetails und DepartureDetails.
            // Fehlen sie, bleiben die Felder leer.
            var approach = root.Element("ApproachDetails")?.Element("ApproachVisualPattern");
            var departing = root.Element("DepartureDetails")?.Element("DepartureVisualPattern");

            // The airport fallback applies only when every waypoint was missing or filtered out;
            // if even one survives, departure and destination are not added.
            if (waypoints.Count == 0)
            {
                // Ohne Wegpunkte genügen als Gerüst die beiden Flugplätze.
                if (departure.Length > 0)
                    waypoints.Add(new RouteWaypoint(departure, RouteWaypointKind.Airport));
                if (destination.Length > 0)
                    waypoints.Add(new RouteWaypoint(destination, RouteWaypointKind.Airport));
            }
            // Without a Title element the name becomes, for example, "EDDF – EDDM", and with both
            // IDs empty it is only the dash.
            return new FlightRoute(
                ((string?)root.Element("Title")) ?? $"{departure} – {destination}",
                departure,
                destination,
                waypoints)
            {
                PlanType = (string?)root.Element("FPType") ?? string.Empty,
                DepartureRunway = (string?)root.Element("DepartureDetails")?.Element("RunwayNumberFP") ?? string.Empty,
                ArrivalRunway = (string?)root.Element("ArrivalDetails")?.Element("RunwayNumberFP") ?? string.Empty,
                ApproachPatternType = Text(approach, "ApproachVisualPatternType"),
                ApproachPatternDistanceNm = Zahl(approach, "VisualPatternDistance"),
                ApproachPatternAltitudeFeet = Zahl(approach, "VisualPatternAltitude"),
                DeparturePatternDistanceNm = Zahl(departing, "VisualPatternDistance"),
                DeparturePatternAltitudeFeet = Zahl(departing, "VisualPatternAltitude"),
            };
        }
        catch (Exception)
        {
            // Malformed XML, I/O errors and number parse errors thrown from ToWaypoint all land
            // here, so one unparsable waypoint empties the whole route.
            return FlightRoute.Empty;
        }
    }

    private static string Text(XElement? eltern, string name)
        => ((string?)eltern?.Element(name) ?? string.Empty).Trim();

    /// <summary>
    /// Parsing uses the invariant culture, so "1.5" reads as 1.5 whatever the system locale is, and
    /// any failure returns 0.
    /// </summary>
    private static double Zahl(XElement? eltern, string name)
        => double.TryParse(Text(eltern, name), System.Globalization.NumberStyles.Float,
               System.Globalization.CultureInfo.InvariantCulture, out var wert)
            ? wert
            : 0;

    private static RouteWaypoint ToWaypoint(XElement element)
    {
        var ident = ((string?)element.Attribute("id") ?? string.Empty).Trim();
        // The type is compared in lower case, and any unknown or missing type becomes a plain
        // Waypoint.
        var kind = ((string?)element.Element("ATCWaypointType") ?? string.Empty).ToLowerInvariant() switch
        {
            "airport" => RouteWaypointKind.Airport,
            "vor" => RouteWaypointKind.Vor,
            "ndb" => RouteWaypointKind.Ndb,
            "intersection" => RouteWaypointKind.Intersection,
            _ => RouteWaypointKind.Waypoint,
        };

        var waypoint = new RouteWaypoint(ident, kind);

        var world = (string?)element.Element("WorldPosition");
        // Without a position, or with one the pattern does not match, the waypoint is returned
        // with only its ident and kind set.
        if (world == null)
            return waypoint;

        var match = WorldPosition.Match(world);
        if (!match.Success)
            return waypoint;

        return waypoint with
        {
            Latitude = ToDegrees(match, "lat"),
            Longitude = ToDegrees(match, "lon"),
            AltitudeFeet = match.Groups["alt"].Success
                ? double.Parse(match.Groups["alt"].Value, System.Globalization.CultureInfo.InvariantCulture)
                : null,
        };
    }

    private static double ToDegrees(Match match, string prefix)
    {
        var degrees = double.Parse(match.Groups[prefix + "Deg"].Value, System.Globalization.CultureInfo.InvariantCulture);
        var minutes = double.Parse(match.Groups[prefix + "Min"].Value, System.Globalization.CultureInfo.InvariantCulture);
        var seconds = double.Parse(match.Groups[prefix + "Sec"].Value, System.Globalization.CultureInfo.InvariantCulture);

        // Example: 47°, 27' and 50" give 47 + 0.45 + 0.01389 = 47.46389 degrees.
        var value = degrees + minutes / 60 + seconds / 3600;
        var cardinal = match.Groups[prefix + "Sign"].Value;
        // Only S and W negate the value, so N, E and O all stay positive.
        return cardinal is "S" or "W" ? -value : value;
    }
}

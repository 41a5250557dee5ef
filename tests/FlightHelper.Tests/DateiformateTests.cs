/*
 * Reads the three file formats Core loads from disk: a simulator flight plan through
 * FlightPlanReader, checklist XML through ChecklistXmlParser and PhaseListMatcher, and item help
 * XML through ItemHelpRepository. Every test writes its inputs into a temporary folder that
 * belongs to the class instance. xUnit creates a new instance for each test, so files of one test
 * never reach another, and Dispose removes the folder with its contents. The tests pin parsing
 * details such as trimming, case folding, coordinate signs, dropped blank entries and the
 * fallbacks on missing or broken files.
 */
using FlightHelper.Core.Checklists;
using FlightHelper.Core.Model;
using FlightHelper.Core.Nav;

namespace FlightHelper.Tests;

/// <summary>The files Core reads: the simulator's flight plan, checklist XML and item help XML.</summary>
public sealed class DateiformateTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("fh").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    /// <summary>
    /// Writes the text to a file in the test folder and returns its full path, which the readers
    /// take as input.
    /// </summary>
    private string Datei(string name, string inhalt)
    {
        var pfad = Path.Combine(_dir, name);
        File.WriteAllText(pfad, inhalt);
        return pfad;
    }

    /// <summary>
    /// Wraps plan elements in the AceXML root and FlightPlan element the reader expects.
    /// </summary>
    private static string Plan(string inhalt) =>
        $"<?xml version=\"1.0\" encoding=\"UTF-8\"?><SimBase.Document Type=\"AceXML\"><FlightPlan.FlightPlan>{inhalt}</FlightPlan.FlightPlan></SimBase.Document>";

    [Fact]
    public void FlightPlanReader_liest_Kopf_Pisten_Platzrunde_und_Wegpunkte()
    {
        // The third waypoint has a blank id and is expected to be dropped, so four entries yield
        // three waypoints. HOC's S and W halves turn negative: 47° 30' is 47.5 and 8° 15' 36" is 8
        // + 0.25 + 0.01 = 8.26. ZH1 uses O for east and carries an altitude of +001500.
        var route = FlightPlanReader.Load(Datei("CUSTOMFLIGHT.PLN", Plan("""
            <Title>LFSB nach LSZH</Title><FPType>VFR</FPType><DepartureID>LFSB</DepartureID><DestinationID>LSZH</DestinationID>
            <DepartureDetails><RunwayNumberFP>15</RunwayNumberFP></DepartureDetails><ArrivalDetails><RunwayNumberFP>28</RunwayNumberFP></ArrivalDetails>
            <ApproachDetails><ApproachVisualPattern><ApproachVisualPatternType> LEFT </ApproachVisualPatternType>
              <VisualPatternDistance>1.5</VisualPatternDistance><VisualPatternAltitude>1000</VisualPatternAltitude></ApproachVisualPattern></ApproachDetails>
            <ATCWaypoint id="LFSB"><ATCWaypointType>Airport</ATCWaypointType></ATCWaypoint>
            <ATCWaypoint id="HOC"><ATCWaypointType>VOR</ATCWaypointType><WorldPosition>S47° 30' 0.00",W8° 15' 36.00"</WorldPosition></ATCWaypoint>
            <ATCWaypoint id=" "><ATCWaypointType>User</ATCWaypointType></ATCWaypoint>
            <ATCWaypoint id="ZH1"><ATCWaypointType>User</ATCWaypointType><WorldPosition>N47° 30' 0.00",O8° 15' 0.00",+001500.00</WorldPosition></ATCWaypoint>
            """)));

        Assert.Equal(("LFSB nach LSZH", "VFR", "LFSB", "LSZH"), (route.Title, route.PlanType, route.DepartureId, route.DestinationId));
        // The pattern type " LEFT " comes back trimmed.
        Assert.Equal(("15", "28", "LEFT", 1.5, 1000.0), (route.DepartureRunway, route.ArrivalRunway,
            route.ApproachPatternType, route.ApproachPatternDistanceNm, route.ApproachPatternAltitudeFeet));
        Assert.Equal([RouteWaypointKind.Airport, RouteWaypointKind.Vor, RouteWaypointKind.Waypoint], route.Waypoints.Select(w => w.Kind));
        var hoc = route.Waypoints[1];
        Assert.Equal(-47.5, hoc.Latitude!.Value, 6);
        Assert.Equal(-8.26, hoc.Longitude!.Value, 6);
        Assert.Null(hoc.AltitudeFeet);
        Assert.Equal((8.25, 1500.0), (route.Waypoints[2].Longitude, route.Waypoints[2].AltitudeFeet));
        // The plan counts as carrying approach planning here, which the ApproachDetails block
        // supplies.
        Assert.True(route.HatAnflugplanung);
        Assert.False(route.IsDirect);
    }

    [Fact]
    public void FlightPlanReader_nimmt_ohne_Wegpunkte_die_Plaetze_und_gibt_bei_Fehlern_den_leeren_Plan()
    {
        // With no waypoints, the title is built from the two airports, which then become the
        // route, marked as direct.
        var direkt = FlightPlanReader.Load(Datei("direkt.pln", Plan("<DepartureID>LFSB</DepartureID><DestinationID>LSZH</DestinationID>")));
        Assert.Equal("LFSB – LSZH", direkt.Title);
        Assert.Equal(["LFSB", "LSZH"], direkt.Waypoints.Select(w => w.Ident));
        Assert.True(direkt.IsDirect);

        // A missing file, truncated XML and a document without FlightPlan.FlightPlan all return
        // the shared Empty instance rather than throwing.
        Assert.Same(FlightRoute.Empty, FlightPlanReader.Load(Path.Combine(_dir, "fehlt.pln")));
        Assert.Same(FlightRoute.Empty, FlightPlanReader.Load(Datei("kaputt.pln", "<SimBase.Document><FlightPlan.Flight")));
        Assert.Same(FlightRoute.Empty, FlightPlanReader.Load(Datei("fremd.pln", "<SimBase.Document><Anderes/></SimBase.Document>")));
    }

    /// <summary>
    /// Builds one checklist item; the action defaults to SET.
    /// </summary>
    private static string Punkt(string label, string aktion = "SET") =>
        $"<Item><LabelText>{label}</LabelText><ActionText>{aktion}</ActionText></Item>";

    [Fact]
    public void Checkliste_liest_Gruppen_und_flache_Listen_und_PhaseListMatcher_waehlt_die_Liste_zur_Phase()
    {
        // The file mixes grouped lists with a loose Cruise list, a list whose only item has an
        // empty label, and an item whose label is only whitespace.
        var pfad = Datei("c172.xml", $"""
            <Checklist aircraft="C172" match="Cessna 172, C172" art=" Kolben ">
              <Group name="Normal Procedures">
                <List name=" Before Takeoff ">{Punkt("  Parking\n   brake ")}{Punkt(" ", "verworfen")}</List>
                <List name="Leer"><Item><LabelText/></Item></List>
                <List name="Landing">{Punkt("Flaps", "FULL")}</List>
                <List name="After Landing">{Punkt("Flaps", "UP")}</List>
              </Group>
              <Group name="Emergency Procedures"><List name="Emergency Descent">{Punkt("Throttle", "IDLE")}</List></Group>
              <List name="Cruise">{Punkt("Mixture")}</List>
            </Checklist>
            """);

        var liste = ChecklistXmlParser.Parse(pfad, ChecklistOrigin.Bundled);

        // The kind attribute " Kolben " is trimmed and lowercased; the match patterns are split on
        // commas, trimmed and lowercased too.
        Assert.Equal(("C172", "kolben", false), (liste.AircraftName, liste.GenericKind, liste.IsGeneric));
        Assert.Equal(["cessna 172", "c172"], liste.TitlePatterns);
        // Lists outside any group end up in a trailing group named Checkliste; the list Leer
        // disappears because it has no usable item.
        Assert.Equal(["Normal Procedures", "Emergency Procedures", "Checkliste"], liste.Groups.Select(g => g.Name));
        Assert.Equal(["Before Takeoff", "Landing", "After Landing"], liste.Groups[0].Lists.Select(l => l.Name));
        // The blank-label item is dropped, and the label's inner newline and spaces collapse to
        // single spaces.
        var vorStart = Assert.Single(liste.Groups[0].Lists[0].Items);
        Assert.Equal(("Parking brake", "SET"), (vorStart.Label, vorStart.Action));
        Assert.True(liste.Groups[1].Lists[0].IsEmergency);

        // Phases map to lists by name: Takeoff to Before Takeoff, Approach to Landing, Landing to
        // After Landing; Descent finds nothing in this file.
        Assert.Equal("Before Takeoff", PhaseListMatcher.Match(liste, FlightPhase.Takeoff)?.Name);
        Assert.Equal("Cruise", PhaseListMatcher.Match(liste, FlightPhase.Cruise)?.Name);
        Assert.Equal("Landing", PhaseListMatcher.Match(liste, FlightPhase.Approach)?.Name);
        Assert.Equal("After Landing", PhaseListMatcher.Match(liste, FlightPhase.Landing)?.Name);
        Assert.Null(PhaseListMatcher.Match(liste, FlightPhase.Descent));

        // Passing a name and the pattern * overrides the file's own values and makes the list
        // generic.
        var generisch = ChecklistXmlParser.Parse(pfad, ChecklistOrigin.Bundled, "Eigenbau", ["*"]);
        Assert.Equal(("Eigenbau", true), (generisch.AircraftName, generisch.IsGeneric));
        // A file whose root is not Checklist throws InvalidDataException instead of yielding an
        // empty list.
        Assert.Throws<InvalidDataException>(() => ChecklistXmlParser.Parse(Datei("fremd.xml", "<Hilfe/>"), ChecklistOrigin.Bundled));
    }

    [Fact]
    public void ItemHelp_sucht_Muster_vor_Flugzeugart_vor_Allgemeinem()
    {
        // Three help files at descending specificity (one matched by title, one for any piston
        // aircraft, one for everything), plus a broken file.
        Datei("c172.xml", """
            <Hilfe match="C172"><Punkt stichworte="Master"><Schalter>Hauptschalter</Schalter><Ort>links unten</Ort>
              <Bedienung>EIN</Bedienung><Warum>Strom</Warum></Punkt></Hilfe>
            """);
        Datei("kolben.xml", """
            <Hilfe match="*" art="kolben"><Punkt stichworte="mixture"><Schalter>Gemisch Kolben</Schalter></Punkt>
              <Punkt stichworte="master"><Schalter>Master Kolben</Schalter></Punkt></Hilfe>
            """);
        Datei("alle.xml", """
            <Hilfe match="*"><Punkt stichworte="mixture"><Schalter>Gemisch</Schalter></Punkt>
              <Punkt stichworte="fuel; mixture rich"><Schalter>Gemisch reich</Schalter><Warum>  Kraftstoff
                 prüfen </Warum></Punkt></Hilfe>
            """);
        Datei("kaputt.xml", "<Hilfe>");
        var hilfe = new ItemHelpRepository();
        hilfe.Load(_dir);

        // The broken file is reported once in Problems, prefixed by its name, and the other files
        // still load.
        Assert.StartsWith("kaputt.xml: ", Assert.Single(hilfe.Problems));
        // The title pattern C172 matches inside a longer title, and the leading numbering of the
        // item label is removed before the keyword Master is compared.
        var master = hilfe.Find("Cessna C172 Skyhawk", "12. Master Switch", Flugzeugart.Kolben);
        Assert.Equal(("Hauptschalter", "links unten", "EIN", "Strom"), (master?.SwitchName, master?.Location, master?.Operation, master?.Why));
        Assert.Equal("Master Kolben", hilfe.Find("Piper", "Master", Flugzeugart.Kolben)?.SwitchName);
        // For a piston aircraft, the kind file's plain mixture entry wins over the general file's
        // mixture rich entry. For a jet only the general file applies, and there the mixture rich
        // entry is chosen over plain mixture.
        Assert.Equal("Gemisch Kolben", hilfe.Find("Piper", "Mixture rich", Flugzeugart.Kolben)?.SwitchName);
        Assert.Equal("Gemisch reich", hilfe.Find("Piper", "Mixture rich", Flugzeugart.Jet)?.SwitchName);
        // Keywords separated by semicolons each match, and the Why text has its whitespace
        // collapsed.
        Assert.Equal("Kraftstoff prüfen", hilfe.Find("Piper", "Fuel", Flugzeugart.Jet)?.Why);
        Assert.Null(hilfe.Find("Piper", "Master", Flugzeugart.Jet));
        Assert.Equal("Master Switch", ItemHelpRepository.OhneAufzaehlung("12. Master Switch"));
        Assert.Equal("Magnetzündung", ItemHelpRepository.OhneAufzaehlung("(2) Magnetzündung"));

        // Loading from a folder that does not exist leaves no help at all, so entries from the
        // earlier load are gone.
        hilfe.Load(Path.Combine(_dir, "fehlt"));
        Assert.Null(hilfe.Find("Cessna C172", "Master", Flugzeugart.Kolben));
    }
}

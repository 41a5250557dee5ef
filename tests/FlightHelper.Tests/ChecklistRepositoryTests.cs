/*
 * Checks how ChecklistRepository picks a checklist for an aircraft title and kind, both from the
 * bundled files and from a folder of test files written on the spot. It also checks that
 * ItemHelpRepository supplies switch help for the demo aircraft's items. Each test loads its
 * repository before querying it.
 */
using FlightHelper.Core.Checklists;
using FlightHelper.Core.Model;

namespace FlightHelper.Tests;

public class ChecklistRepositoryTests
{
    [Fact]
    public void ShippedChecklistServesThePistonDemoThroughEveryPhaseWithHelp()
    {
        var repository = new ChecklistRepository();
        repository.Load();

        var liste = repository.FindForAircraft("C172 Trainer (Demo)", Flugzeugart.Kolben);

        Assert.NotNull(liste);
        Assert.Equal(ChecklistOrigin.Bundled, liste.Origin);
        // Every phase but Unknown must map to some list of the demo checklist.
        foreach (var phase in Enum.GetValues<FlightPhase>().Where(p => p != FlightPhase.Unknown))
            Assert.NotNull(PhaseListMatcher.Match(liste, phase));
        var hilfe = new ItemHelpRepository();
        hilfe.Load();
        Assert.StartsWith("Batterie", hilfe.Find("C172 Trainer (Demo)", "Batterie-Hauptschalter", Flugzeugart.Kolben)?.SwitchName);
        Assert.StartsWith("Avionik", hilfe.Find("C172 Trainer (Demo)", "Avionik-Hauptschalter", Flugzeugart.Kolben)?.SwitchName);
        // No bundled file answers a jet titled Learjet, so the bundled set carries no catch-all
        // for that kind.
        Assert.Null(repository.FindForAircraft("Learjet", Flugzeugart.Jet));
    }

    [Fact]
    public void PicksByTitleThenByKindThenGeneric()
    {
        var ordner = Directory.CreateTempSubdirectory().FullName;
        Schreiben(ordner, "muster.xml", "match=\"c172,skyhawk\"");
        Schreiben(ordner, "jet.xml", "match=\"*\" art=\"jet\"");
        Schreiben(ordner, "alle.xml", "match=\"*\"");
        var repository = new ChecklistRepository();
        repository.Load(ordner);

        // Asked with kind Jet, the title pattern still wins over jet.xml, so a title match
        // outranks the kind.
        Assert.EndsWith("muster.xml", repository.FindForAircraft("Cessna Skyhawk G1000", Flugzeugart.Jet)!.SourcePath);
        Assert.EndsWith("jet.xml", repository.FindForAircraft("Citation", Flugzeugart.Jet)!.SourcePath);
        // A piston aircraft with no title match falls past jet.xml to the catch-all alle.xml.
        Assert.EndsWith("alle.xml", repository.FindForAircraft("Citation", Flugzeugart.Kolben)!.SourcePath);
    }

    /// <summary>
    /// Writes a minimal checklist with one list and one item; only the root attributes differ
    /// between the files.
    /// </summary>
    private static void Schreiben(string ordner, string name, string attribute) =>
        File.WriteAllText(Path.Combine(ordner, name),
            $"<Checklist {attribute}><List name=\"Rollen\"><Item><LabelText>Bremsen</LabelText><ActionText>PRÜFEN</ActionText></Item></List></Checklist>");
}

/*
 * Exercises the view manager. The first test covers choosing views, following the flight phase,
 * and creating, deleting and resetting views. The second rebuilds a saved list of views against
 * the current set of tile kinds.
 */
using FlightHelper.Core.Ansichten;
using FlightHelper.Core.Model;

namespace FlightHelper.Tests;

public class AnsichtenverwaltungTests
{
    [Fact]
    public void Waehlen_Phase_folgen_eigene_Ansicht_und_Zuruecksetzen()
    {
        // An active name that matches no view leaves the manager on the view named by AllesName.
        var ansichten = new Ansichtenverwaltung(null, null, "gibt es nicht", folgtFlugphase: true);
        Assert.Equal(Ansichtsvorgaben.AllesName, ansichten.Aktive.Name);

        Assert.True(ansichten.Waehlen("Funk"));
        Assert.False(ansichten.Waehlen("Funk"));

        Assert.True(ansichten.PhaseGewechselt(FlightPhase.Climb));
        Assert.Equal("Start & Steigflug", ansichten.Aktive.Name);
        // Unknown switches nothing. Once FolgtFlugphase is off, even Cruise leaves the active view
        // alone.
        Assert.False(ansichten.PhaseGewechselt(FlightPhase.Unknown));
        ansichten.FolgtFlugphase = false;
        Assert.False(ansichten.PhaseGewechselt(FlightPhase.Cruise));

        // The name is trimmed, and the new view becomes active with the phases of the view it was
        // made from.
        var eigene = ansichten.Anlegen("  Meine  ", ansichten.Aktive)!;
        Assert.Equal(("Meine", false), (eigene.Name, eigene.Mitgeliefert));
        Assert.Same(eigene, ansichten.Aktive);
        Assert.Equal([FlightPhase.Takeoff, FlightPhase.Climb], eigene.Phasen);
        // A trimmed name that clashes with an existing view gives null, and the built-in Funk
        // cannot be deleted.
        Assert.Null(ansichten.Anlegen(" Funk ", eigene));
        Assert.False(ansichten.Loeschen("Funk"));
        Assert.True(ansichten.Loeschen("Meine"));
        Assert.Equal(Ansichtsvorgaben.AllesName, ansichten.Aktive.Name);

        ansichten.Waehlen("Funk");
        ansichten.Aktive.Ausblenden(Kachelart.Com1);
        // After Com1 is hidden and AenderungMerken runs, Geaendert is set. Zuruecksetzen then
        // restores Com1 and clears it.
        ansichten.AenderungMerken();
        Assert.True(ansichten.Aktive.Geaendert);
        Assert.True(ansichten.Zuruecksetzen("Funk"));
        Assert.True(ansichten.Aktive.ZeigtAn(Kachelart.Com1));
        Assert.False(ansichten.Aktive.Geaendert);
    }

    [Fact]
    public void Gespeicherter_Stand_behaelt_Aenderungen_und_bekommt_neue_Kacheln()
    {
        Ansicht funk = Ansichtsvorgaben.Alle().Single(a => a.Name == "Funk");
        // Funk holds an unknown kind and a duplicate, Reiseflug is emptied but not marked as
        // changed, and the custom view lists an unknown phase.
        funk.Sichtbar = [Kachelart.Com1, (Kachelart)999, Kachelart.Com1];
        funk.Geaendert = true;
        Ansicht reise = Ansichtsvorgaben.Alle().Single(a => a.Name == "Reiseflug");
        reise.Sichtbar = [];
        Ansicht eigene = new() { Name = "Meine", Sichtbar = [Kachelart.Com1], Phasen = [FlightPhase.Cruise, (FlightPhase)99] };
        Ansicht doppelt = new() { Name = "Alles", Sichtbar = [Kachelart.Com1] };
        // Leaving Windrose out of the known kinds makes it a tile that is new since saving.
        var bekannt = Kachelliste.Alle.Select(k => k.Art).Where(a => a != Kachelart.Windrose);

        var ansichten = new Ansichtenverwaltung([funk, reise, eigene, doppelt], bekannt, "Meine", folgtFlugphase: true);

        // The second view named Alles is dropped, and the custom view follows the built-ins.
        Assert.Equal(Ansichtsvorgaben.Alle().Select(a => a.Name).Append("Meine"), ansichten.Alle.Select(a => a.Name));
        Assert.Same(eigene, ansichten.Aktive);
        // The duplicate and the unknown kind are removed, and Windrose is added ahead of Com1.
        Assert.Equal([Kachelart.Windrose, Kachelart.Com1], ansichten.MitNamen("Funk")!.Sichtbar);
        Assert.Equal([Kachelart.Windrose, Kachelart.Com1], eigene.Sichtbar);
        Assert.Equal([FlightPhase.Cruise], eigene.Phasen);
        Assert.NotSame(reise, ansichten.MitNamen("Reiseflug"));     // an unchanged built-in comes fresh
        Assert.True(ansichten.Alle.All(a => a.ZeigtAn(Kachelart.Windrose)));
        // Cruise maps to Reiseflug even though the custom view also lists Cruise.
        Assert.Equal("Reiseflug", ansichten.FuerPhase(FlightPhase.Cruise)?.Name);
    }
}

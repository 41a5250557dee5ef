/*
 * Checks Kachelordnung, which splits the visible tiles into groups for each arrangement.
 */
using FlightHelper.Core.Ansichten;

namespace FlightHelper.Tests;

public class KachelordnungTests
{
    [Fact]
    public void EveryArrangementHoldsEachVisibleTileOnceWithoutTheNavigation()
    {
        var sichtbar = Kachelliste.Alle.Select(k => k.Art).ToList();
        // Navigation tiles are expected in no arrangement. Sorting both sides compares contents
        // regardless of order and still catches duplicates.
        var erwartet = sichtbar.Where(k => Kachelliste.Info(k).Bereich != Kachelbereich.Navigation).Order();

        foreach (var anordnung in Enum.GetValues<Anordnung>())
            Assert.Equal(erwartet, Kachelordnung.Gruppen(anordnung, sichtbar).SelectMany(g => g.Kacheln).Order());
    }

    [Fact]
    public void TheInstrumentPanelKeepsTheCockpitOrderAndDropsEmptyGroups()
    {
        // The input is not in cockpit order; the result puts Grundwerte before Klappen and drops
        // empty groups, leaving two.
        var gruppen = Kachelordnung.Gruppen(Anordnung.Instrumentenbrett,
            [Kachelart.Kraftstoff, Kachelart.Klappen, Kachelart.Grundwerte]).ToList();

        Assert.Equal(2, gruppen.Count);
        Assert.Equal([Kachelart.Grundwerte, Kachelart.Klappen], gruppen[0].Kacheln);
    }
}

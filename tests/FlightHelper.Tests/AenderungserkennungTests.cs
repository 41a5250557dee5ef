/*
 * Checks that comparing a series of aircraft states with a starting state reports only the flaps
 * moving from index 0 to 1. The null entry and the small throttle changes are left out.
 */
using FlightHelper.Core.Model;
using FlightHelper.Core.Steuerung;

namespace FlightHelper.Tests;

public class AenderungserkennungTests
{
    [Fact]
    public void NamesTheSwitchThatMovedAndIgnoresChangesBelowItsMinimum()
    {
        var vorher = new AircraftState { ThrottlePercent = 50, FlapsHandleIndex = 0 };
        // Throttle goes from 50 to 52 to 53 percent, with a null entry in between. Only the last
        // state moves the flaps.
        AircraftState?[] verlauf = [vorher with { ThrottlePercent = 52 }, null, vorher with { ThrottlePercent = 53, FlapsHandleIndex = 1 }];

        var aenderungen = Aenderungserkennung.VergleicheVerlauf(vorher, verlauf);

        var klappen = Assert.Single(aenderungen);
        Assert.Equal("klappen", klappen.Schalter.Kennung);
        Assert.Equal("Klappen: Stufe 0 → Stufe 1", klappen.Wechsel);
        Assert.Equal("Klappen ausfahren", Aenderungserkennung.Beschreibe(aenderungen));
    }
}

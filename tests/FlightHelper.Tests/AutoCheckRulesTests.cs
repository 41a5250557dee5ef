/*
 * Checks how a checklist item is judged against the aircraft state. A label naming a switch with
 * an on/off position in the action gives Satisfied or NotSatisfied; anything the state cannot tell
 * stays Unknown.
 */
using FlightHelper.Core.Checklists;
using FlightHelper.Core.Model;

namespace FlightHelper.Tests;

public class AutoCheckRulesTests
{
    private static ChecklistItem Punkt(string label, string action) => new() { Label = label, Action = action };

    [Fact]
    public void TicksAnItemWhenTheStateShowsTheSwitchInTheAskedPosition()
    {
        var an = new AircraftState { MasterBatteryOn = true, ParkingBrakeOn = false };

        Assert.Equal(AutoCheckResult.Satisfied, AutoCheckRules.Evaluate(Punkt("Batterie-Hauptschalter", "AN"), an));
        // The parking brake is off, so asking for it set fails. The battery is on, so asking for
        // it off fails too.
        Assert.Equal(AutoCheckResult.NotSatisfied, AutoCheckRules.Evaluate(Punkt("Parkbremse", "GESETZT"), an));
        Assert.Equal(AutoCheckResult.NotSatisfied, AutoCheckRules.Evaluate(Punkt("Batterie-Hauptschalter", "AUS"), an));
    }

    /// <summary>
    /// Each case keeps the landing light on in the state, yet every one still expects Unknown.
    /// </summary>
    [Theory]
    [InlineData("Gemisch", "REICH")]           // no on/off word
    [InlineData("Gashebel", "AN")]             // a control without a resting position
    [InlineData("Öldruck", "im grünen Bereich")] // no switch named
    [InlineData("Landelicht", "")]             // a note
    public void StaysUnknownWhenTheStateCannotTell(string label, string action) =>
        Assert.Equal(AutoCheckResult.Unknown, AutoCheckRules.Evaluate(Punkt(label, action), new AircraftState { LandingLightOn = true }));
}

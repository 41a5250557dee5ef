/*
 * Checks the values derived from the aircraft state for the flaps, fuel and altimeter pictures,
 * including clamping, fallbacks and wrapping.
 */
using FlightHelper.Core.Flight;
using FlightHelper.Core.Model;

namespace FlightHelper.Tests;

public class BilderTests
{
    [Fact]
    public void FlapsCountTheRetractedDetentAndClampToFull()
    {
        var mitte = Klappenbild.Bestimmen(new AircraftState { FlapsNumHandlePositions = 3, FlapsHandleIndex = 1 });
        var voll = Klappenbild.Bestimmen(new AircraftState { FlapsNumHandlePositions = 3, FlapsHandleIndex = 7 });

        // Three handle positions give four detents because the retracted one counts, so index 1 is
        // neither retracted nor full.
        Assert.Equal((true, 4, 1, false, false), (mitte.Vorhanden, mitte.Rasten, mitte.Stufe, mitte.Eingefahren, mitte.Voll));
        Assert.Equal((3, true), (voll.Stufe, voll.Voll));
        Assert.False(Klappenbild.Bestimmen(new AircraftState()).Vorhanden);
    }

    [Fact]
    public void FuelStateFollowsEnduranceAndFallsBackToTheTankShare()
    {
        var genug = Kraftstoffbild.Bestimmen(new AircraftState { FuelTotalGallons = 28, FuelCapacityGallons = 56, FuelFlowGph = 8, GroundSpeedKnots = 100 });
        var reserve = Kraftstoffbild.Bestimmen(new AircraftState { FuelTotalGallons = 3, FuelCapacityGallons = 56, FuelFlowGph = 8 });
        var stehend = Kraftstoffbild.Bestimmen(new AircraftState { FuelTotalGallons = 12, FuelCapacityGallons = 56 });
        var unbekannt = Kraftstoffbild.Bestimmen(new AircraftState { FuelTotalGallons = 12 });

        // 28 of 56 gallons gives a share of 0.5. The test expects Genug at 8 gph, and with a
        // ground speed a range text appears.
        Assert.Equal((Kraftstoffstand.Genug, 0.5), (genug.Stand, genug.Anteil!.Value));
        Assert.NotEmpty(genug.Strecke);
        Assert.Equal(Kraftstoffstand.Reserve, reserve.Stand);
        Assert.Empty(reserve.Strecke);
        // With no fuel flow, the state falls back to the tank share, 12 of 56. Without capacity,
        // the share stays null.
        Assert.Equal(Kraftstoffstand.Knapp, stehend.Stand);
        Assert.Equal((Kraftstoffstand.Unbekannt, (double?)null), (unbekannt.Stand, unbekannt.Anteil));
    }

    [Fact]
    public void AltimeterTurnsOncePerThousandFeetAndHoldsBelowTheThreshold()
    {
        var steigt = Hoehenmesserbild.Bestimmen(new AircraftState { AltitudeIndicatedFeet = 3250, VerticalSpeedFpm = 3000 });
        var haelt = Hoehenmesserbild.Bestimmen(new AircraftState { AltitudeIndicatedFeet = -200, VerticalSpeedFpm = -60 });

        // 3250 feet puts the pointer 250 feet into its thousand, giving 0.25. 3000 fpm reaches the
        // full 1.0.
        Assert.Equal((0.25, false, 1.0), (steigt.Zeigeranteil, steigt.HaeltHoehe, steigt.Steigrateanteil));
        // -200 feet wraps to 0.8, and -60 fpm counts as holding altitude.
        Assert.Equal((0.8, true), (haelt.Zeigeranteil, haelt.HaeltHoehe));
    }
}

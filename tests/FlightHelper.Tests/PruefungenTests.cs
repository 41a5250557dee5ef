/*
 * Checks the rules behind the weight, icing, glide range and type speed readouts. Each checker
 * takes an AircraftState and returns a finding or figures, or null when the data allow no
 * judgement.
 */
using FlightHelper.Core.Checklists;
using FlightHelper.Core.Flight;
using FlightHelper.Core.Model;

namespace FlightHelper.Tests;

/// <summary>The rules behind the autopilot/weight/icing tile and the speeds tile.</summary>
public class PruefungenTests
{
    /// <summary>
    /// Pounds in one metric tonne, so the weights below read as round kilograms.
    /// </summary>
    private const double Tonne = 2204.62;

    [Fact]
    public void WeightCheckWarnsAboveMaximumCautionsAbove95PercentAndNeedsBothWeights()
    {
        Befund? Pruefen(double gesamt) => Gewichtspruefung.Pruefen(new AircraftState { TotalWeightPounds = gesamt, MaxGrossWeightPounds = Tonne });

        // 5 % over gives 1050 of 1000 kg, a warning naming the 50 kg excess, with a dot as
        // thousands separator.
        var zuViel = Pruefen(Tonne * 1.05)!;
        Assert.Equal((Stufe.Warnung, "1.050 von 1.000 kg — 50 kg zu viel"), (zuViel.Stufe, zuViel.Kurzfassung));
        // Exactly the maximum is a caution and exactly 95 % is still calm, so caution starts above
        // 95 %.
        Assert.Equal(Stufe.Achtung, Pruefen(Tonne)!.Stufe);
        Assert.Equal(Stufe.Ruhig, Pruefen(Tonne * 0.95)!.Stufe);
        // A total weight of zero, or a missing maximum weight, gives no finding.
        Assert.Null(Pruefen(0));
        Assert.Null(Gewichtspruefung.Pruefen(new AircraftState { TotalWeightPounds = Tonne }));
    }

    [Fact]
    public void IcingCheckNeedsColdAndMoistureInTheAirAndWarnsOnIce()
    {
        Befund? Pruefen(double grad, bool wolke = false, int niederschlag = 0, double eis = 0, bool boden = false)
            => Vereisungspruefung.Pruefen(new AircraftState
            {
                OutsideTemperatureCelsius = grad, InCloud = wolke, PrecipitationState = niederschlag,
                StructuralIcePercent = eis, OnGround = boden,
            });

        // Ice on the airframe warns even at 15 °C.
        Assert.Equal(Stufe.Warnung, Pruefen(15, eis: 1)!.Stufe);
        // The expected results bound the icing band to −25 °C through +5 °C inclusive: 5 and −25
        // flag a danger, 5.1 and −25.1 do not. Cloud or precipitation state 2 count as moisture,
        // while state 1 counts as dry.
        Assert.Equal("Vereisungsgefahr · 5 °C in Wolke", Pruefen(5, wolke: true)!.Kurzfassung);
        Assert.Equal(Stufe.Achtung, Pruefen(-25, niederschlag: 2)!.Stufe);
        Assert.StartsWith("kalt, aber trocken", Pruefen(-25, niederschlag: 1)!.Kurzfassung);
        Assert.StartsWith("keine Gefahr", Pruefen(5.1, wolke: true)!.Kurzfassung);
        Assert.StartsWith("keine Gefahr", Pruefen(-25.1, wolke: true)!.Kurzfassung);
        // On the ground no finding is made, even with ice.
        Assert.Null(Pruefen(0, wolke: true, eis: 5, boden: true));
    }

    [Fact]
    public void GlideRangeUsesHeightAboveGroundAndListsOnlyReachableAirportsNearestFirst()
    {
        // 6076 ft is one nautical mile of height: 9 to 1 with the 0.75 margin gives 6.75 NM.
        var s = new AircraftState { AltitudeAglFeet = 6076, AltitudeIndicatedFeet = 20000, LatitudeDegrees = 47, LongitudeDegrees = 8 };
        // NAH lies 0.1° north, 6 NM away; NAEHER lies 0.1° east, about 6 · cos 47° ≈ 4.1 NM away.
        // WEIT is 12 NM away, beyond 6.75 NM.
        AirportInfo[] plaetze = [new("WEIT", "", 47.2, 8, 0), new("NAH", "", 47.1, 8, 0), new("NAEHER", "", 47, 8.1, 0)];

        var bild = Gleitweitenrechner.Bestimmen(s, Flugzeugart.Kolben, plaetze)!;

        Assert.Equal(6.75, bild.ReichweiteNm, 3);
        Assert.Equal(["NAEHER", "NAH"], bild.Plaetze.Select(p => p.Ident));
        // The short text rounds to one decimal with a comma, so 6.75 becomes 6,8.
        Assert.Equal("6,8 NM · kein Platz in Reichweite", Gleitweitenrechner.Kurzfassung(Gleitweitenrechner.Bestimmen(s, Flugzeugart.Kolben, [])!));
        // With no height above ground, the indicated altitude is used instead.
        Assert.Equal(6.75, Gleitweitenrechner.Bestimmen(s with { AltitudeAglFeet = 0, AltitudeIndicatedFeet = 6076 }, Flugzeugart.Kolben, [])!.ReichweiteNm, 3);
        // At 199 ft above ground, on the ground or for a balloon there is no glide figure.
        Assert.Null(Gleitweitenrechner.Bestimmen(s with { AltitudeAglFeet = 199 }, Flugzeugart.Kolben, plaetze));
        Assert.Null(Gleitweitenrechner.Bestimmen(s with { OnGround = true }, Flugzeugart.Kolben, plaetze));
        Assert.Null(Gleitweitenrechner.Bestimmen(s, Flugzeugart.Ballon, plaetze));
    }

    [Fact]
    public void TypeSpeedsFallBackOnStallSpeedsAndIgnoreImplausibleData()
    {
        // The landing stall speed of 500 is discarded. The expected values equal 1.15 · 60 = 69,
        // 1.4 · 60 = 84, 0.9 · 60 = 54 for the landing stall speed and 1.3 · 54 ≈ 70. With no
        // design cruise speed the cruise figure is 0.
        var nurSauber = Musterspeedrechner.Bestimmen(new AircraftState { StallSpeedCleanKnots = 60, StallSpeedLandingKnots = 500 })!;
        Assert.Equal(new Musterspeeds(69, 84, 70, 0, 54, 60), nurSauber);

        var mitDaten = Musterspeedrechner.Bestimmen(new AircraftState
        {
            StallSpeedLandingKnots = 40, DesignTakeoffSpeedKnots = 55, DesignClimbSpeedKnots = 74, DesignCruiseSpeedKnots = 110,
        })!;
        // Design speeds are taken as given; the landing stall speed of 40 yields 1.3 · 40 = 52,
        // and 1.1 · 40 = 44 for the clean stall speed.
        Assert.Equal(new Musterspeeds(55, 74, 52, 110, 40, 44), mitDaten);
        // A clean stall speed of 19 kt gives no speeds at all.
        Assert.Null(Musterspeedrechner.Bestimmen(new AircraftState { StallSpeedCleanKnots = 19 }));
        // 10 kt is 18.52 km/h, shown rounded to 19.
        Assert.Equal("19 km/h", Fahrtangabe.InKmh(10));
    }
}

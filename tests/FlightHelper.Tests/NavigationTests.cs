/*
 * Checks the navigation helpers. These cover splitting the wind onto a runway and showing it
 * relative to the heading, and the approach planner's choice of runway end with its circuit,
 * overflight and descent loops. They also cover the radio channel advised for each phase and the
 * wording of radio calls.
 */
using FlightHelper.Core.Model;
using FlightHelper.Core.Nav;

namespace FlightHelper.Tests;

public class NavigationTests
{
    [Fact]
    public void Wind_zerlegt_auf_die_Piste_und_das_Windbild_zeigt_ihn_relativ_zum_Kurs()
    {
        // Runway 360 with wind from 300 at 20 kt is 60° off: headwind 20 · cos 60° = 10, crosswind
        // 20 · sin 60° ≈ 17.32, from the left.
        var quer = WindComponents.Calculate(360, 300, 20);
        Assert.Equal(10, quer.HeadwindKnots, 6);
        Assert.Equal(17.32, quer.CrosswindKnots, 2);
        Assert.True(quer.FromLeft);
        Assert.Equal("10 kt Gegenwind · 17 kt von links", quer.Describe());
        // Wind from 270 on a 090 heading is straight behind, so the along part reads as tailwind
        // and the zero crosswind reads as "kein Seitenwind".
        Assert.Equal("10 kt Rückenwind · kein Seitenwind", WindComponents.Calculate(90, 270, 10).Describe());

        // The expected text fits a true heading of 350 + 10 = 360°, so wind from 090° comes square
        // from the right with no along part.
        var bild = Windbild.Bestimmen(new AircraftState { HeadingMagneticDegrees = 350, MagneticVariationDegrees = 10, WindDirectionDegrees = 90, WindSpeedKnots = 12 });
        Assert.Equal("von rechts", bild.AusRichtung);
        Assert.Equal("aus 090° · kein Längswind · 12 kt von rechts", bild.Klartext);
        Assert.Equal("von vorn", Windbild.Bestimmen(new AircraftState { HeadingMagneticDegrees = 10, WindDirectionDegrees = 0, WindSpeedKnots = 5 }).AusRichtung);

        // A negative wind speed is shown as calm.
        var still = Windbild.Bestimmen(new AircraftState { WindDirectionDegrees = 200, WindSpeedKnots = -3 });
        Assert.Equal(("—", "Windstille"), (still.Richtungstext, still.Klartext));
    }

    /// <summary>
    /// 152.4 m of elevation is 500 ft.
    /// </summary>
    private static readonly AirportInfo Platz = new("EDXX", "ED", 47, 8, 152.4);   // 500 ft
    private static readonly RunwayInfo Piste27 = new("27", "09", 270, 1852, 30);
    private static readonly RunwayInfo Piste36 = new("36", "18", 360, 3000, 30);

    /// <summary>
    /// Places the aircraft north of the field by the given miles, since one minute of latitude is
    /// one nautical mile; negative values put it south.
    /// </summary>
    private static AircraftState Flieger(double nordNm, double hoeheFuss) => new()
    {
        LatitudeDegrees = 47 + nordNm / 60, LongitudeDegrees = 8, AltitudeIndicatedFeet = hoeheFuss,
        WindDirectionDegrees = 270, WindSpeedKnots = 10,
    };

    [Fact]
    public void Anflugplaner_waehlt_die_Piste_und_legt_Platzrunde_Ueberflug_und_Schleifen()
    {
        // With wind from 270 the 27 end is picked whatever the list order; the flag true marks the
        // primary end.
        Assert.Equal((Piste27, true), Anflugplaner.BestePiste([Piste36, Piste27], 270, 10));
        // In calm air runway 36 is picked although 27 comes first.
        Assert.Equal((Piste36, true), Anflugplaner.BestePiste([Piste27, Piste36], 0, 0));
        Assert.Null(Anflugplaner.BestePiste([], 270, 10));
        var zu = Piste27 with { PrimaryClosed = true };
        Assert.Equal((zu, false), Anflugplaner.BestePiste([zu], 270, 10));   // a closed end is passed over, even into the wind
        // An empty runway list gives no plan.
        Assert.Null(Anflugplaner.Bestimmen(Platz, [], Flieger(-5, 1500)));

        // Left of the centreline, 400 ft above circuit height: the circuit alone.
        var links = Anflugplaner.Bestimmen(Platz, [Piste27, Piste36], Flieger(-5, 1900))!;
        // 5 NM south at 1900 ft: circuit height is 1500 ft, 1000 ft above the 500 ft field, so 400
        // ft are left to lose and no loop is planned.
        Assert.Equal(("27", 270.0, 0), (links.Piste, links.LanderichtungWahr, links.Schleifen));
        Assert.Equal([Beinart.Gegenanflug, Beinart.Queranflug, Beinart.Endanflug], links.Beine.Select(b => b.Art));
        Assert.Equal(-0.8, links.Beine[0].Von.NordNm, 6);      // left-hand circuit: downwind south of a westbound runway
        // The final leg ends at the threshold.
        Assert.Equal(links.Schwelle, links.Beine[2].Nach);
        Assert.Equal("400 ft bis zur Platzrundenhöhe.", links.Hinweis);

        // Right of it and 3000 ft too high: a loop, then the overflight.
        var rechts = Anflugplaner.Bestimmen(Platz, [Piste27], Flieger(5, 4500))!;
        // At 4500 ft the aircraft is 3000 ft above circuit height and north of the field, away
        // from the downwind side, so one loop comes first, then the crossing.
        Assert.Equal([Beinart.Schleife, Beinart.Ueberflug, Beinart.Gegenanflug, Beinart.Queranflug, Beinart.Endanflug], rechts.Beine.Select(b => b.Art));
        var schleife = rechts.Beine[0];
        // A loop starts and ends at the same point, and its target height 3100 is 4500 − 1400.
        Assert.Equal((schleife.Von, 3100.0, true), (schleife.Nach, schleife.SollhoeheFuss, schleife.Vorbereitung));
        // The overflight is flown 500 ft above circuit height.
        Assert.Equal(2000, rechts.Beine[1].SollhoeheFuss, 2);
        Assert.Equal(-0.8, rechts.Beine[1].Nach.NordNm, 6);    // across the field to the downwind side
        Assert.Equal("Eine Schleife einplanen — 1.400 ft abbauen. Du kommst von der anderen Seite: über den Platz und eindrehen.", rechts.Hinweis);

        // The given choice (Piste27, false) makes the plan land on 09, heading 090. From 10000 ft
        // two loops of 1400 ft each step the height to 8600 and then 7200.
        var hoch = Anflugplaner.Bestimmen(Platz, [Piste27], Flieger(-5, 10000), (Piste27, false))!;
        Assert.Equal(("09", 90.0, 2), (hoch.Piste, hoch.LanderichtungWahr, hoch.Schleifen));
        Assert.Equal([8600.0, 7200.0], hoch.Beine.Take(2).Select(b => b.SollhoeheFuss));   // loop 1 before loop 2
        // On the ground no loops are planned, whatever the height.
        Assert.Equal(0, Anflugplaner.Bestimmen(Platz, [Piste27], Flieger(-5, 10000) with { OnGround = true })!.Schleifen);
    }

    /// <summary>
    /// One frequency each for ATIS, tower and Unicom; this set has no ground frequency.
    /// </summary>
    private static readonly FrequencyInfo[] Frequenzen =
        [new(FrequencyKind.Atis, 127.2, "ATIS"), new(FrequencyKind.Tower, 118.3, "Turm"), new(FrequencyKind.Unicom, 122.8, "Unicom")];

    [Fact]
    public void RadioAdvisor_waehlt_den_Kanal_und_Funksprueche_bauen_den_Spruch_zur_Phase()
    {
        // Before flight the ATIS is advised, while taxiing this set yields Unicom, and for landing
        // the tower.
        Assert.Equal(Frequenzen[0], RadioAdvisor.Recommend(FlightPhase.Preflight, Frequenzen)?.Frequency);
        Assert.Equal(Frequenzen[2], RadioAdvisor.Recommend(FlightPhase.Taxi, Frequenzen)?.Frequency);
        Assert.Equal(Frequenzen[1], RadioAdvisor.Recommend(FlightPhase.Landing, Frequenzen)?.Frequency);
        // Shutdown, Unknown and an empty list give no advice.
        Assert.Null(RadioAdvisor.Recommend(FlightPhase.Shutdown, Frequenzen));
        Assert.Null(RadioAdvisor.Recommend(FlightPhase.Unknown, Frequenzen));
        Assert.Null(RadioAdvisor.Recommend(FlightPhase.Cruise, []));

        // The lowercase callsign is spelled out with the phonetic alphabet, an empty type is left
        // out, and bracketed placeholders mark what the pilot fills in.
        Assert.Equal("Basel Ground, Delta – Echo Alpha Bravo, Bodeninformation, am Abstellplatz, mit Information [Buchstabe], erbitte Rollen zum Start.",
            Funksprueche.Bauen(FlightPhase.AfterStart, FrequencyKind.Ground, "Basel", "d-eab", "")?.Wortlaut);
        Assert.EndsWith("Bravo, Piste verlassen, erbitte Rollen zum Abstellplatz.", Funksprueche.Bauen(FlightPhase.Landing, FrequencyKind.Ground, "Basel", "D-EAB", "C172")?.Wortlaut);
        Assert.EndsWith("Bravo, C172, [Position], verlasse die Platzrunde Richtung [Richtung], Basel.", Funksprueche.Bauen(FlightPhase.Climb, FrequencyKind.Ctaf, "Basel", "D-EAB", "C172")?.Wortlaut);
        // An AWOS frequency yields a call telling the pilot to stay silent, while no frequency
        // kind or no airport name yields none.
        Assert.Equal("— nichts sagen —", Funksprueche.Bauen(FlightPhase.Taxi, FrequencyKind.Awos, "Basel", "D-EAB", "")?.Wortlaut);
        Assert.Null(Funksprueche.Bauen(FlightPhase.Taxi, FrequencyKind.None, "Basel", "D-EAB", ""));
        Assert.Null(Funksprueche.Bauen(FlightPhase.Taxi, FrequencyKind.Tower, "", "D-EAB", ""));
    }
}

/*
 * Drives FlightPhaseDetector through one whole flight, feeding states a second apart and checking
 * the phase after each stretch. The detector and the clock are fields shared across Fliege calls,
 * so each step starts where the previous one left off. The order of the asserts is the flight's
 * order; reordering or splitting them changes the phases seen.
 */
using FlightHelper.Core.Flight;
using FlightHelper.Core.Model;

namespace FlightHelper.Tests;

public class FlightPhaseDetectorTests
{
    private readonly FlightPhaseDetector _erkenner = new();
    private DateTimeOffset _zeit = new(2026, 1, 1, 10, 0, 0, TimeSpan.Zero);

    /// <summary>Feeds the same state once a second for the given time and returns the phase at the end.</summary>
    private FlightPhase Fliege(AircraftState s, int sekunden, Zielangabe? ziel = null)
    {
        var phase = FlightPhase.Unknown;
        for (var i = 0; i < sekunden; i++)
        {
            // Advancing the timestamp is what lets the detector measure how long a state has
            // lasted.
            _zeit = _zeit.AddSeconds(1);
            phase = _erkenner.Update(s with { Timestamp = _zeit }, ziel);
        }
        return phase;
    }

    [Fact]
    public void Update_erkennt_einen_ganzen_Flug_vom_Vorflug_bis_zum_Abstellen()
    {
        var boden = new AircraftState { Title = "C172", OnGround = true };
        var motor = boden with { EngineRunning = true };
        var luft = motor with { OnGround = false, GroundSpeedKnots = 90, AltitudeIndicatedFeet = 5000, AltitudeAglFeet = 4500 };
        var ziel = new Zielangabe(500, 8);

        Assert.Equal(FlightPhase.Preflight, Fliege(boden, 1));
        // With the engine running and the brake set, the phase stays Preflight for two seconds and
        // becomes AfterStart on the third.
        Assert.Equal(FlightPhase.Preflight, Fliege(motor with { ParkingBrakeOn = true }, 2));
        Assert.Equal(FlightPhase.AfterStart, Fliege(motor with { ParkingBrakeOn = true }, 1));
        Assert.Equal(FlightPhase.Taxi, Fliege(motor with { GroundSpeedKnots = 10 }, 3));
        Assert.Equal(FlightPhase.Takeoff, Fliege(motor with { GroundSpeedKnots = 50 }, 1));
        Assert.Equal(FlightPhase.Climb, Fliege(luft with { VerticalSpeedFpm = 800, AltitudeAglFeet = 300 }, 1));
        Assert.Equal(FlightPhase.Climb, Fliege(luft with { VerticalSpeedFpm = 800 }, 60));
        Assert.Equal(FlightPhase.Climb, Fliege(luft, 30));              // level, but not yet long enough
        // After 61 seconds of climbing, only the second stretch of 30 level seconds, 60 in all,
        // brings Cruise.
        Assert.Equal(FlightPhase.Cruise, Fliege(luft, 30));
        Assert.Equal(FlightPhase.Descent, Fliege(luft with { VerticalSpeedFpm = -800 }, 30));
        // Approach is reached here only with a Zielangabe passed in.
        Assert.Equal(FlightPhase.Approach, Fliege(luft with { VerticalSpeedFpm = -800, AltitudeIndicatedFeet = 3000 }, 30, ziel));
        Assert.Equal(FlightPhase.Approach, Fliege(luft with { VerticalSpeedFpm = 800, AltitudeIndicatedFeet = 3000 }, 30, ziel)); // only forward in the air
        // Back on the ground at 50 kt the phase becomes Landing, not Takeoff, because the detector
        // carries the flight's state.
        Assert.Equal(FlightPhase.Landing, Fliege(motor with { GroundSpeedKnots = 50 }, 1));
        Assert.Equal(FlightPhase.Taxi, Fliege(motor with { GroundSpeedKnots = 5 }, 3));
        // Engine off on the ground for three seconds ends in Shutdown.
        Assert.Equal(FlightPhase.Shutdown, Fliege(boden, 3));
        Assert.Equal(FlightPhase.Preflight, Fliege(boden with { Title = "DR400" }, 1));   // another aircraft starts afresh
    }
}

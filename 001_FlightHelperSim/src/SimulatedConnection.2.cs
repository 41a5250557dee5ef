/*
 * A fake aircraft connection that produces a synthetic flight state on a timer. Start announces
 * the Simulated status and starts the timer, and each Elapsed runs Step. Step advances scaled
 * time, takes phase values from Profile, integrates altitude, fuel and distance, and derives
 * position from them. It then builds an AircraftState, stores it in CurrentState and raises
 * StateChanged. The Set methods only change fields that the next Step copies into the state.
 * Airport requests answer at once with built-in demo data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using FlightHelper.Core.Model;
using FlightHelper.Core.Sim;
using Timer = System.Timers.Timer;

namespace FlightHelper.Sim;

/// <summary>
/// Simulated-Modus: synthetischer Flug ohne Sim — fuer Tests, Demos und die Browser-Vorschau.
/// Zyklus: Boden -> Start -> Steigflug ueber LFSB -> Reiseflug (Autopilot) -> Anflug -> Boden.
/// </summary>
public sealed class SimulatedConnection : ISimConnection
{
    private const string SimulatedTitle = "Cessna 172 Skyhawk G1000 Asobo (Demo)";

    // Flughaefen in der Umgebung (Demo).
    private static readonly AirportInfo[] DemoAirports =
    {
        new("LFSB", "LF", 47.5896, 7.5299, 269),
        new("LSZG", "LS", 47.1662, 7.4172, 428),
        new("LSZB", "LS", 46.9141, 7.4971, 510),
        new("LSZH", "LS", 47.4647, 8.5492, 432),
    };

    // Simulationszeit ist gerafft — Strecke und Fuelverbrauch
    // werden unten konsistent zu diesem Faktor mitintegriert.
    private static readonly TimeSpan Tick = TimeSpan.FromMilliseconds(200);
    /// <summary>
    /// Each 200 ms tick advances the flight by 0.2 × 8 = 1.6 simulated seconds, so the 900-second
    /// cycle takes about 562 real seconds.
    /// </summary>
    private const double TimeScale = 8.0; // Simulationssekunden pro Echt-Sekunde

    /// <summary>
    /// The interval comes from Tick. Elapsed is raised on a thread-pool thread, so StateChanged
    /// handlers run off the thread that called Start.
    /// </summary>
    private readonly Timer _timer = new(Tick.TotalMilliseconds);
    /// <summary>
    /// Simulated seconds into the current cycle; Step resets this to 0 once it passes 900.
    /// </summary>
    private double _t;
    /// <summary>
    /// Indicated altitude in feet. 1200 is both the floor Step clamps to and the ground level used
    /// for the AGL value.
    /// </summary>
    private double _altitude = 1200;
    /// <summary>
    /// Fuel in gallons; Step resets it to 53 at the start of each cycle.
    /// </summary>
    private double _fuel = 53;
    /// <summary>
    /// Distance in nautical miles flown along the fixed course from LFSB; Step turns it into
    /// latitude and longitude.
    /// </summary>
    private double _streckeNm;

    // Simulierte Bedienfelder (Demo).
    private double _demoStandby;
    /// <summary>
    /// The Set methods write these fields and Step reads them, so a change appears in the state
    /// built on the next tick.
    /// </summary>
    private double _demoNavStandby;
    private double _demoQnh = 1013;
    private string _demoTransponder = string.Empty;
    /// <summary>
    /// Step compares this value with 109.9, the BASEL ILS 15 frequency, to set the localizer, glide
    /// slope and signal flags.
    /// </summary>
    private double _demoNavAktiv = 108.3;

    /// <summary>
    /// Only Start and Stop change this, toggling between Simulated and Disconnected.
    /// </summary>
    public SimConnectionStatus Status { get; private set; } = SimConnectionStatus.Disconnected;
    public string? LastError => null;
    public AircraftState? CurrentState { get; private set; }
    public bool CanWrite => true;

    public event EventHandler<SimConnectionStatus>? StatusChanged;
    public event EventHandler<AircraftState>? StateChanged;
    public event EventHandler<IReadOnlyList<AirportInfo>>? AirportsReceived;
    public event EventHandler<AirportDetail>? AirportDetailReceived;

    /// <summary>
    /// AirportsReceived is raised on the caller's thread before this returns, with the static demo
    /// array.
    /// </summary>
    public void RequestNearbyAirports() =>
        AirportsReceived?.Invoke(this, DemoAirports);

    public void RequestAirportDetail(string icao, string region)
    {
        // A new detail is built on every call. Only the name depends on icao: LFSB gets its real
        // name, any other code gets a Demo-Platz name, but runways and frequencies are the same.
        var ils = new Landehilfe("ILFS", "BASEL ILS 15", 109.9, 154, 151.5, 3.0, true, true, false, Landesystemart.Ils);
        var ils2 = new Landehilfe("IBLM", "BASEL ILS 26", 110.3, 264, 261.5, 3.0, true, false, false, Landesystemart.Ils);
        var detail = new AirportDetail(
            icao,
            icao == "LFSB" ? "Basel Mulhouse Freiburg" : $"Demo-Platz {icao}",
            new[]
            {
                new RunwayInfo("15", "33", 154, 3900, 60, 0, 0, 0) { PrimaryIlsIcao = "ILFS", PrimaryIls = ils, PatternAltitudeFeet = 1900, EdgeLights = 3, CenterLights = 2 },
                new RunwayInfo("08", "26", 84, 1820, 45, 0, 0, 0) { SecondaryIlsIcao = "IBLM", SecondaryIls = ils2, PatternAltitudeFeet = 1900, EdgeLights = 1 },
            },
            new[]
            {
                new FrequencyInfo(FrequencyKind.Ats, 127.15, "ATIS"),
                new FrequencyInfo(FrequencyKind.Twr, 118.30, "TOWER"),
                new FrequencyInfo(FrequencyKind.Gnd, 121.90, "GROUND"),
            });
        AirportDetailReceived?.Invoke(this, detail);
    }

    public SimulatedConnection()
    {
        // AutoReset keeps the timer firing, so Step runs once per tick until Stop.
        _timer.Elapsed += (_, _) => Step();
        _timer.AutoReset = true;
    }

    public void Start()
    {
        // The status is set and announced before the timer starts, so listeners see Simulated
        // before the first StateChanged.
        Status = SimConnectionStatus.Simulated;
        StatusChanged?.Invoke(this, Status);
        _timer.Start();
    }

    public void Stop()
    {
        _timer.Stop();
        Status = SimConnectionStatus.Disconnected;
        StatusChanged?.Invoke(this, Status);
    }

    private void Step()
    {
        // dt = 0.2 × 8 = 1.6 simulated seconds per tick.
        var dt = Tick.TotalSeconds * TimeScale;
        _t += dt;

        // Zyklus wiederholen.
        if (_t > 900)
        {
            // On the tick that takes _t past 900 (for example to 900.8), the flight restarts on
            // the ground with the initial altitude, fuel and distance.
            _t = 0;
            _altitude = 1200;
            _fuel = 53;
            _streckeNm = 0;
        }

        var (onGround, engine, altRate, gs, ias, flaps) = Profile(_t);

        // altRate is in feet per minute, so 700 fpm gives 700 / 60 × 1.6 ≈ 18.7 ft per tick. The
        // floor keeps descents from going below 1200.
        _altitude = Math.Max(1200, _altitude + (altRate / 60.0 * dt));
        // Burns 8.5 gallons per hour, which is about 0.0038 gallons per tick, and never drops
        // below zero.
        if (engine) _fuel = Math.Max(0, _fuel - 8.5 / 3600.0 * dt);
        // Knots to miles per tick: at 122 kn, 122 / 3600 × 1.6 ≈ 0.054 nm.
        _streckeNm += (gs / 3600.0) * dt;

        // Course 095 in radians. The cosine gives the north component and the sine the east
        // component.
        var aktKurs = 95.0 * Math.PI / 180.0;
        // Basel -> Zuerich: ostwaerts (Kurs 095 geografisch).
        var lat = 47.5896 + Math.Cos(aktKurs) * _streckeNm / 60.0;
        // One nautical mile is 1/60 degree of latitude. The east offset is divided by
        // cos(latitude) because degrees of longitude get shorter away from the equator.
        var lon = 7.5299 + Math.Sin(aktKurs) * _streckeNm / (60.0 * Math.Cos(lat * Math.PI / 180.0));

        // The sine and cosine terms only animate gauges. For example, the heading (90 + t/4) % 360
        // reads 140 at t = 200.
        var state = new AircraftState
        {
            Timestamp = DateTimeOffset.Now,
            Title = SimulatedTitle,
            Registration = "D-EABC",
            AtcModel = "C172",
            Category = "Airplane",
            EngineType = 0, // Kolben
            EngineCount = 1,
            TotalWeightPounds = 2100 + _fuel * 6.0,
            MaxGrossWeightPounds = 2450,
            // Wetter/Vereisung (Demo): kurzes Wolkenfenster um FL35, sonst trocken.
            InCloud = _altitude > 3000 && _altitude < 4200,
            PrecipitationState = 0,
            StructuralIcePercent = 0,
            StallSpeedLandingKnots = 48,
            StallSpeedCleanKnots = 53,
            DesignCruiseSpeedKnots = 122,
            DesignTakeoffSpeedKnots = 55,
            DesignClimbSpeedKnots = 74,
            MaxEngineRpm = 2700,
            OnGround = onGround,
            AltitudeIndicatedFeet = _altitude,
            AltitudeAglFeet = Math.Max(0, _altitude - 1200),
            AirspeedIndicatedKnots = ias,
            GroundSpeedKnots = gs,
            VerticalSpeedFpm = onGround ? 0 : altRate,
            HeadingMagneticDegrees = (90 + _t / 4) % 360,
            LatitudeDegrees = lat,
            LongitudeDegrees = lon,
            EngineRunning = engine,
            EngineRpm = engine ? 2100 + Math.Sin(_t / 7) * 60 : 0,
            ManifoldPressureInHg = engine ? 22.5 + Math.Sin(_t / 9) * 0.8 : 29.9,
            FuelTotalGallons = _fuel,
            FuelCapacityGallons = 56,
            FuelFlowGph = engine ? 8.5 : 0,
            FlapsHandleIndex = flaps,
            FlapsNumHandlePositions = 3,
            GearPositionPercent = 100,
            ParkingBrakeOn = onGround && !engine,
            ElevatorTrimDegrees = -3.5 + Math.Sin(_t / 40) * 2.5,
            ElevatorTrimUpLimitDegrees = 14,
            ElevatorTrimDownLimitDegrees = 8,
            MagneticVariationDegrees = 2.5,
            AileronTrimPercent = Math.Sin(_t / 12) * 12,
            RudderTrimPercent = onGround ? 0 : -4,
            AutopilotMaster = !onGround && _t > 200 && _t < 600,
            AutopilotAltitudeTargetFeet = 5500,
            AutopilotHeadingTargetDegrees = 95,
            StallWarning = false,
            OverspeedWarning = false,
            // Flugplan-Simulation (Demo): Anflug auf Zuerich (Wegpunkt LSZH).
            HasActiveFlightPlan = !onGround,
            NextWaypointId = DemoWaypoint(_t),
            NextWaypointDistanceNm = 18.0 - (_t % 180) / 12.0,
            NextWaypointEte = TimeSpan.FromSeconds(Math.Max(30, 900 - (_t % 180) * 4)),
            DestinationEte = TimeSpan.FromSeconds(Math.Max(60, 3600 - _t * 3)),
            DesiredTrackDegrees = 95,
            WaypointBearingDegrees = 97,
            GroundTrackDegrees = (90 + _t / 4) % 360,
            CrossTrackNm = Math.Sin(_t / 40) * 0.4,
            WaypointIndex = 1 + (int)(_t / 180) % 4,
            WaypointCount = 5,
            WindSpeedKnots = 9,
            WindDirectionDegrees = 250,
            OutsideTemperatureCelsius = 18 - (_altitude - 1200) / 1000.0 * 2,
            SeaLevelPressureHpa = 1013,
            AltimeterSettingHpa = _demoQnh,
            Com1StandbyMhz = _demoStandby,
            TransponderCode = _demoTransponder,
            Nav1ActiveMhz = _demoNavAktiv,
            Nav1StandbyMhz = _demoNavStandby,
            Nav2ActiveMhz = 113.9,
            Nav1HasSignal = Math.Abs(_demoNavAktiv - 109.9) < 0.005 && _t > 600,
            Nav1HasLocalizer = Math.Abs(_demoNavAktiv - 109.9) < 0.005, // Basel ILS 15 (ILFS)
            Nav1HasGlideSlope = Math.Abs(_demoNavAktiv - 109.9) < 0.005,
            Nav1Cdi = Math.Sin(_t / 25) * 40,
            Nav1Gsi = Math.Cos(_t / 30) * 30,
        };

        // CurrentState is assigned before the event, so handlers that read CurrentState see the
        // new state.
        CurrentState = state;
        StateChanged?.Invoke(this, state);
    }

    /// <summary>
    /// The waypoint changes every 180 simulated seconds: t = 400 gives 400 / 180 = 2 and so KLO.
    /// </summary>
    private static string DemoWaypoint(double t) => ((int)(t / 180) % 4) switch
    {
        0 => "LSZB",
        1 => "ZUE",
        2 => "KLO",
        _ => "LSZH",
    };

    // Flugphasen-Profil in Sekunden: Boden -> Start -> Steigflug -> Reise -> Sinkflug -> Anflug.
    private static (bool onGround, bool engine, double altRate, double gs, double ias, int flaps) Profile(double t)
    {
        // The tuple holds ground, engine, climb rate in fpm, ground speed, indicated speed and
        // flap index. Phases run until the next threshold; t = 250 is the 700 fpm climb at 95 kn,
        // and 850 to 900 is parked with the engine off until the reset.
        if (t < 60) return (true, false, 0, 0, 0, 0);
        if (t < 140) return (true, true, 0, 12, 0, 0);
        if (t < 170) return (true, true, 0, 45, 48, 1);
        if (t < 330) return (false, true, 700, 95, 82, 0);
        if (t < 520) return (false, true, 0, 122, 110, 0);
        if (t < 700) return (false, true, -600, 118, 105, 0);
        if (t < 800) return (false, true, -450, 85, 70, 2);
        if (t < 850) return (true, true, 0, 35, 30, 2);
        return (true, false, 0, 0, 0, 0);
    }

    /// <summary>
    /// Out-of-range values are clamped rather than rejected: 850 becomes 900 and 1150 becomes 1100.
    /// </summary>
    public void SetAltimeter(double hectoPascal) => _demoQnh = Math.Clamp(hectoPascal, 900, 1100);
    /// <summary>
    /// Limited to the 118–137 MHz range; a value such as 140 is stored as 137.
    /// </summary>
    public void SetComStandby(double megaHertz) => _demoStandby = Math.Clamp(megaHertz, 118.0, 137.0);
    /// <summary>
    /// Limited to the 108–118 MHz range; a value such as 100 is stored as 108.
    /// </summary>
    public void SetNavStandby(double megaHertz) => _demoNavStandby = Math.Clamp(megaHertz, 108.0, 118.0);
    /// <summary>
    /// Keeps only the digits, so "7-000" becomes "7000"; the length is not limited.
    /// </summary>
    public void SetTransponder(string code) => _demoTransponder = new string(code.Where(char.IsDigit).ToArray());

    /// <summary>
    /// Disposes only the timer and raises no StatusChanged event.
    /// </summary>
    public void Dispose() => _timer.Dispose();
}

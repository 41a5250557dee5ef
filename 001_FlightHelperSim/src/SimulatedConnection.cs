/*
 * Simulates a light-aircraft flight for the helper application without a running simulator by
 * building a fresh AircraftState on each step from a demo flight time. While live, a
 * System.Timers.Timer calls Step every 200 ms. When paused, Vorspulen and StreckeSetzen call Step
 * directly instead. Step advances the flight time, burns fuel, ticks the NAV receiver, asks
 * Demoflug for profile, altitude and position, and raises StateChanged. Airport requests answer
 * synchronously with fixed demo data through their events, and the setter methods store altimeter,
 * radio and transponder values that the next step copies into the state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using FlightHelper.Core.Model;
using FlightHelper.Core.Sim;
using FlightHelper.Core.Sprachen;

namespace FlightHelper.Sim;

/// <summary>
/// Liefert einen zeitraffenden Demo-Flug ohne Simulator, mit einstellbarem Titel.
/// </summary>
public sealed class SimulatedConnection : ISimConnection, IDisposable
{
    private const string SimulatedTitle = "C172 Trainer (Demo)";
    /// <summary>
    /// One tick is both the live timer interval and, multiplied by TimeScale, the flight-time step:
    /// 0.2 s × 8 = 1.6 demo seconds per step.
    /// </summary>
    private static readonly TimeSpan Tick = TimeSpan.FromMilliseconds(200);
    // 8-facher Zeitraffer.
    private const double TimeScale = 8.0;
    private static readonly AirportInfo[] DemoAirports =
    {
        new("LFSB", "LF", 47.5896, 7.5299, 269.0),    // Basel-Mulhouse
        new("LSZG", "LS", 47.1662, 7.4172, 428.0),    // Grenchen
        new("LSZB", "LS", 46.9141, 7.4971, 510.0),    // Bern
        new("LSZH", "LS", 47.4647, 8.5492, 432.0),    // Zürich Kloten
    };

    /// <summary>
    /// Fires Step every 200 ms of real time on a thread-pool thread, so while live StateChanged is
    /// raised from that thread.
    /// </summary>
    private readonly System.Timers.Timer _timer = new(Tick.TotalMilliseconds);
    private double _t;                 // Flugzeit (Demo-Sekunden), beginnt nach 900 s von vorn
    private double _fuel = 53.0;       // USG
    private double _streckeNm;         // mit StreckeSetzen festgelegt, sonst aus der Flugzeit
    private readonly string _titel;
    private bool _streckeFest;
    private DateTimeOffset _uhr = DateTimeOffset.Now;   // zeitraffender Takt beim Steppen im angehaltenen Zustand
    private double _demoQnh = 1013.0;                   // mit SetAltimeter gesetzter QNH (hPa)
    /// <summary>
    /// Zero until SetComStandby is called; the transponder string likewise stays empty until
    /// SetTransponder is called.
    /// </summary>
    private double _demoStandby;                          // COM-1-Standby-Frequenz (MHz)
    private string _demoTransponder = string.Empty;          // gesetzter Transponder-Code
    private readonly DemoNavempfaenger _nav = new();         // Demo-NAV-1-Empfänger

    /// <summary>Demo mit voreingestelltem Titel, die eigenständig fliegt und zeitrafft.</summary>
    public SimulatedConnection() : this(SimulatedTitle, angehalten: false) { }

    public SimulatedConnection(string titel, bool angehalten)
    {
        // A null, empty or blank title falls back to the default demo title.
        _titel = string.IsNullOrWhiteSpace(titel) ? SimulatedTitle : titel;
        Angehalten = angehalten;
        _timer.Elapsed += (_, _) => Step();
        _timer.AutoReset = true;
    }

    public SimConnectionStatus Status { get; private set; }

    /// <summary>
    /// The demo never reports an error.
    /// </summary>
    public string? LastError => null;

    public AircraftState? CurrentState { get; private set; }

    /// <summary>Zeitraffer angehalten; im angehaltenen Zustand läuft der Takt nicht.</summary>
    public bool Angehalten { get; private set; }

    /// <summary>Simulierte Flugzeit in Demo-Sekunden.</summary>
    public double Flugzeit => _t;

    /// <summary>Hält den Takt an (im angehaltenen Zustand startet <see cref="Start"/> ihn nicht).</summary>
    public void Anhalten()
    {
        Angehalten = true;
        // Only the timer stops; flight time, fuel and the last state are kept, so Vorspulen
        // continues from here.
        _timer.Stop();
    }

    /// <summary>Spult im angehaltenen Zustand schrittweise bis zur angegebenen Flugzeit vor.</summary>
    public void Vorspulen(double bisFlugzeit)
    {
        if (!Angehalten)
        {
            throw new InvalidOperationException("Vorspulen geht nur bei angehaltenem Zeitraffer.");
        }
        // Targets are held to the 0–900 s loop. A target at or below the current flight time adds
        // no steps, so this never rewinds.
        var ziel = Math.Clamp(bisFlugzeit, 0, Demoflug.Dauer);
        // Ein Schritt je Tick-Intervall, damit dasselbe Ziel denselben Zustand ergibt wie der Live-Lauf.
        var schritt = Tick.TotalSeconds * TimeScale;
        // Ohne vorhandenen Zustand zuerst einen Schritt erzeugen.
        if (CurrentState is null)
        {
            // This first step itself advances the time by 1.6 s, even for a target of 0.
            Step();
        }
        // Steps only while a whole 1.6 s step still fits, and the small tolerance absorbs
        // floating-point drift from repeated addition. Example: from 0 with target 16, ten steps
        // end at 16; with target 17 it also stops at 16.
        while (_t + schritt <= ziel + 1e-9)
        {
            Step();
        }
    }

    /// <summary>Setzt die Strecke im angehaltenen Zustand.</summary>
    public void StreckeSetzen(double nm)
    {
        if (!Angehalten)
        {
            throw new InvalidOperationException("Strecke setzen geht nur bei angehaltenem Zeitraffer.");
        }
        _streckeNm = Math.Max(0, nm);
        // Nothing here clears the flag, so the chosen distance stays in force for later steps and
        // across the 900 s restart.
        _streckeFest = true;
        // Publishes a state with the new distance at once; this also advances the flight time by
        // one step.
        Step();
    }

    public void Start()
    {
        Status = SimConnectionStatus.Connected;
        StatusChanged?.Invoke(this, Status);
        // A connection created paused reports Connected but only changes state when Vorspulen or
        // StreckeSetzen steps it.
        if (!Angehalten)
        {
            _timer.Start();
        }
    }

    public void Stop()
    {
        // Flight time and fuel are not reset, so a later Start resumes the same flight.
        _timer.Stop();
        Status = SimConnectionStatus.Disconnected;
        StatusChanged?.Invoke(this, Status);
    }

    private void Step()
    {
        var schritt = Tick.TotalSeconds * TimeScale;
        _t += schritt;
        // Wrap example: 899.2 + 1.6 = 900.8 exceeds 900, so time, fuel and the NAV receiver
        // restart from zero at about step 563.
        if (_t > Demoflug.Dauer)
        {
            _t = 0;          // Flug von vorn beginnen
            _fuel = 53.0;
            _nav.Zuruecksetzen();
        }
        // NAV-Empfänger zuerst vorticken, damit seine Ausgaben in denselben Zustand einfließen.
        _nav.Takt(_t);
        var (amBoden, motorLaeuft, fahrt, klappen) = Demoflug.Profil(_t);
        var fahrtUeberGrund = Demoflug.FahrtUeberGrund(_t);
        // Burn is 8.5 / 3600 × 1.6 ≈ 0.0038 USG per step, floored at zero; one 900 s loop uses
        // about 2.1 USG, so the 53 USG start never runs dry.
        if (motorLaeuft)
        {
            // 8,5 USG/h
            _fuel = Math.Max(0, _fuel - (8.5 / 3600.0 * schritt));
        }
        // Without a fixed distance, the distance follows the flight time, so position and altitude
        // derive from the same clock.
        if (!_streckeFest)
        {
            _streckeNm = Demoflug.Strecke(_t);
        }
        var hoehe = Demoflug.Hoehe(_t, _streckeNm);
        // Height above ground subtracts a fixed offset from indicated altitude and never goes
        // negative; it also drives the cloud flag and the outside temperature below.
        var hoeheUeberGrund = Math.Max(0, hoehe - Demoflug.PlatzhoeheFuss);
        var (lat, lon) = Demoflug.Lage(_streckeNm, Demoflug.Versatz(_t, _streckeNm));
        var kursUeberGrund = Demoflug.KursUeberGrund(_t, _streckeNm);
        var steuerkurs = Demoflug.Steuerkurs(_t, _streckeNm);
        // When paused, each timestamp advances 200 ms from construction time, giving evenly spaced
        // stamps. Magnetic values subtract the 2.5° variation and add 360 before the modulo, so a
        // true 1° becomes 358.5°. Waypoints cycle every 180 s over four legs: at t = 400 the index
        // is 2, giving KLO, leg 3 and 18 − 40/12 ≈ 14.7 nm remaining. Weight adds 6 lb per gallon,
        // so 53 USG gives 2418 lb.
        CurrentState = new AircraftState
        {
            // Im angehaltenen Zustand zeitraffender Takt, sonst die aktuelle Uhrzeit.
            Timestamp = Angehalten ? (_uhr += Tick) : DateTimeOffset.Now,
            Title = _titel,
            Registration = "D-EABC",
            AtcModel = "C172",
            Category = "Airplane",
            EngineType = 0,
            EngineCount = 1,
            TotalWeightPounds = 2100 + (_fuel * 6),
            MaxGrossWeightPounds = 2450,
            InCloud = hoeheUeberGrund > 1800 && hoeheUeberGrund < 3000,
            PrecipitationState = 0,
            StructuralIcePercent = 0,
            StallSpeedLandingKnots = 48,
            StallSpeedCleanKnots = 53,
            DesignCruiseSpeedKnots = 122,
            DesignTakeoffSpeedKnots = 55,
            DesignClimbSpeedKnots = 74,
            MaxEngineRpm = 2700,
            OnGround = amBoden,
            AltitudeIndicatedFeet = hoehe,
            AltitudeAglFeet = hoeheUeberGrund,
            AirspeedIndicatedKnots = fahrt,
            GroundSpeedKnots = fahrtUeberGrund,
            VerticalSpeedFpm = Demoflug.Steigrate(_t),
            HeadingMagneticDegrees = (steuerkurs - Demoflug.Missweisung + 360) % 360,
            LatitudeDegrees = lat,
            LongitudeDegrees = lon,
            EngineRunning = motorLaeuft,
            EngineRpm = motorLaeuft ? 2100 + (Math.Sin(_t / 7) * 60) : 0,
            ManifoldPressureInHg = motorLaeuft ? 22.5 + (Math.Sin(_t / 9) * 0.8) : 29.9,
            FuelTotalGallons = _fuel,
            FuelCapacityGallons = 56.0,
            FuelFlowGph = motorLaeuft ? 8.5 : 0,
            FlapsHandleIndex = klappen,
            FlapsNumHandlePositions = 3,
            GearPositionPercent = 100,
            ParkingBrakeOn = amBoden && !motorLaeuft,
            ElevatorTrimDegrees = -3.5 + (Math.Sin(_t / 40) * 2.5),
            ElevatorTrimUpLimitDegrees = 14.0,
            ElevatorTrimDownLimitDegrees = 8.0,
            MagneticVariationDegrees = Demoflug.Missweisung,
            AileronTrimPercent = Math.Sin(_t / 12) * 12,
            RudderTrimPercent = amBoden ? 0 : -4,
            AutopilotMaster = !amBoden && _t is > 200 and < 600,
            AutopilotAltitudeTargetFeet = 5500,
            AutopilotHeadingTargetDegrees = 95,
            StallWarning = false,
            OverspeedWarning = false,
            HasActiveFlightPlan = !amBoden,
            NextWaypointId = DemoWaypoint(_t),
            NextWaypointDistanceNm = 18 - (_t % 180 / 12),
            NextWaypointEte = TimeSpan.FromSeconds(Math.Max(30, 900 - (_t % 180 * 4))),
            DestinationEte = TimeSpan.FromSeconds(Math.Max(60, 3600 - (_t * 3))),
            DesiredTrackDegrees = 95,
            WaypointBearingDegrees = 97,
            GroundTrackDegrees = (kursUeberGrund - Demoflug.Missweisung + 360) % 360,
            CrossTrackNm = Math.Sin(_t / 40) * 0.4,
            WaypointIndex = 1 + ((int)(_t / 180) % 4),
            WaypointCount = 5,
            WindSpeedKnots = Demoflug.WindKnoten,
            WindDirectionDegrees = Demoflug.WindRichtung,
            OutsideTemperatureCelsius = 18 - (hoeheUeberGrund / 1000 * 2),
            SeaLevelPressureHpa = 1013,
            AltimeterSettingHpa = _demoQnh,
            Com1StandbyMhz = _demoStandby,
            TransponderCode = _demoTransponder,
            Nav1ActiveMhz = _nav.Aktiv,
            Nav1StandbyMhz = _nav.Standby,
            Nav2ActiveMhz = 113.9,
            Nav1HasSignal = _nav.HatSignal(_t),
            Nav1HasLocalizer = _nav.HatLandekurs,
            Nav1HasGlideSlope = _nav.HatLandekurs,
            Nav1Cdi = DemoNavempfaenger.Kursnadel(_t),
            Nav1Gsi = DemoNavempfaenger.Gleitwegnadel(_t),
        };
        // Subscribers receive the same instance that CurrentState now holds.
        StateChanged?.Invoke(this, CurrentState);
    }

    /// <summary>
    /// Uses the same 180 s legs as WaypointIndex: t / 180 is truncated, then taken modulo 4, so
    /// 0–179 s gives LSZB and 540–719 s gives LSZH.
    /// </summary>
    private static string DemoWaypoint(double t) => ((int)(t / 180) % 4) switch
    {
        0 => "LSZB",
        1 => "ZUE",
        2 => "KLO",
        _ => "LSZH",
    };

    public event EventHandler<SimConnectionStatus>? StatusChanged;
    public event EventHandler<AircraftState>? StateChanged;
    public event EventHandler<IReadOnlyList<AirportInfo>>? AirportsReceived;
    public event EventHandler<AirportDetail>? AirportDetailReceived;

    /// <summary>
    /// Answers synchronously with the same four fixed airports on every call, regardless of
    /// aircraft position.
    /// </summary>
    public void RequestNearbyAirports() => AirportsReceived?.Invoke(this, DemoAirports);

    public void RequestAirportDetail(string icao, string region)
    {
        var ilfs = new Landehilfe("ILFS", "BASEL ILS 15", DemoNavempfaenger.Ils15, 154, 151.5, 3.0, true, true, false, Landesystemart.Keins);
        var iblm = new Landehilfe("IBLM", "BASEL ILS 26", DemoNavempfaenger.Ils26, 264, 261.5, 3.0, true, false, false, Landesystemart.Keins);
        // Every ICAO gets the same two runways with ILS and three frequencies. Only LFSB gets a
        // real name; any other code gets a localized demo name with the code filled in.
        var detail = new AirportDetail(icao, icao == "LFSB" ? "Basel Mulhouse Freiburg" : Sprache.T("Demo-Platz {0}", icao),
            new List<RunwayInfo>
            {
                new("15", "33", 154, 3900, 60, 0, 0, 0) { PrimaryIlsIcao = "ILFS", PrimaryIls = ilfs, PatternAltitudeFeet = 1900, EdgeLights = 3, CenterLights = 2 },
                new("08", "26", 84, 1820, 45, 0, 0, 0) { SecondaryIlsIcao = "IBLM", SecondaryIls = iblm, PatternAltitudeFeet = 1900, EdgeLights = 1 },
            },
            new List<FrequencyInfo>
            {
                new(FrequencyKind.Atis, 127.15, "ATIS"),
                new(FrequencyKind.Tower, 118.3, "TOWER"),
                new(FrequencyKind.Ground, 121.9, "GROUND"),
            });
        AirportDetailReceived?.Invoke(this, detail);
    }

    /// <summary>
    /// Writes are always accepted. They only change stored demo values, which appear in the next
    /// published state.
    /// </summary>
    public bool CanWrite => true;

    // QNH-Einstellung der Demo, begrenzt auf 900 bis 1100 hPa.
    public void SetAltimeter(double hectoPascal) =>
        _demoQnh = Math.Clamp(hectoPascal, 900, 1100);

    // COM-1-Standby, begrenzt auf das Flugfunkband.
    public void SetComStandby(double megaHertz) =>
        _demoStandby = Math.Clamp(megaHertz, 118, 137);

    // NAV-1-Standby setzen.
    public void SetNavStandby(double megaHertz) => _nav.StandbySetzen(megaHertz);

    // Transponder-Eingabe: nur die Ziffern werden übernommen.
    public void SetTransponder(string code) =>
        _demoTransponder = new string(code.Where(char.IsDigit).ToArray());

    /// <summary>
    /// Only the timer holds resources to release.
    /// </summary>
    public void Dispose() => _timer.Dispose();
}

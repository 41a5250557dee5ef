using FlightHelper.Core.Model;

namespace FlightHelper.Core.Flight;

/// <summary>
/// Erkennt die aktuelle Flugphase aus den geglätteten Zustandsdaten.
/// Reines, wiederholtes Abfragen — hält intern den letzten stabilen Zustand.
/// </summary>
public sealed class FlightPhaseDetector
{
    /// <summary>Wie lange eine neue Phase stabil anliegen muss, bevor sie gilt — am Boden.</summary>
    public static readonly TimeSpan HaltezeitBoden = TimeSpan.FromSeconds(2);
    /// <summary>Wie lange eine neue Phase stabil anliegen muss, bevor sie gilt — in der Luft.</summary>
    public static readonly TimeSpan HaltezeitLuft = TimeSpan.FromSeconds(10);
    /// <summary>Haltezeit vom Steigflug zum Reiseflug nach Erreichen der Flughöhe.</summary>
    public static readonly TimeSpan HaltezeitSteigflugEnde = TimeSpan.FromSeconds(30);

    private bool _hasFlown;
    private bool _lastEngineRunning;
    private FlightPhase _candidate = FlightPhase.Unknown;
    private DateTimeOffset _candidateSince = DateTimeOffset.MinValue;
    private bool _warAmBoden = true;

    /// <summary>Aktuell gültige Phase.</summary>
    public FlightPhase Current { get; private set; } = FlightPhase.Unknown;

    /// <summary>Geglättete Steigrate in fpm.</summary>
    public double GeglaetteteSteigrate => _steigrate;

    /// <summary>Setzt allen internen Zustand zurück.</summary>
    public void Reset()
    {
        _hasFlown = false;
        _lastEngineRunning = false;
        _lastTitle = string.Empty;
        _candidate = FlightPhase.Unknown;
        _candidateSince = DateTimeOffset.MinValue;
        Current = FlightPhase.Unknown;
        _steigrate = 0;
        _steigrateGesetzt = false;
        _warAmBoden = true;
        _hoechsterLuftrang = 0;
        _hoechsteLuftphase = FlightPhase.Climb;
        _bandGesetzt = false;
    }

    /// <summary>
    /// Verarbeitet einen neuen Messwert und liefert die (ggf.) neue Phase.
    /// <paramref name="ziel"/>: bekannter Anflugplatz des Flugplans — ersetzt die
    /// AGL-Schätzung als Anflug-Auslöser.
    /// </summary>
    public FlightPhase Update(AircraftState state, Zielangabe? ziel = null)
    {
        _ziel = ziel;
        if (!String.IsNullOrEmpty(state.Title) && state.Title != _lastTitle)
        {
            if (_lastTitle.Length > 0)
            {
                Reset();
            }
            _lastTitle = state.Title;
        }

        if (state.OnGround && state.EngineRunning && !_lastEngineRunning)
        {
            _hasFlown = false;
        }

        _lastEngineRunning = state.EngineRunning;

        if (state.OnGround != _warAmBoden)
        {
            // Der Sprung über die Bodengrenze ist einmalig; nach einem Touch & Go
            // darf er den Aufstieg nicht erneut als Abflug messen.
            _steigrateGesetzt = false;
            _warAmBoden = state.OnGround;
            if (!state.OnGround)
            {
                _hoechsterLuftrang = 0;
            }
        }

        if (!state.OnGround)
        {
            _hasFlown = true;
        }

        SteigrateGlaetten(state);
        HoehenbandFuehren(state);

        var kandidat = Classify(state);
        if (!state.OnGround)
        {
            kandidat = NurVorwaerts(kandidat);
        }
        var sofort = !state.OnGround && Current != FlightPhase.Unknown && Luftrang(Current) == 0;
        if (kandidat is FlightPhase.Takeoff or FlightPhase.Landing || Current == FlightPhase.Unknown || sofort)
        {
            sofort = true;
        }

        if (kandidat != _candidate)
        {
            _candidate = kandidat;
            _candidateSince = state.Timestamp;
        }

        var haltezeit = state.OnGround ? HaltezeitBoden : HaltezeitLuft;
        // Solange die Flughöhe noch nicht erreicht ist, läuft der Steigflug weiter,
        // auch wenn die Steigrate schon kurz in den erweiterten Toleranzbereich fällt.
        if (!state.OnGround
            && Current == FlightPhase.Climb
            && kandidat == FlightPhase.Cruise
            && !FlughoeheErreicht(state))
        {
            haltezeit = HaltezeitSteigflugEnde;
        }

        if (sofort || state.Timestamp - _candidateSince >= haltezeit)
        {
            Current = kandidat;
            var rang = Luftrang(Current);
            if (rang > _hoechsterLuftrang)
            {
                _hoechsterLuftrang = rang;
                _hoechsteLuftphase = Current;
            }
        }

        return Current;
    }

    /// <summary>Eine Luftphase gilt einmal höchstens als erreicht.</summary>
    private FlightPhase NurVorwaerts(FlightPhase kandidat)
    {
        var rang = Luftrang(kandidat);
        if (rang == 0)
        {
            return kandidat;
        }
        return rang >= _hoechsterLuftrang ? kandidat : _hoechsteLuftphase;
    }

    /// <summary>Folgt einem Band, das solange steht, wie die Steigrate es nicht verlässt.</summary>
    private void HoehenbandFuehren(AircraftState state)
    {
        var konstant = Math.Abs(_steigrate) < AusstiegFpm;
        if (!_bandGesetzt
            || !konstant
            || Math.Abs(state.AltitudeIndicatedFeet - _bandhoehe) > HoehenbandFeet)
        {
            _bandhoehe = state.AltitudeIndicatedFeet;
            _bandSeit = state.Timestamp;
            _bandGesetzt = true;
        }
    }

    private TimeSpan ImBandSeit(AircraftState state)
    {
        if (!_bandGesetzt)
        {
            return TimeSpan.Zero;
        }
        return state.Timestamp - _bandSeit;
    }

    /// <summary>Die Flughöhe gilt als erreicht — am Sollwert oder im Band.</summary>
    private bool FlughoeheErreicht(AircraftState s)
    {
        if (s.AutopilotMaster && s.AutopilotAltitudeTargetFeet > 0
            && Math.Abs(s.AltitudeIndicatedFeet - s.AutopilotAltitudeTargetFeet) <= FlughoeheErreichtFeet)
        {
            return true;
        }
        return ImBandSeit(state: s) >= HoehenbandDauer;
    }

    /// <summary>Rang einer Luftphase — 0 heißt: keine Luftphase.</summary>
    private static int Luftrang(FlightPhase phase) => phase switch
    {
        FlightPhase.Climb => 1,
        FlightPhase.Cruise => 2,
        FlightPhase.Descent => 3,
        FlightPhase.Approach => 4,
        _ => 0,
    };

    private void SteigrateGlaetten(AircraftState state)
    {
        if (!_steigrateGesetzt)
        {
            _steigrate = state.VerticalSpeedFpm;
            _steigrateGesetzt = true;
            _letzterZeitpunkt = state.Timestamp;
            return;
        }

        var dtSekunden = (state.Timestamp - _letzterZeitpunkt).TotalSeconds;
        var dtBegrenzt = Math.Clamp(dtSekunden, 0.0, 2.0);
        _letzterZeitpunkt = state.Timestamp;
        var alpha = 1.0 - Math.Exp(-dtBegrenzt / GlaettungSekunden);
        _steigrate += alpha * (state.VerticalSpeedFpm - _steigrate);
    }

    private FlightPhase Classify(AircraftState s)
    {
        if (s.OnGround)
        {
            if (!s.EngineRunning)
            {
                return _hasFlown ? FlightPhase.Shutdown : FlightPhase.Preflight;
            }
            if (!_hasFlown)
            {
                if (s.GroundSpeedKnots >= TakeoffGroundSpeedKnots)
                {
                    return FlightPhase.Takeoff;
                }
                return (s.ParkingBrakeOn || s.GroundSpeedKnots < StandstillGroundSpeedKnots)
                    ? FlightPhase.AfterStart
                    : FlightPhase.Taxi;
            }
            return s.GroundSpeedKnots > TaxiGroundSpeedKnots
                ? FlightPhase.Landing : FlightPhase.Taxi;
        }

        if (Current != FlightPhase.Unknown && Luftrang(Current) == 0)
        {
            return FlightPhase.Climb;
        }

        // Hysterese wirkt in beide Richtungen: ein Steigflug hört erst unter der
        // kleineren Schwelle AusstiegFpm auf — wie der Abstieg schon unter Sinken.
        if (Current == FlightPhase.Climb ? _steigrate > AusstiegFpm : _steigrate > EinstiegFpm)
        {
            return FlightPhase.Climb;
        }

        // Ist Abstieg oder Anflug schon erreicht, gilt für das Sinken die kleinere Schwelle.
        var schonAnflug = Current is FlightPhase.Descent or FlightPhase.Approach;
        if (_steigrate < (schonAnflug ? -AusstiegFpm : -EinstiegFpm))
        {
            return NahGenugFuerAnflug(s) ? FlightPhase.Approach : FlightPhase.Descent;
        }

        return NahGenugFuerAnflug(s) && _hasFlown
            ? FlightPhase.Approach
            : FlightPhase.Cruise;
    }

    /// <summary>
    /// Nah genug am FPL-Ziel für den Anflug/das Landen. Einmal angeflogen hält der
    /// Anflug bei größerer Entfernung und Höhe; ohne Ziel entscheidet die Höhe über Grund.
    /// </summary>
    private bool NahGenugFuerAnflug(AircraftState s)
    {
        var imAnflug = Current == FlightPhase.Approach;
        if (_ziel is { } ziel)
        {
            var entfernungMax = imAnflug ? AnflugEndeEntfernungNm : AnflugEntfernungNm;
            var ueberPlatzMax = imAnflug ? AnflugEndeUeberPlatzFuss : AnflugUeberPlatzFuss;
            return ziel.EntfernungNm <= entfernungMax
                && s.AltitudeIndicatedFeet - ziel.PlatzhoeheFuss <= ueberPlatzMax;
        }
        return s.AltitudeAglFeet < (imAnflug ? ApproachEndeAglFeet : ApproachAglFeet);
    }

    private const double EinstiegFpm = 350.0;
    private const double AusstiegFpm = 150.0;
    private const double TakeoffGroundSpeedKnots = 35.0;
    private const double TaxiGroundSpeedKnots = 8.0;
    private const double StandstillGroundSpeedKnots = 1.5;
    private const double ApproachAglFeet = 2500.0;
    // Ziel bekannt: nah genug UND tief genug über dem Platz.
    private const double AnflugEntfernungNm = 12.0;
    private const double AnflugEndeEntfernungNm = 16.0;
    private const double AnflugUeberPlatzFuss = 3000.0;
    private const double AnflugEndeUeberPlatzFuss = 3800.0;
    private const double ApproachEndeAglFeet = 3200.0;
    private const double GlaettungSekunden = 6.0;
    private const double FlughoeheErreichtFeet = 200.0;
    private const double HoehenbandFeet = 500.0;
    private static readonly TimeSpan HoehenbandDauer = TimeSpan.FromSeconds(30);

    private string _lastTitle = string.Empty;
    private double _steigrate;
    private bool _steigrateGesetzt;
    private DateTimeOffset _letzterZeitpunkt;
    private FlightPhase _hoechsteLuftphase = FlightPhase.Climb;
    private int _hoechsterLuftrang;
    private Zielangabe? _ziel;
    private double _bandhoehe;
    private DateTimeOffset _bandSeit = DateTimeOffset.MinValue;
    private bool _bandGesetzt;
}

/*
 * The hub that the main window, the remote control, the tiles, the overlays, the cockpit and the
 * settings window read. It owns the simulator connection (the real one only with a valid licence
 * and without --demo, else the demo flight) and the child view models. Every aircraft state is
 * marshalled to the UI thread, handed to the children and turned into the display texts and
 * pictures; each change raises PropertyChanged, which makes the tiles refresh. The set commands
 * write through the connection and leave their result in SetzenMeldung before they return,
 * because the remote control reads it right after.
 */
using System.Windows.Threading;
using FlightHelper.App.Licensing;
using FlightHelper.App.Remote;
using FlightHelper.Core.Checklists;
using FlightHelper.Core.Flight;
using FlightHelper.Core.Model;
using FlightHelper.Core.Nav;
using FlightHelper.Core.Sim;
using FlightHelper.Core.Sprachen;
using FlightHelper.Core.Steuerung;
using FlightHelper.Sim;

namespace FlightHelper.App.ViewModels;

/// <summary>
/// Every child view model and display property is changed only on the dispatcher captured when the
/// instance is built, so it must be constructed on the UI thread. ZustandUebernehmen is the single
/// place where a new state reaches the children, and it calls them in a fixed order.
/// </summary>
public sealed class MainViewModel : ObservableObject, IDisposable
{
    /// <summary>
    /// The dash shown wherever a value is missing or not positive. It is also the starting value of
    /// many display properties, so tiles show a dash before the first state arrives.
    /// </summary>
    private const string Strich = "—";
    /// <summary>
    /// The only code that TransponderSetzenCommand writes. The same value is put into its success
    /// sentence.
    /// </summary>
    private const string Standardcode = "7000";

    private readonly ISimConnection _verbindung;
    /// <summary>
    /// Dispatcher.CurrentDispatcher belongs to the thread that runs the field initialiser, which is
    /// the thread that constructs this object.
    /// </summary>
    private readonly Dispatcher _ui = Dispatcher.CurrentDispatcher;
    /// <summary>
    /// One detector lives as long as the view model and gets exactly one Update call per state in
    /// ZustandUebernehmen.
    /// </summary>
    private readonly FlightPhaseDetector _phasen = new();
    private readonly Propellererkennung _propeller = new();
    /// <summary>
    /// Starts as Unknown. Phase is raised and the children are told only when Update returns a
    /// different phase.
    /// </summary>
    private FlightPhase _phase = FlightPhase.Unknown;
    /// <summary>
    /// Starts empty, so the first state with a non-empty title calls Checklist.OnAircraftChanged. A
    /// state whose title is also empty calls nothing.
    /// </summary>
    private string _titel = string.Empty;
    /// <summary>
    /// Written by Texte on every state and read by FunkSetzen. Null means there is nothing to put
    /// on COM 1 Standby.
    /// </summary>
    private RadioSuggestion? _vorschlag;
    /// <summary>
    /// The NAV frequency that Landeauskunft offered for the last state. Null makes NavSetzen report
    /// that nothing was set.
    /// </summary>
    private double? _navFrequenz;
    /// <summary>
    /// Set when the link reports Connected and cleared by the next state, which triggers
    /// Airports.Refresh.
    /// </summary>
    private bool _plaetzeFaellig;
    /// <summary>
    /// Set by Dispose. AufUi checks it both before posting and again when the post runs.
    /// </summary>
    private bool _beendet;

    public MainViewModel(bool demo)
    {
        License = new LicenseSession();
        // The real simulator link is used only with a licence and without the demo switch. The
        // same flag later keeps IsLive false during the demo.
        var echt = License.IsLicensed && !demo;
        _verbindung = echt ? new SimConnectConnection() : new SimulatedConnection();

        Checklist = new ChecklistViewModel();
        // A new selected checklist item recomputes AktiveZone at once. Each new state recomputes
        // it again at the end of ZustandUebernehmen.
        Checklist.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(ChecklistViewModel.SelectedItem)) ZoneBestimmen();
        };
        // The airports child gets the connection's request methods as delegates. The answers come
        // back through the AirportsReceived and AirportDetailReceived handlers below.
        Airports = new AirportsViewModel(_verbindung.RequestNearbyAirports, _verbindung.RequestAirportDetail);
        Anflug = new AnflugViewModel();
        // The lambda reads Airports.ByIdent each time it is called, so the route always sees the
        // current airport dictionary, not the one present at construction.
        Route = new RouteViewModel(() => Airports.ByIdent);
        // One row per trim axis. ZustandUebernehmen finds the row with First, so every axis
        // Trimmrechner yields needs a row here; First throws when none matches.
        Trimmzeilen =
        [
            new TrimmzeileViewModel(Trimmachse.Hoehe, Sprache.T("Höhe")),
            new TrimmzeileViewModel(Trimmachse.Quer, Sprache.T("Quer")),
            new TrimmzeileViewModel(Trimmachse.Seite, Sprache.T("Seite")),
        ];
        // Gets this view model itself plus the app settings.
        Ansichten = new AnsichtenViewModel(this, App.Settings);

        // Each command ends by writing a sentence to SetzenMeldung, on success and on every
        // refusal alike.
        QnhSetzenCommand = new RelayCommand(QnhSetzen);
        FunkSetzenCommand = new RelayCommand(FunkSetzen);
        // Needs nothing from the aircraft state; only Schreiben's connection check can stop it.
        TransponderSetzenCommand = new RelayCommand(() => Schreiben(v => v.SetTransponder(Standardcode),
            Sprache.T("Transponder auf {0} gestellt.", Standardcode)));
        NavSetzenCommand = new RelayCommand(NavSetzen);

        // Every connection handler goes through AufUi, so children and properties are touched only
        // on the UI thread, in the order the posts were queued.
        _verbindung.StateChanged += (_, s) => AufUi(() => ZustandUebernehmen(s));
        // Once the link stands, the airport list is asked for with the first state, so the
        // answer can be sorted by distance; later AirportsViewModel asks again itself after 25 NM.
        _verbindung.StatusChanged += (_, status) => AufUi(() =>
        {
            // The |= keeps a pending request alive. If Connected is followed by another status
            // before any state arrives, the flag stays true until that state comes.
            _plaetzeFaellig |= status == SimConnectionStatus.Connected;
            // The simulated connection may report Connected too, but IsLive stays false because
            // echt is false.
            IsLive = echt && status == SimConnectionStatus.Connected;
        });
        _verbindung.AirportsReceived += (_, plaetze) => AufUi(() =>
        {
            // LetzterZustand is null if no state has arrived yet.
            Airports.OnAirportsReceived(plaetze, LetzterZustand);
            // The route is told after the airport list is updated, because its lookup reads
            // Airports.ByIdent.
            Route.OnAirportsLoaded();
        });
        _verbindung.AirportDetailReceived += (_, detail) => AufUi(() => Airports.OnDetailReceived(detail, LetzterZustand));
        // Start is called last, after every handler is attached, so events from the start of the
        // link reach this view model.
        _verbindung.Start();
    }

    // ------------------------------------------------------------------ children

    public LicenseSession License { get; }

    /// <summary>Wahr, wenn der echte Simulator verbunden ist, falsch beim Demo-Flug.</summary>
    public bool IsLive { get => _isLive; private set => Set(ref _isLive, value); }
    private bool _isLive;

    public AnsichtenViewModel Ansichten { get; }
    public ChecklistViewModel Checklist { get; }
    public AirportsViewModel Airports { get; }
    public AnflugViewModel Anflug { get; }
    public RouteViewModel Route { get; }
    public IReadOnlyList<TrimmzeileViewModel> Trimmzeilen { get; }

    // ------------------------------------------------------------------ set from the windows

    public EnlargedMap Enlarged { get => _enlarged; set => Set(ref _enlarged, value); }
    private EnlargedMap _enlarged;

    public string LastCommand { get => _lastCommand; set => Set(ref _lastCommand, value); }
    private string _lastCommand = string.Empty;

    public string RemoteStatus { get => _remoteStatus; set => Set(ref _remoteStatus, value); }
    private string _remoteStatus = string.Empty;

    public string? OverlayHinweis { get => _overlayHinweis; set => Set(ref _overlayHinweis, value); }
    private string? _overlayHinweis;

    public bool Listening { get => _listening; set => Set(ref _listening, value); }
    private bool _listening;

    public Announcer? Announcer { get => _announcer; set => Set(ref _announcer, value); }
    private Announcer? _announcer;

    // ------------------------------------------------------------------ from the aircraft

    public AircraftState? LetzterZustand { get => _letzterZustand; private set => Set(ref _letzterZustand, value); }
    private AircraftState? _letzterZustand;

    /// <summary>Die Flugphase im Klartext.</summary>
    public string Phase => _phase.Anzeigename();

    /// <summary>Die Kennung des Bedienteils zum gewählten Checklistenpunkt; leer, wenn keins passt.</summary>
    public string AktiveZone { get => _aktiveZone; private set => Set(ref _aktiveZone, value); }
    private string _aktiveZone = string.Empty;

    public Windbild Windbild { get => _windbild; private set => Set(ref _windbild, value); }
    private Windbild _windbild;

    public Triebwerksbild Triebwerksbild { get => _triebwerksbild; private set => Set(ref _triebwerksbild, value); }
    /// <summary>
    /// Computed from an empty AircraftState with a fixed, non-adjustable propeller, so the binding
    /// has a picture before the first state.
    /// </summary>
    private Triebwerksbild _triebwerksbild = Triebwerksbildrechner.Bestimmen(new AircraftState(), false);

    public Kraftstoffbild Kraftstoffbild { get => _kraftstoffbild; private set => Set(ref _kraftstoffbild, value); }
    private Kraftstoffbild _kraftstoffbild = Kraftstoffbild.Bestimmen(new AircraftState());

    public Klappenbild Klappenbild { get => _klappenbild; private set => Set(ref _klappenbild, value); }
    private Klappenbild _klappenbild = Klappenbild.Bestimmen(new AircraftState());

    public Hoehenmesserbild Hoehenmesserbild { get => _hoehenmesserbild; private set => Set(ref _hoehenmesserbild, value); }
    private Hoehenmesserbild _hoehenmesserbild = Hoehenmesserbild.Bestimmen(new AircraftState());

    public IReadOnlyList<Lampe> Lampen { get => _lampen; private set => Set(ref _lampen, value); }
    /// <summary>
    /// Empty until the first state fills it from Schalterfeld.
    /// </summary>
    private IReadOnlyList<Lampe> _lampen = [];

    public string Altitude { get => _altitude; private set => Set(ref _altitude, value); }
    private string _altitude = Strich;

    public string Airspeed { get => _airspeed; private set => Set(ref _airspeed, value); }
    private string _airspeed = Strich;

    public string AirspeedKmh { get => _airspeedKmh; private set => Set(ref _airspeedKmh, value); }
    private string _airspeedKmh = Strich;

    /// <summary>Fahrt über Grund in kt und km/h, für die Triebwerksanzeige.</summary>
    public string GroundSpeed { get => _groundSpeed; private set => Set(ref _groundSpeed, value); }
    /// <summary>
    /// Starts empty rather than with a dash, unlike Altitude and Airspeed.
    /// </summary>
    private string _groundSpeed = string.Empty;

    public string GroundSpeedKmh { get => _groundSpeedKmh; private set => Set(ref _groundSpeedKmh, value); }
    private string _groundSpeedKmh = string.Empty;

    /// <summary>Außentemperatur mit Einheit, für die Kopfzeile der Windrose.</summary>
    public string Temperatur { get => _temperatur; private set => Set(ref _temperatur, value); }
    private string _temperatur = string.Empty;

    /// <summary>Ob der Autopilot läuft und worauf er eingestellt ist.</summary>
    public string Autopilot { get => _autopilot; private set => Set(ref _autopilot, value); }
    private string _autopilot = Strich;

    public Befund Gewichtsbefund { get => _gewichtsbefund; private set => Set(ref _gewichtsbefund, value); }
    /// <summary>
    /// A quiet finding with a dash shows until Texte replaces it on the first state.
    /// </summary>
    private Befund _gewichtsbefund = new(Stufe.Ruhig, Strich, string.Empty);

    public Befund Vereisungsbefund { get => _vereisungsbefund; private set => Set(ref _vereisungsbefund, value); }
    private Befund _vereisungsbefund = new(Stufe.Ruhig, Strich, string.Empty);

    public string Heading { get => _heading; private set => Set(ref _heading, value); }
    private string _heading = Strich;

    public string Qnh { get => _qnh; private set => Set(ref _qnh, value); }
    private string _qnh = Strich;

    public string AltimeterSet { get => _altimeterSet; private set => Set(ref _altimeterSet, value); }
    private string _altimeterSet = Strich;

    public string AltimeterNote { get => _altimeterNote; private set => Set(ref _altimeterNote, value); }
    private string _altimeterNote = string.Empty;

    public string Com1 { get => _com1; private set => Set(ref _com1, value); }
    private string _com1 = Strich;

    public string Com1Note { get => _com1Note; private set => Set(ref _com1Note, value); }
    private string _com1Note = string.Empty;

    public string Com2 { get => _com2; private set => Set(ref _com2, value); }
    private string _com2 = Strich;

    public string Transponder { get => _transponder; private set => Set(ref _transponder, value); }
    private string _transponder = Strich;

    public string Callsign { get => _callsign; private set => Set(ref _callsign, value); }
    private string _callsign = Strich;

    public string CallsignNote { get => _callsignNote; private set => Set(ref _callsignNote, value); }
    private string _callsignNote = string.Empty;

    public string RadioAdvice { get => _radioAdvice; private set => Set(ref _radioAdvice, value); }
    private string _radioAdvice = Strich;

    public string RadioAdviceNote { get => _radioAdviceNote; private set => Set(ref _radioAdviceNote, value); }
    private string _radioAdviceNote = string.Empty;

    public string Funkspruch { get => _funkspruch; private set => Set(ref _funkspruch, value); }
    private string _funkspruch = Strich;

    public string FunkspruchHinweis { get => _funkspruchHinweis; private set => Set(ref _funkspruchHinweis, value); }
    private string _funkspruchHinweis = string.Empty;

    public string Landehilfe { get => _landehilfe; private set => Set(ref _landehilfe, value); }
    private string _landehilfe = Strich;

    public string LandehilfeNote { get => _landehilfeNote; private set => Set(ref _landehilfeNote, value); }
    private string _landehilfeNote = string.Empty;

    /// <summary>Abheben, Steigen, Anflug des geladenen Musters (Geschwindigkeiten-Fenster).</summary>
    public string Musterspeedtext { get => _musterspeedtext; private set => Set(ref _musterspeedtext, value); }
    private string _musterspeedtext = string.Empty;

    /// <summary>Überziehen und Reise des Musters, als Hinweis unter den drei Zeilen.</summary>
    public string Musterspeedhinweis { get => _musterspeedhinweis; private set => Set(ref _musterspeedhinweis, value); }
    private string _musterspeedhinweis = string.Empty;

    /// <summary>Wie weit es bei stillem Triebwerk reicht und welcher Platz erreichbar ist.</summary>
    public string Gleitweitetext { get => _gleitweitetext; private set => Set(ref _gleitweitetext, value); }
    private string _gleitweitetext = string.Empty;

    /// <summary>Wann und wie zum Zielplatz der Route gesunken wird (Sinkflug-Fenster).</summary>
    public string Sinkflugtext { get => _sinkflugtext; private set => Set(ref _sinkflugtext, value); }
    private string _sinkflugtext = string.Empty;

    public string Pisteninfo { get => _pisteninfo; private set => Set(ref _pisteninfo, value); }
    private string _pisteninfo = Strich;

    public string PisteninfoNote { get => _pisteninfoNote; private set => Set(ref _pisteninfoNote, value); }
    private string _pisteninfoNote = string.Empty;

    // ------------------------------------------------------------------ writing to the simulator

    public RelayCommand QnhSetzenCommand { get; }
    public RelayCommand FunkSetzenCommand { get; }
    public RelayCommand TransponderSetzenCommand { get; }
    public RelayCommand NavSetzenCommand { get; }

    /// <summary>Was der letzte Setzen-Befehl bewirkt hat, als Satz zum Ansagen.</summary>
    public string SetzenMeldung { get => _setzenMeldung; private set => Set(ref _setzenMeldung, value); }
    private string _setzenMeldung = string.Empty;

    /// <summary>Legt die Frequenz dieser Station des gewählten Platzes auf COM 1 Standby.</summary>
    public void StationSetzen(FrequencyKind art)
    {
        var frequenz = Airports.Frequencies.FirstOrDefault(f => f.Kind == art);
        if (frequenz is null)
        {
            SetzenMeldung = Sprache.T("Der gewählte Platz hat keine solche Frequenz — nichts gesetzt.");
            return;
        }
        Schreiben(v => v.SetComStandby(frequenz.Megahertz),
            Sprache.T("{0} auf COM 1 Standby gelegt.", Mhz(frequenz.Megahertz)));
    }

    private void QnhSetzen()
    {
        // Needs a state with a positive sea level pressure. The full value is written, while the
        // sentence uses the rounded Qnh text from Texte: 1013.25 is written, but the message says
        // "1013 hPa".
        if (LetzterZustand is not { SeaLevelPressureHpa: > 0 } s)
        {
            SetzenMeldung = Sprache.T("Kein QNH verfügbar — nichts gesetzt.");
            return;
        }
        Schreiben(v => v.SetAltimeter(s.SeaLevelPressureHpa), Sprache.T("Höhenmesser auf {0} gestellt.", Qnh));
    }

    private void FunkSetzen()
    {
        // Uses the suggestion from the last Texte run, that is, the phase and frequencies at the
        // most recent state.
        if (_vorschlag is not { } vorschlag)
        {
            SetzenMeldung = Sprache.T("Kein Frequenzvorschlag — nichts gesetzt.");
            return;
        }
        Schreiben(v => v.SetComStandby(vorschlag.Frequency.Megahertz),
            Sprache.T("{0} auf COM 1 Standby gelegt.", Mhz(vorschlag.Frequency.Megahertz)));
    }

    private void NavSetzen()
    {
        // The frequency comes from Landeauskunft.ZurLandehilfe at the last state. A chosen runway
        // end without a switchable aid leaves it null.
        if (_navFrequenz is not { } frequenz)
        {
            SetzenMeldung = Sprache.T("Keine Landehilfe-Frequenz — nichts gesetzt.");
            return;
        }
        Schreiben(v => v.SetNavStandby(frequenz), Sprache.T("{0} auf NAV 1 Standby gelegt.", Mhz(frequenz)));
    }

    /// <summary>
    /// Checks CanWrite before calling the writer. Only InvalidOperationException and
    /// ArgumentException become a sentence; any other exception reaches the caller and leaves
    /// SetzenMeldung unchanged.
    /// </summary>
    private void Schreiben(Action<ISimConnection> senden, string erfolg)
    {
        if (!_verbindung.CanWrite)
        {
            SetzenMeldung = Sprache.T("Keine Verbindung zum Simulator — nichts gesetzt.");
            return;
        }
        try
        {
            senden(_verbindung);
            // Set only after the call returns, so a throwing write never reports success.
            SetzenMeldung = erfolg;
        }
        catch (Exception ex) when (ex is InvalidOperationException or ArgumentException)
        {
            SetzenMeldung = Sprache.T("Nicht gesetzt: {0}", ex.Message);
        }
    }

    // ------------------------------------------------------------------ state

    private void AufUi(Action tun)
    {
        // Skips posting at all once Dispose has run.
        if (_beendet) return;
        // BeginInvoke queues without waiting, so the connection's thread never blocks on the UI.
        // The inner check drops posts that were queued before Dispose but run after it.
        _ui.BeginInvoke(() => { if (!_beendet) tun(); });
    }

    private void ZustandUebernehmen(AircraftState s)
    {
        // Assigned first, so the airport refresh and every child below see the current state
        // through LetzterZustand.
        LetzterZustand = s;
        if (_plaetzeFaellig)
        {
            // Cleared before the refresh, so only one request goes out per Connected status.
            _plaetzeFaellig = false;
            Airports.Refresh();
        }
        if (s.Title != _titel)
        {
            _titel = s.Title;
            // The aircraft kind is worked out from the same state and handed over with its title.
            Checklist.OnAircraftChanged(s.Title, Artbestimmung.Bestimmen(s));
        }

        // The flight plan names the approach airport; with its position known it replaces the
        // height-above-ground guess as the trigger for the approach phase.
        Zielangabe? ziel = Route.ZielKennung.Length > 0 && Airports.ByIdent.TryGetValue(Route.ZielKennung, out var zielplatz)
            ? new Zielangabe(zielplatz.AltitudeMeters * Hoehenangabe.FussJeMeter,
                GeoMath.DistanceNm(s.LatitudeDegrees, s.LongitudeDegrees, zielplatz.Latitude, zielplatz.Longitude))
            : null;
        // ziel is null when the route names no target, or the target is not in Airports.ByIdent.
        // The airport height is converted from metres to feet before it goes into Zielangabe.
        var phase = _phasen.Update(s, ziel);
        if (phase != _phase)
        {
            _phase = phase;
            Raise(nameof(Phase));
            // Checklist and Ansichten hear about a phase only when it changes, not on every state.
            Checklist.OnPhaseChanged(phase);
            Ansichten.OnPhaseChanged(phase);
        }

        // The order matters. Anflug gets the route's target and planned runway before its own
        // OnStateChanged, and Texte later reads the end Anflug chose at this state.
        Checklist.OnStateChanged(s);
        Airports.OnStateChanged(s);
        Anflug.Zielplatz = Route.ZielKennung;
        Anflug.GeplanteBahn = Route.Plan.ArrivalRunway;
        Anflug.OnStateChanged(s, Airports);
        Route.OnStateChanged(s);
        foreach (var wert in Trimmrechner.Bestimmen(s))
        {
            // Each computed trim value is copied into the row for its axis.
            Trimmzeilen.First(z => z.Achse == wert.Achse).Uebernehmen(wert);
        }

        Windbild = Windbild.Bestimmen(s);
        // The third argument reads the property before it is replaced, so the previous picture's
        // manifold pressure is passed in.
        Triebwerksbild = Triebwerksbildrechner.Bestimmen(s, _propeller.Verstellbar(s), Triebwerksbild.LadedruckInHg);
        Kraftstoffbild = Kraftstoffbild.Bestimmen(s);
        Klappenbild = Klappenbild.Bestimmen(s);
        Hoehenmesserbild = Hoehenmesserbild.Bestimmen(s);
        Lampen = Schalterfeld.Bestimmen(s);

        // Runs after the phase update and the children, so the radio suggestion uses the new phase
        // and the landing aid uses the new runway choice.
        Texte(s);
        var speeds = Musterspeedrechner.Bestimmen(s);
        // With no speeds for the loaded type, both speed texts become empty, not a dash.
        Musterspeedtext = speeds is null
            ? string.Empty
            : string.Join(Environment.NewLine, Sprache.T("Abheben {0} kt", speeds.Abheben),
                Sprache.T("Steigen {0} kt", speeds.Steigen), Sprache.T("Anflug {0} kt", speeds.Anflug));
        Musterspeedhinweis = speeds is null ? string.Empty : Musterspeedrechner.Hinweis(speeds);
        // The glide range is judged against every airport in the current list.
        var gleitbild = Gleitweitenrechner.Bestimmen(s, Artbestimmung.Bestimmen(s), Airports.Airports.Select(a => a.Info).ToList());
        Gleitweitetext = gleitbild is null ? string.Empty
            : Sprache.T("Gleitweite {0} — {1}", Gleitweitenrechner.Kurzfassung(gleitbild), Gleitweitenrechner.Hinweis(gleitbild));
        // A descent is computed only when ziel exists, with the target's height in feet and its
        // distance in NM.
        var sinkflug = ziel is { } z ? Sinkflugrechner.Bestimmen(s, z.PlatzhoeheFuss, z.EntfernungNm) : null;
        Sinkflugtext = sinkflug is null ? string.Empty : $"{sinkflug.Kurzfassung} — {Sinkflugrechner.Hinweis(sinkflug, Route.ZielKennung)}";
        // Called again here because checklist handlers above may have changed the selected item.
        ZoneBestimmen();
    }

    private void Texte(AircraftState s)
    {
        var k = Sprache.Kultur;
        // N0 rounds and groups by the current language: 3456.7 ft becomes "3,457 ft" in English
        // and "3.457 ft" in German.
        Altitude = string.Format(k, "{0:N0} ft", s.AltitudeIndicatedFeet);
        Airspeed = string.Format(k, "{0:N0} kt", s.AirspeedIndicatedKnots);
        // The 000 format rounds and pads: 5.4 gives "005", 359.6 gives "360".
        Heading = string.Format(k, "{0:000}°", s.HeadingMagneticDegrees);
        AirspeedKmh = Fahrtangabe.InKmh(s.AirspeedIndicatedKnots);
        GroundSpeed = string.Format(k, "{0:N0} kt", s.GroundSpeedKnots);
        GroundSpeedKmh = Fahrtangabe.InKmh(s.GroundSpeedKnots);
        Temperatur = string.Format(k, "{0:N0} °C", s.OutsideTemperatureCelsius);

        Autopilot = s.AutopilotMaster
            ? Sprache.T("Autopilot an · Höhe {0:N0} ft · Kurs {1:000}°", s.AutopilotAltitudeTargetFeet, s.AutopilotHeadingTargetDegrees)
            : Sprache.T("Autopilot aus");
        Gewichtsbefund = Gewichtspruefung.Pruefen(s)
            ?? new Befund(Stufe.Ruhig, Sprache.T("kein Gewicht gemeldet"), Sprache.T("Der Simulator meldet kein Gesamt- oder Höchstgewicht."));
        Vereisungsbefund = Vereisungspruefung.Pruefen(s)
            ?? new Befund(Stufe.Ruhig, Sprache.T("am Boden"), Sprache.T("Am Boden wird nicht auf Vereisung geprüft."));

        // Zero or less counts as not reported and shows the dash.
        Qnh = s.SeaLevelPressureHpa > 0 ? string.Format(k, "{0:0} hPa", s.SeaLevelPressureHpa) : Strich;
        AltimeterSet = s.AltimeterSettingHpa > 0 ? string.Format(k, "{0:0} hPa", s.AltimeterSettingHpa) : Strich;
        // No note when either value is missing. Within 0.5 hPa counts as matching; otherwise the
        // error in feet is shown without its sign.
        AltimeterNote = Qnh == Strich || AltimeterSet == Strich
            ? string.Empty
            : Math.Abs(s.AltimeterErrorHpa) < 0.5
                ? Sprache.T("Stimmt mit dem QNH {0} überein.", Qnh)
                : Sprache.T("QNH ist {0} — die Anzeige liegt etwa {1:N0} ft daneben.", Qnh, Math.Abs(s.AltimeterErrorFeet));

        // The standby line always appears, with a dash inside it when no standby frequency is
        // reported.
        Com1 = s.Com1ActiveMhz > 0 ? Mhz(s.Com1ActiveMhz) : Strich;
        Com1Note = Sprache.T("Standby {0}", s.Com1StandbyMhz > 0 ? Mhz(s.Com1StandbyMhz) : Strich);
        Com2 = s.Com2ActiveMhz > 0 ? Mhz(s.Com2ActiveMhz) : Strich;
        Transponder = s.TransponderCode.Length > 0 ? s.TransponderCode : Strich;

        // Trimmed, so a registration made only of spaces counts as unset.
        var kennzeichen = s.Registration.Trim();
        Callsign = kennzeichen.Length > 0 ? kennzeichen : Strich;
        // Spells the full registration and its short form, which Phonetics.Short derives.
        CallsignNote = kennzeichen.Length > 0
            ? Sprache.T("{0} · kurz {1}", Phonetics.Spell(kennzeichen), Phonetics.Spell(Phonetics.Short(kennzeichen)))
            : Sprache.T("Im Sim ist kein Kennzeichen gesetzt.");

        // The list is copied with ToList. The result is kept in _vorschlag for FunkSetzen.
        _vorschlag = RadioAdvisor.Recommend(_phase, Airports.Frequencies.ToList());
        RadioAdvice = _vorschlag is { } v ? Mhz(v.Frequency.Megahertz) : Strich;
        // The Trim removes the leading space left when KindLabel is empty.
        RadioAdviceNote = _vorschlag is { } r
            ? $"{r.Frequency.KindLabel} {r.Frequency.Name} · {Sprache.T(r.Reason)}".Trim()
            : Sprache.T("Für diese Flugphase liegt kein Frequenzvorschlag vor.");

        var detail = Airports.Detail;
        // Uses the airport name, or its ident if the name is empty, or an empty string when no
        // detail is loaded.
        var platz = detail is null ? string.Empty : detail.Name.Length > 0 ? detail.Name : detail.Ident;
        // No transmission text is built without a frequency suggestion.
        var spruch = _vorschlag is null
            ? null
            : Funksprueche.Bauen(_phase, _vorschlag.Frequency.Kind, platz, kennzeichen, s.AtcModel);
        Funkspruch = spruch?.Wortlaut ?? Strich;
        FunkspruchHinweis = spruch?.Hinweis
            ?? Sprache.T("Ein Spruch erscheint, sobald ein Platz mit Frequenzen gewählt und ein Kennzeichen gesetzt ist.");

        var ende = Anflug.GewaehltesEnde;
        // Without a chosen runway end, the runway is null and the end counts as primary.
        var (piste, primaer) = (ende?.Piste, ende?.Primaer ?? true);
        var hilfe = Landeauskunft.ZurLandehilfe(piste, primaer, s);
        Landehilfe = hilfe.Frequenztext;
        LandehilfeNote = hilfe.Text;
        // Saved so NavSetzen writes exactly the frequency shown here.
        _navFrequenz = hilfe.FrequenzZumSchalten;
        var bahn = Landeauskunft.ZurPiste(piste, primaer, s);
        Pisteninfo = bahn.Wert;
        PisteninfoNote = bahn.Hinweis;
    }

    private void ZoneBestimmen()
        => AktiveZone = Checklist.SelectedItem is { } punkt ? Zonenfinder.Kennung(punkt.Label) : string.Empty;

    /// <summary>
    /// Always three decimals in the current culture: 118.1 becomes "118.100", or "118,100" in
    /// German.
    /// </summary>
    private static string Mhz(double megahertz) => string.Format(Sprache.Kultur, "{0:0.000}", megahertz);

    public void Dispose()
    {
        // Set first, so posts still waiting in the dispatcher queue do nothing after the
        // connection is gone.
        _beendet = true;
        _verbindung.Stop();
        _verbindung.Dispose();
        Route.Dispose();
    }
}

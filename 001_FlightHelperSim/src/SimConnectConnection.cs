/*
 * Keeps a background thread that opens SimConnect and retries every three seconds while the
 * simulator cannot be reached. It turns the library's callbacks into AircraftState snapshots,
 * airport lists and airport details for other threads. Callers on any thread only enqueue actions
 * into _pendingRequests, and the connection thread runs them before each wait, so requests and
 * sent events reach SimConnect from that thread. Data blocks arrive at their own rates and are
 * cached in fields; each AircraftState block is merged with the latest cached blocks. Airport
 * detail is collected over many facility callbacks, published at the end marker, and published
 * again for each ILS answer that fills in a runway end.
 */
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using FlightHelper.Core.Model;
using FlightHelper.Core.Nav;
using FlightHelper.Core.Sim;
using Microsoft.FlightSimulator.SimConnect;

namespace FlightHelper.Sim;

/// <summary>
/// Hält die Verbindung zum laufenden Simulator. Die Bibliothek verlangt, dass alle Aufrufe
/// an SimConnect aus ein und demselben Thread kommen; darum arbeitet diese Klasse in einem
/// eigenen Thread und reicht nur fertige Zustände nach außen.
/// </summary>
public sealed class SimConnectConnection : ISimConnection
{
    private const string ClientName = "MSFS24 Flight Helper";
    /// <summary>
    /// Pause between failed open attempts, and after an unexpected error, before the loop tries
    /// again; a cancel during the pause ends the loop at once.
    /// </summary>
    private static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(3);
    private const uint FrameInterval = 5; // jedes fünfte Bild

    /// <summary>
    /// Handed to the SimConnect constructor, which signals it when messages are waiting; Stop also
    /// sets it so the 250 ms wait in Run returns early.
    /// </summary>
    private readonly EventWaitHandle _signal = new(false, EventResetMode.AutoReset);
    /// <summary>
    /// Guards only _status, which is read by Status from any thread and written by SetStatus.
    /// </summary>
    private readonly object _gate = new();
    /// <summary>
    /// Work handed over from other threads; the connection thread drains it in order before each
    /// wait, so the actions run against the live handle on that thread.
    /// </summary>
    private readonly ConcurrentQueue<Action<Microsoft.FlightSimulator.SimConnect.SimConnect>> _pendingRequests = new();
    /// <summary>
    /// Collects airports across several list packets until the last one arrives; it is cleared when
    /// a new list request runs and after publishing.
    /// </summary>
    private readonly List<AirportInfo> _airportBuffer = [];
    private readonly List<RunwayInfo> _runwayBuffer = [];
    private readonly List<FrequencyInfo> _frequencyBuffer = [];
    /// <summary>
    /// Airport record from the current detail request; while it is null, OnRecvFacilityDataEnd
    /// publishes nothing.
    /// </summary>
    private AirportFacility? _pendingAirport;
    private AirportDetail? _letzteDetails;
    /// <summary>
    /// Runways of the last published detail. ILS answers replace entries by index, so positions
    /// must stay stable until the next detail request resets the list.
    /// </summary>
    private List<RunwayInfo> _pisten = [];
    /// <summary>
    /// Maps each outstanding ILS request id to the runway index, the runway end and the ILS ident
    /// it was asked for.
    /// </summary>
    private readonly Dictionary<uint, (int Pistenindex, bool Primaer, string Kennung)> _ilsAnfragen = [];
    /// <summary>
    /// Source of request ids for ILS lookups; each lookup takes the next value, so ids stay unique
    /// while they are outstanding.
    /// </summary>
    private uint _naechsteIlsNummer = 1000;

    private Microsoft.FlightSimulator.SimConnect.SimConnect? _sim;
    private Thread? _thread;
    private CancellationTokenSource? _cts;
    private SimConnectionStatus _status = SimConnectionStatus.Disconnected;
    private MusterwerteBlock? _musterwerte;
    private ZusatzwerteBlock? _zusatzwerte;
    private TrimmwerteBlock? _trimmwerte;
    private KartenwerteBlock? _kartenwerte;
    private NavwerteBlock? _navwerte;
    private SteuerwerteBlock? _steuerwerte;
    private LeistungswerteBlock? _leistungswerte;
    private LadedruckwerteBlock? _ladedruckwerte;
    private TankwerteBlock? _tankwerte;

    /// <summary>Fuß je Meter.</summary>
    private const double FussJeMeter = FlightHelper.Core.Flight.Hoehenangabe.FussJeMeter;
    /// <summary>Meter je Seemeile.</summary>
    private const double MetersPerNauticalMile = 1852.0;

    /// <summary>
    /// Status is read under the lock because SetStatus runs on both the connection thread and
    /// callers of Start and Stop.
    /// </summary>
    public SimConnectionStatus Status { get { lock (_gate) return _status; } }

    public string? LastError { get; private set; }

    public AircraftState? CurrentState { get; private set; }

    public event EventHandler<SimConnectionStatus>? StatusChanged;

    public event EventHandler<AircraftState>? StateChanged;

    public event EventHandler<IReadOnlyList<AirportInfo>>? AirportsReceived;

    public event EventHandler<AirportDetail>? AirportDetailReceived;

    public void RequestNearbyAirports()
    {
        // The buffer is cleared on the connection thread, just before the request, so a list still
        // arriving from an earlier request does not mix with the new one.
        _pendingRequests.Enqueue(sim =>
        {
            _airportBuffer.Clear();
            sim.RequestFacilitiesList(SIMCONNECT_FACILITY_LIST_TYPE.AIRPORT, FacilityRequest.AirportList);
        });
    }

    public void RequestAirportDetail(string icao, string region)
    {
        // Resets all detail and ILS state before asking again, so late ILS answers for a previous
        // airport no longer find their id in _ilsAnfragen and are dropped.
        _pendingRequests.Enqueue(sim =>
        {
            _runwayBuffer.Clear();
            _frequencyBuffer.Clear();
            _pendingAirport = null;
            _ilsAnfragen.Clear();
            _letzteDetails = null;
            _pisten = [];
            sim.RequestFacilityData(FacilityDefinition.Airport, FacilityRequest.AirportDetail, icao, region);
        });
    }

    public void Start()
    {
        // A second Start while the thread exists does nothing; Stop clears _thread, so Start can
        // be called again after it.
        if (_thread is not null) return;
        _cts = new CancellationTokenSource();
        SetStatus(SimConnectionStatus.Connecting);
        // Status is set to Connecting before the thread starts, so listeners see it before any
        // Connected or Failed from the loop.
        _thread = new Thread(() => Run(_cts.Token)) { IsBackground = true, Name = "SimConnect" };
        _thread.Start();
    }

    public void Stop()
    {
        // Cancelling alone would leave Run blocked for up to 250 ms; setting the signal wakes it,
        // and the join waits at most two seconds.
        _cts?.Cancel();
        _signal.Set();
        _thread?.Join(TimeSpan.FromSeconds(2));
        _thread = null;
        CloseSim();
        SetStatus(SimConnectionStatus.Disconnected);
    }

    /// <summary>
    /// The connection loop. The outer loop repeats until cancelled: it opens the handle if there is
    /// none, runs queued work, then waits up to 250 ms for the signal and lets SimConnect dispatch
    /// the waiting messages to the OnRecv handlers on this thread.
    /// </summary>
    private void Run(CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            // While no handle exists, TryOpen is retried every RetryDelay; a cancel during the
            // wait breaks out and reaches the final CloseSim.
            if (_sim is null && !TryOpen())
            {
                if (token.WaitHandle.WaitOne(RetryDelay)) break;
                continue;
            }

            try
            {
                while (_sim is not null && _pendingRequests.TryDequeue(out var abfrage)) abfrage(_sim);
                // The 250 ms timeout makes queued requests run even when the simulator sends
                // nothing; without it, a request would wait for the next incoming message.
                if (_signal.WaitOne(TimeSpan.FromMilliseconds(250))) _sim?.ReceiveMessage();
            }
            catch (COMException ex)
            {
                LastError = ex.Message;
                CloseSim();
                SetStatus(SimConnectionStatus.Connecting);
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                CloseSim();
                SetStatus(SimConnectionStatus.Failed);
                if (token.WaitHandle.WaitOne(RetryDelay)) break;
                SetStatus(SimConnectionStatus.Connecting);
            }
        }
        CloseSim();
    }

    /// <summary>
    /// Creates the handle, hooks the callbacks, registers all data and facility layouts and the
    /// sent events, then starts every data subscription. The handle is stored in _sim only after
    /// all of this succeeds, so a half-set-up handle is never used by Run.
    /// </summary>
    private bool TryOpen()
    {
        try
        {
            // Passing _signal lets the library wake the Run loop when messages are waiting.
            var sim = new Microsoft.FlightSimulator.SimConnect.SimConnect(ClientName, IntPtr.Zero, 0, _signal, 0);

            sim.OnRecvOpen += OnRecvOpen;
            sim.OnRecvQuit += OnRecvQuit;
            sim.OnRecvException += OnRecvException;
            sim.OnRecvSimobjectData += OnRecvSimobjectData;
            sim.OnRecvAirportList += OnRecvAirportList;
            sim.OnRecvFacilityData += OnRecvFacilityData;
            sim.OnRecvFacilityDataEnd += OnRecvFacilityDataEnd;

            // Layouts have to be registered before the RequestDataOnSimObject calls below, because
            // each request names a definition.
            SimVarLayout.Register(sim);
            SimVarLayout.RegisterMusterwerte(sim);
            SimVarLayout.RegisterZusatzwerte(sim);
            SimVarLayout.RegisterTrimmwerte(sim);
            SimVarLayout.RegisterKartenwerte(sim);
            SimVarLayout.RegisterNavwerte(sim);
            SimVarLayout.RegisterSteuerwerte(sim);
            SimVarLayout.RegisterLeistungswerte(sim);
            SimVarLayout.RegisterLadedruckwerte(sim);
            SimVarLayout.RegisterTankwerte(sim);
            FacilityDefinitions.Register(sim);
            SendeereignisseAnmelden(sim);
            // Fast-changing values come every few simulator frames, paced by FrameInterval; slower
            // blocks below come once a second.
            sim.RequestDataOnSimObject(DataRequest.AircraftState, DataDefinition.AircraftState,
                Microsoft.FlightSimulator.SimConnect.SimConnect.SIMCONNECT_OBJECT_ID_USER,
                SIMCONNECT_PERIOD.SIM_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, FrameInterval, 0);
            // With the CHANGED flag the aircraft-type block is sent only when its values change,
            // so _musterwerte keeps the last copy in between.
            sim.RequestDataOnSimObject(DataRequest.Musterwerte, DataDefinition.Musterwerte,
                Microsoft.FlightSimulator.SimConnect.SimConnect.SIMCONNECT_OBJECT_ID_USER,
                SIMCONNECT_PERIOD.SECOND, SIMCONNECT_DATA_REQUEST_FLAG.CHANGED, 0, 0, 0);
            sim.RequestDataOnSimObject(DataRequest.Zusatzwerte, DataDefinition.Zusatzwerte,
                Microsoft.FlightSimulator.SimConnect.SimConnect.SIMCONNECT_OBJECT_ID_USER,
                SIMCONNECT_PERIOD.SECOND, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
            sim.RequestDataOnSimObject(DataRequest.Kartenwerte, DataDefinition.Kartenwerte,
                Microsoft.FlightSimulator.SimConnect.SimConnect.SIMCONNECT_OBJECT_ID_USER,
                SIMCONNECT_PERIOD.SECOND, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
            sim.RequestDataOnSimObject(DataRequest.Navwerte, DataDefinition.Navwerte,
                Microsoft.FlightSimulator.SimConnect.SimConnect.SIMCONNECT_OBJECT_ID_USER,
                SIMCONNECT_PERIOD.SECOND, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, 0, 0);
            sim.RequestDataOnSimObject(DataRequest.Steuerwerte, DataDefinition.Steuerwerte,
                Microsoft.FlightSimulator.SimConnect.SimConnect.SIMCONNECT_OBJECT_ID_USER,
                SIMCONNECT_PERIOD.SIM_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, FrameInterval, 0);
            sim.RequestDataOnSimObject(DataRequest.Leistungswerte, DataDefinition.Leistungswerte,
                Microsoft.FlightSimulator.SimConnect.SimConnect.SIMCONNECT_OBJECT_ID_USER,
                SIMCONNECT_PERIOD.SIM_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, FrameInterval, 0);
            sim.RequestDataOnSimObject(DataRequest.Ladedruckwerte, DataDefinition.Ladedruckwerte,
                Microsoft.FlightSimulator.SimConnect.SimConnect.SIMCONNECT_OBJECT_ID_USER,
                SIMCONNECT_PERIOD.SIM_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, FrameInterval, 0);
            sim.RequestDataOnSimObject(DataRequest.Tankwerte, DataDefinition.Tankwerte,
                Microsoft.FlightSimulator.SimConnect.SimConnect.SIMCONNECT_OBJECT_ID_USER,
                SIMCONNECT_PERIOD.SECOND, SIMCONNECT_DATA_REQUEST_FLAG.CHANGED, 0, 0, 0);
            sim.RequestDataOnSimObject(DataRequest.Trimmwerte, DataDefinition.Trimmwerte,
                Microsoft.FlightSimulator.SimConnect.SimConnect.SIMCONNECT_OBJECT_ID_USER,
                SIMCONNECT_PERIOD.SIM_FRAME, SIMCONNECT_DATA_REQUEST_FLAG.DEFAULT, 0, FrameInterval, 0);
            _sim = sim;
            return true;
        }
        catch (COMException) { return false; }
        catch (Exception ex)
        {
            LastError = ex.Message;
            SetStatus(SimConnectionStatus.Failed);
            return false;
        }
    }

    /// <summary>
    /// Connected is set only when the simulator confirms the open, not when the handle is created;
    /// a successful open also clears the last error.
    /// </summary>
    private void OnRecvOpen(Microsoft.FlightSimulator.SimConnect.SimConnect sender, SIMCONNECT_RECV_OPEN data)
    {
        LastError = null;
        SetStatus(SimConnectionStatus.Connected);
    }

    /// <summary>
    /// When the simulator quits, the handle is dropped and the Run loop reopens it every RetryDelay
    /// until the simulator is back.
    /// </summary>
    private void OnRecvQuit(Microsoft.FlightSimulator.SimConnect.SimConnect sender, SIMCONNECT_RECV data)
    {
        CloseSim();
        SetStatus(SimConnectionStatus.Connecting);
    }

    private void OnRecvException(Microsoft.FlightSimulator.SimConnect.SimConnect sender, SIMCONNECT_RECV_EXCEPTION data)
    {
        // Only records the error text; the connection stays open and no request is retried.
        LastError = $"SimConnect-Ausnahme {(SIMCONNECT_EXCEPTION)data.dwException} (Index {data.dwIndex})";
    }

    /// <summary>
    /// Routes each data packet by its request id. Only the AircraftState block produces a snapshot
    /// and an event; the other blocks only refresh their cache field and are merged into the next
    /// snapshot.
    /// </summary>
    private void OnRecvSimobjectData(Microsoft.FlightSimulator.SimConnect.SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA data)
    {
        // Empty packets and packets whose first element is not the expected block type are
        // ignored, so the cached value stays as it was.
        if (data.dwData.Length == 0) return;
        switch (data.dwRequestID)
        {
            case (uint)DataRequest.AircraftState:
                if (data.dwData[0] is not SimVarBlock sim) return;
                var state = Map(sim);
                CurrentState = state;
                StateChanged?.Invoke(this, state);
                break;
            case (uint)DataRequest.Musterwerte:
                if (data.dwData[0] is MusterwerteBlock muster) _musterwerte = muster;
                break;
            case (uint)DataRequest.Zusatzwerte:
                if (data.dwData[0] is ZusatzwerteBlock zusatz) _zusatzwerte = zusatz;
                break;
            case (uint)DataRequest.Trimmwerte:
                if (data.dwData[0] is TrimmwerteBlock trimm) _trimmwerte = trimm;
                break;
            case (uint)DataRequest.Kartenwerte:
                if (data.dwData[0] is KartenwerteBlock karten) _kartenwerte = karten;
                break;
            case (uint)DataRequest.Navwerte:
                if (data.dwData[0] is NavwerteBlock nav) _navwerte = nav;
                break;
            case (uint)DataRequest.Steuerwerte:
                if (data.dwData[0] is SteuerwerteBlock steuer) _steuerwerte = steuer;
                break;
            case (uint)DataRequest.Leistungswerte:
                if (data.dwData[0] is LeistungswerteBlock leistung) _leistungswerte = leistung;
                break;
            case (uint)DataRequest.Ladedruckwerte:
                if (data.dwData[0] is LadedruckwerteBlock ladedruck) _ladedruckwerte = ladedruck;
                break;
            case (uint)DataRequest.Tankwerte:
                if (data.dwData[0] is TankwerteBlock tank) _tankwerte = tank;
                break;
        }
    }

    /// <summary>
    /// Airport lists can come in several packets. Each packet is appended, and only the packet with
    /// dwEntryNumber + 1 == dwOutOf publishes; for example with dwOutOf 3, packets 0 and 1 return
    /// early and packet 2 raises the event.
    /// </summary>
    private void OnRecvAirportList(Microsoft.FlightSimulator.SimConnect.SimConnect sender, SIMCONNECT_RECV_AIRPORT_LIST data)
    {
        foreach (var eintrag in data.rgData)
        {
            if (eintrag is not SIMCONNECT_DATA_FACILITY_AIRPORT platz) continue;
            _airportBuffer.Add(new AirportInfo(
                (platz.Ident ?? string.Empty).Trim(),
                (platz.Region ?? string.Empty).Trim(),
                platz.Latitude, platz.Longitude, platz.Altitude));
        }
        if (data.dwEntryNumber + 1 < data.dwOutOf) return;
        // A copy is handed out because the buffer is cleared right after and reused for the next
        // list.
        AirportsReceived?.Invoke(this, _airportBuffer.ToList());
        _airportBuffer.Clear();
    }

    /// <summary>
    /// Facility answers come one record per callback; airport, runway and frequency records from a
    /// detail request fill the pending fields, and VOR-typed records are taken as ILS answers keyed
    /// by their request id.
    /// </summary>
    private void OnRecvFacilityData(Microsoft.FlightSimulator.SimConnect.SimConnect sender, SIMCONNECT_RECV_FACILITY_DATA data)
    {
        switch ((SIMCONNECT_FACILITY_DATA_TYPE)data.Type)
        {
            case SIMCONNECT_FACILITY_DATA_TYPE.AIRPORT:
                if (data.Data.FirstOrDefault() is AirportFacility platz) _pendingAirport = platz;
                break;
            case SIMCONNECT_FACILITY_DATA_TYPE.RUNWAY:
                if (data.Data.FirstOrDefault() is RunwayFacility piste)
                    _runwayBuffer.Add(new RunwayInfo(
                        RunwayNaming.Format(piste.PrimaryNumber, piste.PrimaryDesignator),
                        RunwayNaming.Format(piste.SecondaryNumber, piste.SecondaryDesignator),
                        piste.HeadingTrue, piste.LengthMeters, piste.WidthMeters,
                        piste.Latitude, piste.Longitude, piste.AltitudeMeters)
                    {
                        PatternAltitudeFeet = piste.PatternAltitudeMeters * FussJeMeter,
                        EdgeLights = piste.EdgeLights,
                        CenterLights = piste.CenterLights,
                        PrimaryClosed = piste.PrimaryClosed != 0,
                        SecondaryClosed = piste.SecondaryClosed != 0,
                        PrimaryLanding = piste.PrimaryLanding != 0,
                        SecondaryLanding = piste.SecondaryLanding != 0,
                        PrimaryIlsIcao = Sauber(piste.PrimaryIlsIcao),
                        PrimaryIlsRegion = Sauber(piste.PrimaryIlsRegion),
                        SecondaryIlsIcao = Sauber(piste.SecondaryIlsIcao),
                        SecondaryIlsRegion = Sauber(piste.SecondaryIlsRegion),
                    });
                break;
            case SIMCONNECT_FACILITY_DATA_TYPE.FREQUENCY:
                if (data.Data.FirstOrDefault() is FrequencyFacility frequenz)
                    _frequencyBuffer.Add(new FrequencyInfo(
                        (FrequencyKind)frequenz.Type,
                        frequenz.FrequencyHz / 1_000_000.0,
                        (frequenz.Name ?? string.Empty).Trim()));
                break;
            case SIMCONNECT_FACILITY_DATA_TYPE.VOR:
                if (data.Data.FirstOrDefault() is IlsFacility ils)
                    LandehilfeUebernehmen(data.UserRequestId, ils);
                break;
        }
    }

    /// <summary>
    /// Strips spaces and trailing NUL characters from fixed-length strings, and turns null into an
    /// empty string.
    /// </summary>
    private static string Sauber(string wert) => (wert ?? string.Empty).Trim('\0', ' ');

    /// <summary>
    /// Publishes the airport detail once all records of the detail request are in. End markers of
    /// other requests, including ILS lookups, and ends without an airport record are ignored.
    /// </summary>
    private void OnRecvFacilityDataEnd(Microsoft.FlightSimulator.SimConnect.SimConnect sender, SIMCONNECT_RECV_FACILITY_DATA_END data)
    {
        if (data.RequestId != (uint)FacilityRequest.AirportDetail || _pendingAirport is null) return;
        // Runways without a primary name and frequencies of 0 MHz are left out of the published
        // detail.
        _pisten = _runwayBuffer.Where(r => r.PrimaryName.Length > 0).ToList();
        _letzteDetails = new AirportDetail(
            Sauber(_pendingAirport.Value.Icao),
            Sauber(_pendingAirport.Value.Name), _pisten.ToList(),
            _frequencyBuffer.Where(f => f.Megahertz > 0).ToList());
        _pendingAirport = null;
        _runwayBuffer.Clear();
        _frequencyBuffer.Clear();
        // The detail is published first without ILS data; ILS lookups start only afterwards and
        // each answer publishes the detail again.
        AirportDetailReceived?.Invoke(this, _letzteDetails);
        LandehilfenAnfragen();
    }

    /// <summary>
    /// Fragt die Landehilfen jeder Pistenseite einzeln ab. Die Kennung steht bereits in der
    /// Pistenauskunft; die Frequenz und der Kurs kommen erst aus dieser Antwort.
    /// </summary>
    private void LandehilfenAnfragen()
    {
        // Reads the handle once into a local, so every lookup in this pass uses the same handle;
        // with no connection no lookups are made.
        var sim = _sim;
        if (sim is null) return;
        _ilsAnfragen.Clear();
        for (var i = 0; i < _pisten.Count; i++)
        {
            Fragen(i, true);
            Fragen(i, false);
        }

        // Starts one lookup for one runway end, keyed by a fresh id. Ends without an ILS ident are
        // skipped, and if the request throws, its id is removed again so no answer is waited for.
        void Fragen(int index, bool primaer)
        {
            var piste = _pisten[index];
            var kennung = piste.IlsIcaoOf(primaer);
            if (kennung.Length == 0) return;
            var landehilfeRegion = primaer ? piste.PrimaryIlsRegion : piste.SecondaryIlsRegion;
            var nummer = _naechsteIlsNummer++;
            _ilsAnfragen[nummer] = (index, primaer, kennung);
            try { sim.RequestFacilityData(FacilityDefinition.Ils, (FacilityRequest)nummer, kennung, landehilfeRegion); }
            catch (Exception ex) { LastError = $"Landehilfe {kennung}: {ex.Message}"; _ilsAnfragen.Remove(nummer); }
        }
    }

    /// <summary>
    /// Übernimmt eine eingetroffene Landehilfe in die Pistenauskunft. Bezieht sich die Antwort
    /// nicht auf eine gerade stehende Anfrage, geschieht nichts.
    /// </summary>
    private void LandehilfeUebernehmen(uint anfrage, IlsFacility ils)
    {
        // Each id is used at most once: it is removed before any other check, so a repeated or
        // late answer does nothing.
        if (!_ilsAnfragen.TryGetValue(anfrage, out var anfrageDaten)) return;
        _ilsAnfragen.Remove(anfrage);
        // The index check guards against a runway list that has been replaced or emptied since the
        // lookup was started.
        if (_letzteDetails is null || anfrageDaten.Pistenindex >= _pisten.Count) return;

        var piste = _pisten[anfrageDaten.Pistenindex];
        // The runway end's true heading is passed so AlsLandehilfe can work out the localizer
        // course when the simulator gives it as magnetic.
        var landehilfe = AlsLandehilfe(ils, anfrageDaten.Kennung, piste.HeadingOf(anfrageDaten.Primaer));
        if (landehilfe is null) return;
        _pisten[anfrageDaten.Pistenindex] = anfrageDaten.Primaer
            ? piste with { PrimaryIls = landehilfe }
            : piste with { SecondaryIls = landehilfe };
        // The detail record is rebuilt from a copy of the runway list, so a copy already handed to
        // listeners is not changed by later updates.
        _letzteDetails = _letzteDetails with { Runways = _pisten.ToList() };
        AirportDetailReceived?.Invoke(this, _letzteDetails);
    }

    /// <summary>
    /// Wandelt eine Landehilfe aus MSFS in den Geräteteil. Der Grundkurs steht in MSFS je nach
    /// Kennzeichnung gegen geographisch oder magnetisch Nord; das Gerät rechnet beide Weisen
    /// gemeinsam um und braucht daher den Kurs der Piste.
    /// </summary>
    private static Landehilfe? AlsLandehilfe(IlsFacility ils, string kennung, double pistenrichtungWahr)
    {
        // Answers outside the 108–118 MHz band yield null, and the runway end keeps no ILS.
        double frequenzMhz = ils.FrequencyHz / 1_000_000.0;
        if (frequenzMhz is < 108 or > 118) return null;
        // True-referenced courses are only normalized; otherwise the course is converted to true
        // using the runway heading and the facility's magnetic variation.
        double landekursWahr = ils.IsTrueReferenced != 0
            ? Landekurs.Normalisieren(ils.Localizer)
            : Landekurs.Wahr(ils.Localizer, pistenrichtungWahr, ils.MagVar);
        // Category values outside 0–9 fall back to Keins instead of being cast unchecked.
        var systemart = ils.LandingSystemCategory is >= 0 and <= 9
            ? (Landesystemart)ils.LandingSystemCategory
            : Landesystemart.Keins;
        return new Landehilfe(
            kennung, Sauber(ils.Name), frequenzMhz,
            landekursWahr, Landekurs.Missweisend(landekursWahr, ils.MagVar),
            ils.GlideSlope, ils.HasGlideSlope != 0 && ils.GlideSlope > 0,
            ils.IsDme != 0, ils.HasBackCourse != 0, systemart);
    }

    /// <summary>
    /// Builds a snapshot from the per-frame block plus the cached blocks. Any block not received
    /// yet, or cleared on disconnect, contributes 0 or false through the null fallbacks.
    /// </summary>
    private AircraftState Map(SimVarBlock b) => new()
    {
        Timestamp = DateTimeOffset.Now,
        StallSpeedLandingKnots = _musterwerte?.Vs0 ?? 0,
        StallSpeedCleanKnots = _musterwerte?.Vs1 ?? 0,
        DesignCruiseSpeedKnots = _musterwerte?.Vc ?? 0,
        DesignTakeoffSpeedKnots = _musterwerte?.Takeoff ?? 0,
        DesignClimbSpeedKnots = _musterwerte?.Climb ?? 0,
        MaxEngineRpm = _musterwerte?.MaxRpm ?? 0,
        TotalWeightPounds = _zusatzwerte?.Gesamtgewicht ?? 0,
        MaxGrossWeightPounds = _zusatzwerte?.Hoechstgewicht ?? 0,
        InCloud = (_zusatzwerte?.InWolke ?? 0) > 0.5,
        PrecipitationState = (int)Math.Round(_zusatzwerte?.Niederschlag ?? 0),
        StructuralIcePercent = _zusatzwerte?.Eisansatz ?? 0,
        AileronTrimPercent = _trimmwerte?.Querruder ?? 0,
        RudderTrimPercent = _trimmwerte?.Seitenruder ?? 0,
        ElevatorTrimUpLimitDegrees = _trimmwerte?.HoehenGrenzeOben ?? 0,
        ElevatorTrimDownLimitDegrees = _trimmwerte?.HoehenGrenzeUnten ?? 0,
        MagneticVariationDegrees = _kartenwerte?.Missweisung ?? 0,
        Nav1ActiveMhz = _navwerte?.Nav1Aktiv ?? 0,
        Nav1StandbyMhz = _navwerte?.Nav1Standby ?? 0,
        Nav2ActiveMhz = _navwerte?.Nav2Aktiv ?? 0,
        Nav1HasSignal = (_navwerte?.HatSignal ?? 0) > 0.5,
        Nav1HasLocalizer = (_navwerte?.HatLandekurs ?? 0) > 0.5,
        Nav1HasGlideSlope = (_navwerte?.HatGleitweg ?? 0) > 0.5,
        Nav1Cdi = _navwerte?.Kursnadel ?? 0,
        Nav1Gsi = _navwerte?.Gleitwegnadel ?? 0,
        BrakeLeftPercent = _steuerwerte?.BremseLinks ?? 0,
        BrakeRightPercent = _steuerwerte?.BremseRechts ?? 0,
        SpoilersPercent = _steuerwerte?.Stoerklappen ?? 0,
        PropellerPercent = _steuerwerte?.Propeller ?? 0,
        FuelPumpOn = (_steuerwerte?.Kraftstoffpumpe ?? 0) > 0.5,
        Title = (b.Title ?? string.Empty).Trim(),
        Registration = (b.AtcId ?? string.Empty).Trim(),
        AtcModel = (b.AtcModel ?? string.Empty).Trim(),
        Category = (b.Category ?? string.Empty).Trim(),
        EngineType = (int)Math.Round(b.EngineType),
        EngineCount = (int)Math.Round(b.EngineCount),
        AltitudeIndicatedFeet = b.AltitudeIndicated,
        AltitudeAglFeet = b.AltitudeAgl,
        AirspeedIndicatedKnots = b.AirspeedIndicated,
        GroundSpeedKnots = b.GroundSpeed,
        VerticalSpeedFpm = b.VerticalSpeed,
        HeadingMagneticDegrees = b.HeadingMagnetic,
        LatitudeDegrees = b.Latitude,
        LongitudeDegrees = b.Longitude,
        OnGround = b.OnGround != 0,
        EngineRunning = b.EngineCombustion != 0,
        EngineRpm = b.EngineRpm,
        TurbineN1Percent = _leistungswerte?.N1 ?? 0,
        ManifoldPressureInHg = _ladedruckwerte?.Ladedruck ?? 0,
        FuelTotalGallons = b.FuelTotalGallons,
        FuelCapacityGallons = _tankwerte?.Fassungsvermoegen ?? 0,
        FuelFlowGph = b.FuelFlowGph,
        FlapsHandleIndex = (int)Math.Round(b.FlapsHandleIndex),
        FlapsNumHandlePositions = (int)Math.Round(b.FlapsNumHandlePositions),
        GearPositionPercent = b.GearPercent,
        ParkingBrakeOn = b.ParkingBrake != 0,
        ElevatorTrimDegrees = b.ElevatorTrimDegrees,
        AutopilotMaster = b.AutopilotMaster != 0,
        AutopilotAltitudeTargetFeet = b.AutopilotAltitude,
        AutopilotHeadingTargetDegrees = b.AutopilotHeading,
        StallWarning = b.StallWarning != 0,
        OverspeedWarning = b.OverspeedWarning != 0,
        WindSpeedKnots = b.WindSpeed,
        WindDirectionDegrees = b.WindDirection,
        OutsideTemperatureCelsius = b.AmbientTemperature,
        MasterBatteryOn = b.MasterBattery != 0,
        AvionicsMasterOn = b.AvionicsMaster != 0,
        BeaconLightOn = b.BeaconLight != 0,
        LandingLightOn = b.LandingLight != 0,
        TaxiLightOn = b.TaxiLight != 0,
        NavLightOn = b.NavLight != 0,
        StrobeLightOn = b.StrobeLight != 0,
        PitotHeatOn = b.PitotHeat != 0,
        MixturePercent = b.MixturePercent,
        ThrottlePercent = b.ThrottlePercent,
        HasActiveFlightPlan = b.GpsIsActiveFlightPlan != 0,
        NextWaypointId = (b.GpsWpNextId ?? string.Empty).Trim(),
        NextWaypointDistanceNm = b.GpsWpDistanceMeters / MetersPerNauticalMile,
        NextWaypointEte = ToTimeSpan(b.GpsWpEteSeconds),
        DestinationEte = ToTimeSpan(b.GpsEteSeconds),
        DesiredTrackDegrees = b.GpsWpDesiredTrackDegrees,
        WaypointBearingDegrees = b.GpsWpBearingDegrees,
        GroundTrackDegrees = b.GpsGroundTrackDegrees,
        CrossTrackNm = b.GpsWpCrossTrackMeters / MetersPerNauticalMile,
        WaypointIndex = (int)Math.Round(b.GpsWpIndex),
        WaypointCount = (int)Math.Round(b.GpsWpCount),
        SeaLevelPressureHpa = b.SeaLevelPressureHpa,
        AltimeterSettingHpa = b.KohlsmanMb,
        AltimeterSettingInHg = b.KohlsmanHg,
        Com1ActiveMhz = FromBcd16(b.Com1ActiveBcd),
        Com1StandbyMhz = FromBcd16(b.Com1StandbyBcd),
        Com2ActiveMhz = FromBcd16(b.Com2ActiveBcd),
        Com2StandbyMhz = FromBcd16(b.Com2StandbyBcd),
        Com1Ident = (b.Com1Ident ?? string.Empty).Trim(),
        Com1Type = (b.Com1Type ?? string.Empty).Trim(),
        TransponderCode = FromBco16(b.TransponderBco),
    };

    /// <summary>
    /// Wandelt einen BCD-kodierten 16-Bit-Wert in eine Frequenz in Megahertz. Das BCD-Format
    /// zählt ab 100 MHz: habe einen Wert der Ziffern d3 d2 d1 d0, beträgt die Frequenz
    /// 100 + d3·10 + d2 + d1·0,1 + d0·0,01.
    /// </summary>
    private static double FromBcd16(double raw)
    {
        // The BCD value arrives as a double and is rounded first. For example 0x2345 gives d3=2,
        // d2=3, d1=4, d0=5, which is 100 + 20 + 3 + 0.4 + 0.05 = 123.45 MHz. Zero or negative
        // gives 0.
        var code = (int)Math.Round(raw);
        if (code <= 0) return 0;
        var d3 = (code >> 12) & 0xF;
        var d2 = (code >> 8) & 0xF;
        var d1 = (code >> 4) & 0xF;
        var d0 = code & 0xF;
        return 100 + d3 * 10 + d2 + d1 / 10.0 + d0 / 100.0;
    }

    /// <summary>Wandelt einen BCD-kodierten 16-Bit-Wert in eine Transponderkennung (0000–7777).</summary>
    private static string FromBco16(double raw)
    {
        // Each nibble becomes one digit, so 0x7000 gives "7000"; zero or negative gives an empty
        // string instead of "0000".
        var code = (int)Math.Round(raw);
        if (code <= 0) return string.Empty;
        return $"{(code >> 12) & 0xF}{(code >> 8) & 0xF}{(code >> 4) & 0xF}{code & 0xF}";
    }

    /// <summary>
    /// Values of zero or less, or a day or more, are shown as zero.
    /// </summary>
    private static TimeSpan ToTimeSpan(double seconds)
        => seconds is > 0 and < 86400 ? TimeSpan.FromSeconds(seconds) : TimeSpan.Zero;

    #region Senden

    /// <summary>Ob sich der Simulator gerade schreiben lässt.</summary>
    public bool CanWrite => _sim is not null && Status == SimConnectionStatus.Connected;

    /// <summary>
    /// Links each client event to the named simulator event; it runs in TryOpen before the handle
    /// is stored, so Senden can only queue events for a handle where this mapping is done.
    /// </summary>
    private static void SendeereignisseAnmelden(Microsoft.FlightSimulator.SimConnect.SimConnect sim)
    {
        sim.MapClientEventToSimEvent(Sendeereignis.HoehenmesserSetzen, "KOHLSMAN_SET");
        sim.MapClientEventToSimEvent(Sendeereignis.FunkStandbySetzen, "COM_STBY_RADIO_SET_HZ");
        sim.MapClientEventToSimEvent(Sendeereignis.TransponderSetzen, "XPNDR_SET");
        sim.MapClientEventToSimEvent(Sendeereignis.NavStandbySetzen, "NAV1_STBY_SET_HZ");
    }

    /// <summary>
    /// Throws at once if there is no handle, but the event itself is queued and sent later by the
    /// connection thread. If the connection drops before that, the queued action waits for the next
    /// handle.
    /// </summary>
    private void Senden(Sendeereignis ereignis, uint wert)
    {
        _ = _sim ?? throw new InvalidOperationException("Keine Verbindung zum Simulator.");
        // Wie die Abfragen geht das Ereignis aus dem eigenen Thread an SimConnect.
        _pendingRequests.Enqueue(sim => sim.TransmitClientEvent(
            Microsoft.FlightSimulator.SimConnect.SimConnect.SIMCONNECT_OBJECT_ID_USER,
            ereignis, wert, Sendegruppe.Standard,
            SIMCONNECT_EVENT_FLAG.GROUPID_IS_PRIORITY));
    }

    public void SetAltimeter(double hectoPascal)
    {
        // Die Sim-Variable kennt keinen Kommawert: Einheit ist 1/16 hPa.
        var wert = (uint)Math.Round(Math.Clamp(hectoPascal, 900, 1100) * 16);
        Senden(Sendeereignis.HoehenmesserSetzen, wert);
    }

    public void SetComStandby(double megaHertz)
    {
        // Clamped to 118–137 MHz and sent in hertz; for example 121.5 becomes 121500000.
        var wert = (uint)Math.Round(Math.Clamp(megaHertz, 118, 137) * 1_000_000);
        Senden(Sendeereignis.FunkStandbySetzen, wert);
    }

    public void SetNavStandby(double megaHertz)
    {
        // Same conversion as the COM standby, clamped to the 108–118 MHz band.
        var wert = (uint)Math.Round(Math.Clamp(megaHertz, 108, 118) * 1_000_000);
        Senden(Sendeereignis.NavStandbySetzen, wert);
    }

    public void SetTransponder(string code) => Senden(Sendeereignis.TransponderSetzen, AlsBcd(code));

    /// <summary>
    /// Vier Ziffern 0–7 werden zu einem BCD-Wert mit vier Bit je Ziffer: 1234 → 0x1234.
    /// </summary>
    internal static uint AlsBcd(string code)
    {
        // Characters that are not digits are dropped before the check, so "70-00" counts as 7000.
        var ziffern = new string(code.Where(char.IsDigit).ToArray());
        if (ziffern.Length != 4 || ziffern.Any(c => c > '7'))
            throw new ArgumentException("Ein Transpondercode besteht aus vier Ziffern von 0 bis 7, z. B. 7000.", nameof(code));
        uint wert = 0;
        // Each digit is shifted in four bits at a time: "7000" becomes 0x7000, which is 28672.
        foreach (var z in ziffern) wert = (wert << 4) | (uint)(z - '0');
        return wert;
    }
    #endregion

    /// <summary>
    /// Clears _sim before disposing, so code running after this sees no handle. Only the
    /// aircraft-type, extra, trim and map blocks are reset here. Errors from Dispose are swallowed
    /// because the handle is given up either way.
    /// </summary>
    private void CloseSim()
    {
        var sim = _sim;
        _sim = null;
        _musterwerte = null;
        _zusatzwerte = null;
        _trimmwerte = null;
        _kartenwerte = null;
        if (sim is null) return;
        try { sim.Dispose(); } catch { }
    }

    /// <summary>
    /// The status is compared and set under the lock, but the event is raised after the lock is
    /// released, so handlers never run while holding _gate. Setting the same status twice raises no
    /// event.
    /// </summary>
    private void SetStatus(SimConnectionStatus status)
    {
        bool changed;
        lock (_gate)
        {
            changed = _status != status;
            _status = status;
        }
        if (changed) StatusChanged?.Invoke(this, status);
    }

    /// <summary>
    /// Stop runs first so the thread is no longer waiting on _signal when the handle is disposed.
    /// </summary>
    public void Dispose()
    {
        Stop();
        _signal.Dispose();
        _cts?.Dispose();
    }
}

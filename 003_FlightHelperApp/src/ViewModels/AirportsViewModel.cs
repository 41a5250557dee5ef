using System.Collections.ObjectModel;
using System.Globalization;
using FlightHelper.Core.Model;
using FlightHelper.Core.Nav;
using FlightHelper.App;

namespace FlightHelper.App.ViewModels;

/// <summary>„Flugplätze in der Nähe"-Bereich: Liste nachladen, Flugplatz
/// auswählen, Pisten und Frequenzen des gewählten Platzes auflisten.</summary>
public sealed class AirportsViewModel : ObservableObject {
    private const int MaxAirports = 8;

    /// Ein neuer Abfrage-Aufruf, sobald der Flieger diese Strecke seit der
    /// letzten abgefragten Position zurückgelegt hat (nicht die Bildschirm-
    /// Aktualisierung) — sonst holt man sich alle paar Sekunden. So lädt es erst,
    /// wenn man tatsächlich ein gutes Stück weit geflogen ist.
    private const double RefreshDistanceNm = 25;

    private readonly Action _requestList;
    private readonly Action<string, string> _requestDetail;

    public ObservableCollection<AirportListItemViewModel> Airports { get; } = [];

    private AirportListItemViewModel? _selected;

    /// Wo der Flieger stand, als die Liste zuletzt abgefragt wurde. Null = noch
    /// nie abgefragt (oder die letzte Antwort kam ohne Flugzeugzustand).
    private (double Lat, double Lon)? _listPosition;

    public ObservableCollection<RunwayEndViewModel> RunwayEnds { get; } = [];
    public ObservableCollection<FrequencyInfo> Frequencies { get; } = [];

    /// Alle gemeldeten Plätze nach Kennung, auch die nicht angezeigten.
    private Dictionary<string, AirportInfo> _byIdent =
        new(StringComparer.OrdinalIgnoreCase);

    public IReadOnlyDictionary<string, AirportInfo> ByIdent => _byIdent;

    public event EventHandler? AirportsLoaded;

    private DateTimeOffset _lastRecompute = DateTimeOffset.MinValue;

    private static readonly CultureInfo De = CultureInfo.GetCultureInfo("de-DE");
    private static readonly TimeSpan RecomputeInterval = TimeSpan.FromSeconds(2);

    public AirportsViewModel(Action requestList, Action<string, string> requestDetail) {
        _requestList = requestList;
        _requestDetail = requestDetail;
        RefreshCommand = new RelayCommand(Refresh);
    }

    public RelayCommand RefreshCommand { get; }

    private string _status = "Noch nicht abgefragt.";
    public string Status {
        get => _status;
        private set => Set(ref _status, value);
    }

    private string _detailTitle = string.Empty;
    public string DetailTitle {
        get => _detailTitle;
        private set => Set(ref _detailTitle, value);
    }

    public bool HasDetail => RunwayEnds.Count > 0 || Frequencies.Count > 0;

    /// Der gerade in der Liste gewählte Flugplatz, falls einer gewählt ist.
    public AirportInfo? GewaehlterPlatz => _selected?.Info;

    public void Refresh() {
        Status = "Frage Flugplätze ab …";
        _requestList();
    }

    public void Select(AirportListItemViewModel airport) {
        if (airport == null) return;

        foreach (var a in Airports) a.IsSelected = a == airport;
        _selected = airport;

        RunwayEnds.Clear();
        Frequencies.Clear();
        DetailTitle = $"{airport.Ident} — lade Pisten …";
        Raise(nameof(HasDetail));

        _requestDetail(airport.Info.Ident, airport.Info.Region);
    }

    /// Antwort auf die Listenabfrage. Ohne `state` bleibt die Liste unsortiert
    /// und die nächste Neuabfrage wartet auf eine neue Antwort mit Position.
    public void OnAirportsReceived(IReadOnlyList<AirportInfo> airports, AircraftState? state) {
        Airports.Clear();
        _listPosition = state == null
            ? null : (state.LatitudeDegrees, state.LongitudeDegrees);
        _byIdent = new Dictionary<string, AirportInfo>(airports.Count, StringComparer.OrdinalIgnoreCase);
        foreach (var a in airports) _byIdent.TryAdd(a.Ident, a);

        // Einträge ohne Kennung überspringen wir — sie lassen sich schlecht anklicken.
        var candidates = airports.Where(a => a.Ident.Length > 0);
        candidates = state == null
            ? candidates.Take(MaxAirports)
            : candidates
                .OrderBy(a => GeoMath.DistanceNm(state.LatitudeDegrees, state.LongitudeDegrees,
                    a.Latitude, a.Longitude))
                .Take(MaxAirports);

        foreach (var a in candidates) {
            var item = new AirportListItemViewModel(a);
            if (state != null) item.UpdatePosition(state.LatitudeDegrees, state.LongitudeDegrees);
            Airports.Add(item);
        }

        Status = Airports.Count == 0
            ? "Der Simulator hat keine Plätze gemeldet (kein Flug geladen?)."
            : $"{airports.Count} Plätze geladen, die {Airports.Count} nächsten:";

        // Nach dem Nachladen den zuletzt gewählten Platz wieder vorauswählen,
        // sofern er noch in der Liste steht.
        var previous = _selected?.Ident;
        var match = previous == null ? null : Airports.FirstOrDefault(a => a.Ident == previous);
        if (match != null || Airports.Count > 0) {
            Select(match ?? Airports[0]);
        }

        AirportsLoaded?.Invoke(this, EventArgs.Empty);
    }

    /// Die zuletzt empfangene Detailantwort; null, sobald die Liste wegen
    /// Weiterflugs neu angefordert wurde.
    public AirportDetail? Detail { get; private set; }

    public void OnDetailReceived(AirportDetail detail, AircraftState? state) {
        Detail = detail;
        RunwayEnds.Clear();
        Frequencies.Clear();

        // Je Piste beide Enden; das Gegenende nur, wenn es einen Namen hat.
        foreach (var r in detail.Runways) {
            RunwayEnds.Add(new RunwayEndViewModel(r.PrimaryName, r.HeadingTrue,
                r.LengthMeters, r.WidthMeters));
            if (r.SecondaryName.Length > 0)
                RunwayEnds.Add(new RunwayEndViewModel(r.SecondaryName, r.OppositeHeadingTrue,
                    r.LengthMeters, r.WidthMeters));
        }

        foreach (var f in detail.Frequencies.OrderBy(f => f.Kind))
            Frequencies.Add(f);

        DetailTitle = string.IsNullOrWhiteSpace(detail.Name)
            ? detail.Ident : $"{detail.Ident} — {detail.Name}";
        UpdateWind(state, force: true);
        Raise(nameof(HasDetail));
    }

    /// Höchstens alle zwei Sekunden: Entfernungen und Wind nachführen. Die Liste
    /// wird erst neu angefordert, wenn der Flieger seit der letzten Abfrage
    /// mindestens `RefreshDistanceNm` zurückgelegt hat.
    public void OnStateChanged(AircraftState state) {
        if (state.Timestamp - _lastRecompute < RecomputeInterval) return;
        _lastRecompute = state.Timestamp;

        foreach (var airport in Airports)
            airport.UpdatePosition(state.LatitudeDegrees, state.LongitudeDegrees);
        UpdateWind(state, force: false);

        if (_listPosition is not var (lat, lon)) return;
        if (GeoMath.DistanceNm(lat, lon, state.LatitudeDegrees, state.LongitudeDegrees)
            < RefreshDistanceNm) return;

        // Schon vor der Antwort zurückgesetzt, damit bis dahin keine weiteren
        // Anfragen ausgelöst werden.
        _listPosition = null;
        Detail = null;
        Refresh();
    }

    private void UpdateWind(AircraftState? state, bool force) {
        if (state == null || RunwayEnds.Count == 0) return;
        // Ohne Wind und überall ohne Gegenwind gibt es nichts nachzuführen.
        if (!force && state.WindSpeedKnots <= 0 && RunwayEnds.All(r => r.HeadwindKnots == 0))
            return;

        foreach (var r in RunwayEnds)
            r.UpdateWind(state.WindDirectionDegrees, state.WindSpeedKnots);

        var best = state.WindSpeedKnots >= 1
            ? RunwayEnds.OrderByDescending(r => r.HeadwindKnots).FirstOrDefault()
            : null;
        foreach (var r in RunwayEnds) r.IsBest = r == best;
    }
}

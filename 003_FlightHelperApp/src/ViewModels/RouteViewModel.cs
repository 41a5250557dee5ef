/*
 * Keeps the shown flight plan in step with the plan file and the live aircraft state. Reload reads
 * the plan into _route. Rebuild then turns it into a RouteSnapshot for the map, plus the waypoint
 * text and the hint line, and fills in missing coordinates through the airport lookup. File-system
 * events restart a 700 ms timer on the UI thread, so a burst of writes ends in one Reload.
 * Aircraft updates and late airport loading call only Rebuild. _route and _state are the shared
 * state that every rebuild reads, and Dispose stops both the timer and the watcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using FlightHelper.Core.Model;
using FlightHelper.Core.Nav;
using FlightHelper.Core.Sprachen;
using FlightHelper.App.Controls;

namespace FlightHelper.App.ViewModels;

/// <summary>
/// Der Flugplan, den der Sim uns zeigt. Liest die .PLN-Datei beim Start und
/// danach bei jeder Änderung (mit kurzer Entprellung – der Sim schreibt oft
/// mehrfach hintereinander) und zeichnet die Strecke samt Flugzeug.
/// </summary>
public sealed class RouteViewModel : ObservableObject, IDisposable
{
    private static System.Globalization.CultureInfo Kultur => Sprache.Kultur;

    private readonly Func<IReadOnlyDictionary<string, AirportInfo>> _airportLookup;
    /// <summary>
    /// One timer that every watcher event restarts; it fires only after the folder has been quiet
    /// for the whole interval.
    /// </summary>
    private readonly DispatcherTimer _debounce;
    /// <summary>
    /// Stays null when the plan folder is absent or the watcher can't be created; then the plan is
    /// read only at construction and through ReloadCommand.
    /// </summary>
    private FileSystemWatcher? _watcher;

    /// <summary>
    /// Latest aircraft state, null until the first OnStateChanged; while null, the map has no
    /// aircraft and no waypoint is marked as next.
    /// </summary>
    private AircraftState? _state;
    private FlightRoute _route = FlightRoute.Empty;

    /// <summary>Was die Karte zeigt. Siehe <see cref="RouteSnapshot"/>.</summary>
    private RouteSnapshot _snapshot = new() { Problem = Sprache.T("Kein Flugplan gefunden.") };

    /// <param name="airportLookup">
    /// Wird erst bei Bedarf aufgerufen (und nach dem Laden der Plätze neu):
    /// solange der Simulator noch nicht verbunden ist, gibt es keine Positionen.
    /// </param>
    public RouteViewModel(Func<IReadOnlyDictionary<string, AirportInfo>> airportLookup)
    {
        _airportLookup = airportLookup;
        ReloadCommand = new RelayCommand(Reload);

        // Der Sim schreibt tippenweise; ein paar hundert Millisekunden Ruhe
        // genügen, damit wir nicht mitten im Schreiben lesen.
        _debounce = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(700) };
        // Stopping first makes each quiet period give exactly one Reload, because a timer left
        // running would reload every 700 ms. Example: writes at 0, 200 and 400 ms each restart the
        // timer, so the single reload happens at about 1100 ms.
        _debounce.Tick += (_, _) => { _debounce.Stop(); Reload(); };

        // Watching starts before the first read, and Reload then fills _route and the first real
        // snapshot at once instead of waiting for a file change.
        StartWatching();
        Reload();
    }

    public RelayCommand ReloadCommand { get; }

    /// <summary>Die Route samt Aufmachung, aufs Wesentliche zusammengedampft.</summary>
    public RouteSnapshot Snapshot
    {
        get => _snapshot;
        private set => Set(ref _snapshot, value);
    }

    /// <summary>
    /// Die Überschrift der Kachel: der Titel der Route oder, falls es keine
    /// gibt, „keine Route".
    /// </summary>
    public string Summary =>
        _route.HasRoute ? _route.Title : Sprache.T("keine Route");

    /// <summary>Der Zielplatz, wenn die Route einen hat; sonst nichts.</summary>
    public string ZielKennung => _route.DestinationId;

    /// <summary>
    /// Der Plan selbst, wie er uns vorliegt ‒ ohne die Aufbereitung oben.
    /// </summary>
    public FlightRoute Plan => _route;

    /// <summary>
    /// Die Wegpunkte einzeln, getrennt durch Pfeile – der gerade angeflogene mit
    /// eckigen Klammern.
    /// </summary>
    public string Wegpunkte
    {
        get => _wegpunkte;
        private set => Set(ref _wegpunkte, value);
    }

    private string _wegpunkte = string.Empty;

    /// <summary>
    /// Ein Satz im Klartext dazu: führt der Simulator mehr Wegpunkte als die
    /// Datei, welche Nummer gerade dran ist; sonst, welchen Punkten noch die
    /// Koordinaten fehlen, oder die geplante Anflugführung.
    /// </summary>
    public string WegpunkteHinweis
    {
        get => _wegpunkteHinweis;
        private set => Set(ref _wegpunkteHinweis, value);
    }

    private string _wegpunkteHinweis = string.Empty;

    private void Wegpunktliste(IReadOnlyList<RoutePoint> gezeichnet, IReadOnlyList<string> fehlend)
    {
        var namen = _route.Waypoints.Select(w => w.Ident).ToList();

        // Every plan waypoint is listed, resolved or not. The one matching the aircraft's next
        // waypoint id, compared ignoring case, is bracketed with its spelling from the plan.
        // Example: EDDF, DF123, EDDM with next id df123 gives "EDDF  →  [DF123]  →  EDDM". Without
        // a state nothing is bracketed.
        Wegpunkte = namen.Count == 0 ? string.Empty
            : string.Join("  →  ", namen.Select(n =>
                string.Equals(n, _state?.NextWaypointId, StringComparison.OrdinalIgnoreCase)
                    ? $"[{n}]" : n));

        // Three cases in priority order: the sim counts more waypoints than the file (e.g. 7
        // against 4, also showing the sim's current index); otherwise the unresolved idents;
        // otherwise the planned approach alone, with its leading space-and-dash prefix trimmed. A
        // zero count or an empty plan list skips the first case.
        var simWegpunkte = _state?.WaypointCount ?? 0;
        WegpunkteHinweis =
            simWegpunkte > namen.Count && namen.Count > 0
                ? Sprache.T("Der Simulator führt {0} Wegpunkte, die Flugplandatei nennt {1}{2}. Gerade dran ist Nummer {3}.",
                    simWegpunkte, namen.Count, Platzrundentext(), _state?.WaypointIndex)
            : fehlend.Count > 0
                ? Sprache.T("Für diese Punkte fehlen noch die Koordinaten: {0}. Sie erscheinen, sobald der Simulator die Plätze geladen hat.",
                    string.Join(", ", fehlend))
            : Platzrundentext().TrimStart(' ', '—').Trim();
    }

    /// <summary>
    /// Die geplante Anflugführung – Pisten, Art der Platzrunde, Abstand und Höhe –
    /// als Zusatz zur Hinweiszeile.
    /// </summary>
    private string Platzrundentext()
    {
        // Also returns empty when the plan has approach planning but none of the fields below is
        // filled.
        if (!_route.HatAnflugplanung) return string.Empty;

        var teile = new List<string>();
        if (_route.DepartureRunway.Length > 0) teile.Add(Sprache.T("Start Piste {0}", _route.DepartureRunway));
        if (_route.ArrivalRunway.Length > 0) teile.Add(Sprache.T("Landung Piste {0}", _route.ArrivalRunway));
        if (_route.ApproachPatternType.Length > 0) teile.Add(Sprache.T("Anflug als {0}", Platzrundenart(_route.ApproachPatternType)));
        // Pattern distance and height appear only together, and only when both are positive.
        if (_route.ApproachPatternDistanceNm > 0 && _route.ApproachPatternAltitudeFeet > 0)
            teile.Add(Sprache.T("Platzrunde {0:0.0#} NM seitlich, {1:N0} ft über Platz", _route.ApproachPatternDistanceNm, _route.ApproachPatternAltitudeFeet));

        // The leading " — " lets this follow another sentence directly; the hint line trims it
        // when the text stands alone.
        return teile.Count == 0 ? string.Empty : Sprache.T(" — geplant: {0}", string.Join(" · ", teile));
    }

    /// <summary>
    /// Known pattern types are matched ignoring case; any other value is shown as the plan spells
    /// it.
    /// </summary>
    private static string Platzrundenart(string art) => art.ToLowerInvariant() switch
    {
        "teardrop" => Sprache.T("Tropfen (über den Platz und zurückdrehen)"),
        "direct" => Sprache.T("gerader Anflug"),
        "downwind" => Sprache.T("über den Gegenanflug"),
        "base" => Sprache.T("über den Queranflug"),
        _ => art,
    };

    /// <summary>
    /// Every state update rebuilds the snapshot, so aircraft position, heading and the highlighted
    /// next waypoint follow the sim.
    /// </summary>
    public void OnStateChanged(AircraftState state)
    {
        _state = state;
        Rebuild();
    }

    public void OnAirportsLoaded()
    {
        // Vorher kannten wir keine Positionen; jetzt vielleicht doch.
        Rebuild();
    }

    public void Reload()
    {
        _route = FlightPlanReader.Load(null);
        // Summary is derived from _route and so needs its own change notification; Snapshot,
        // Wegpunkte and the hint are set in Rebuild.
        Raise(nameof(Summary));
        Rebuild();
    }

    // -------------------------------------------------------------------------

    private void StartWatching()
    {
        try
        {
            // Watches any .PLN file in the folder of the default plan path, not just that one
            // file.
            var dir = Path.GetDirectoryName(FlightPlanReader.DefaultPath);
            if (dir == null || !Directory.Exists(dir)) return;

            _watcher = new FileSystemWatcher(dir, "*.PLN")
            {
                NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.Size,
                EnableRaisingEvents = true,
            };
            // Watcher events arrive off the UI thread, while the DispatcherTimer belongs to the
            // dispatcher, so the restart is sent there; stop-then-start resets the countdown.
            FileSystemEventHandler handler = (_, _) => OnUi(() => { _debounce.Stop(); _debounce.Start(); });
            _watcher.Changed += handler;
            _watcher.Created += handler;
            // Renamed uses a different delegate type, so it gets its own lambda with the same
            // restart.
            _watcher.Renamed += (_, _) => OnUi(() => { _debounce.Stop(); _debounce.Start(); });
        }
        catch (Exception)
        {
            // Kein Flugplan-Ordner ist kein Fehler.
        }
    }

    private static void OnUi(Action action)
    {
        var dispatcher = Application.Current?.Dispatcher;
        // Runs inline when already on the UI thread or when there is no WPF application; otherwise
        // it queues the action without waiting.
        if (dispatcher == null || dispatcher.CheckAccess())
        {
            action();
            return;
        }
        dispatcher.BeginInvoke(action);
    }

    /// <summary>
    /// Wegpunkte, deren Position wir nicht kennen, lassen wir weg – lieber eine
    /// Strecke mit Lücke als gar keine.
    /// </summary>
    private void Rebuild()
    {
        // Without a route nothing is looked up, and Wegpunkte and the hint keep their earlier
        // text.
        if (!_route.HasRoute)
        {
            Snapshot = new RouteSnapshot { Problem = Sprache.T("Kein Flugplan gefunden.") };
            return;
        }

        // Fetched on each rebuild, so airports that load later supply positions from then on.
        var airports = _airportLookup();
        var points = new List<RoutePoint>();
        var unresolved = new List<string>();

        foreach (var wp in _route.Waypoints)
        {
            double? lat = wp.Latitude;
            double? lon = wp.Longitude;

            // VORs und Punkte mit bekannter Position im Plan sind selbst genug.
            if (lat is null && airports.TryGetValue(wp.Ident, out var airport))
            {
                lat = airport.Latitude;
                lon = airport.Longitude;
            }

            // A point still missing either coordinate after the lookup is left off the map but
            // stays in the text list and is named in the hint.
            if (lat == null || lon == null)
            {
                unresolved.Add(wp.Ident);
                continue;
            }

            // Plätze bekommen einen Ring, der Rest bleibt punktförmig; der
            // nächste Wegpunkt wird hervorgehoben.
            bool istPlatz = wp.Kind == RouteWaypointKind.Airport;
            // An empty next-waypoint id never highlights anything, not even a waypoint whose ident
            // is empty.
            bool naechster = _state != null
                && _state.NextWaypointId.Length > 0
                && string.Equals(_state.NextWaypointId, wp.Ident, StringComparison.OrdinalIgnoreCase);
            points.Add(new RoutePoint(wp.Ident, lat.Value, lon.Value, istPlatz) { IsNext = naechster });
        }

        // Die Liste zeigt den Plan, und zwar vollständig, bevor wir prüfen, ob
        // genug Punkte für die Karte da sind.
        Wegpunktliste(points, unresolved);

        // A line needs two points. With fewer, the snapshot carries only the title and a reason,
        // and the missing positions are preferred over the generic message.
        if (points.Count < 2)
        {
            Snapshot = new RouteSnapshot
            {
                Title = _route.Title,
                Problem = unresolved.Count > 0
                    ? Sprache.T("Positionen fehlen noch: {0}", string.Join(", ", unresolved))
                    : Sprache.T("Route hat zu wenige Punkte."),
            };
            return;
        }

        // Without state, HasAircraft is false and the aircraft fields fall back to 0, so they
        // carry no position.
        Snapshot = new RouteSnapshot
        {
            Title = _route.Title,
            Info = BuildInfo(points),
            Points = points,
            HasAircraft = _state != null,
            AircraftLatitude = _state?.LatitudeDegrees ?? 0,
            AircraftLongitude = _state?.LongitudeDegrees ?? 0,
            AircraftHeading = _state?.HeadingMagneticDegrees ?? 0,
        };
    }

    /// <summary>Ein kurzer Satz unter der Karte.</summary>
    private string BuildInfo(IReadOnlyList<RoutePoint> points)
    {
        double nm = 0;
        // Sums the legs between consecutive drawn points only, so across a skipped waypoint the
        // distance is measured straight over the gap. Example: legs of 42 and 58 nm give 100 nm.
        for (var i = 1; i < points.Count; i++)
            nm += GeoMath.DistanceNm(points[i - 1].Latitude, points[i - 1].Longitude,
                                     points[i].Latitude, points[i].Longitude);

        var teile = new List<string>();
        if (_route.PlanType.Length > 0) teile.Add(_route.PlanType);
        // Formatted with the UI language's culture; N0 rounds to whole miles with group
        // separators.
        teile.Add($"{nm.ToString("N0", Kultur)} nm");
        if (_route.DepartureRunway.Length > 0 || _route.ArrivalRunway.Length > 0)
            teile.Add(Sprache.T("Piste {0} → {1}", _route.DepartureRunway, _route.ArrivalRunway).Replace("  ", " "));
        if (_route.IsDirect) teile.Add(Sprache.T("Direktflug"));

        return string.Join(" · ", teile);
    }

    public void Dispose()
    {
        // Stopping the timer drops a pending debounce reload; disposing the watcher ends further
        // file events.
        _debounce.Stop();
        _watcher?.Dispose();
    }
}

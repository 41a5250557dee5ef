using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using FlightHelper.App.Controls;
using FlightHelper.Core.Model;
using FlightHelper.Core.Nav;

namespace FlightHelper.App.ViewModels;

/// <summary>
/// The route map, kept as its own small view model. The picture is rebuilt
/// when the aircraft state or the airport data changes, or when the plan file
/// is rewritten.
///
/// It watches the plan folder, and Windows reports when a plan is written. The
/// file can arrive in pieces, so a change is read once it has settled rather
/// than on the first event.
/// </summary>
public sealed class RouteViewModel : ObservableObject, IDisposable
{
	private static readonly CultureInfo De = CultureInfo.GetCultureInfo("de-DE");
	private readonly Func<IReadOnlyDictionary<string, AirportInfo>> _airportLookup;
	private readonly DispatcherTimer _debounce;
	private FileSystemWatcher? _watcher;
	private AircraftState? _state;
	private FlightRoute _route = FlightRoute.Empty;
	private RouteSnapshot _snapshot = new() { Problem = "Kein Flugplan gefunden." };
	private string _wegpunkte = string.Empty;
	private string _wegpunkteHinweis = string.Empty;

	/// <summary>
	/// The route's waypoints, in order, the next one bracketed.
	/// </summary>
	public string Wegpunkte
	{
		get => _wegpunkte;
		private set => Set(ref _wegpunkte, value);
	}

	/// <summary>Erklärt den Unterschied zwischen Flugplan und Simulator, wenn es einen gibt.</summary>
	public string WegpunkteHinweis
	{
		get => _wegpunkteHinweis;
		private set => Set(ref _wegpunkteHinweis, value);
	}

	/// <remarks>
	/// The list names every waypoint of the plan. Points without a position are
	/// named in the hint, as is a simulator that reports more waypoints than the
	/// plan file holds.
	/// </remarks>
	private void Wegpunktliste(IReadOnlyList<RoutePoint> gezeichnet, IReadOnlyList<string> fehlend)
	{
		var namen = _route.Waypoints.Select(w => w.Ident).ToList();
		Wegpunkte = namen.Count == 0
			? string.Empty
			: string.Join("  →  ", namen.Select(n => string.Equals(n, _state?.NextWaypointId, StringComparison.OrdinalIgnoreCase) ? $"[{n}]" : n));

		int simmeldet = _state?.WaypointCount ?? 0;
		WegpunkteHinweis = simmeldet > namen.Count && namen.Count > 0
			? $"Der Simulator führt {simmeldet} Wegpunkte, die Flugplandatei nennt {namen.Count}{Platzrundentext()}. Gerade dran ist Nummer {_state?.WaypointIndex}."
			: fehlend.Count > 0
				? $"Für diese Punkte fehlen noch die Koordinaten: {string.Join(", ", fehlend)}. Sie erscheinen, sobald der Simulator die Plätze geladen hat."
				: Platzrundentext().TrimStart(' ', '—').Trim();
	}

	/// <summary>Die im Flugplan angehängte Platzrunde, als kurzer Satz.</summary>
	private string Platzrundentext()
	{
		if (!_route.HatAnflugplanung) return string.Empty;
		var teile = new List<string>();
		if (_route.DepartureRunway.Length > 0) teile.Add($"Start Piste {_route.DepartureRunway}");
		if (_route.ArrivalRunway.Length > 0) teile.Add($"Landung Piste {_route.ArrivalRunway}");
		if (_route.ApproachPatternType.Length > 0) teile.Add($"Anflug als {Platzrundenart(_route.ApproachPatternType)}");
		if (_route.ApproachPatternDistanceNm > 0 && _route.ApproachPatternAltitudeFeet > 0)
			teile.Add($"Platzrunde {_route.ApproachPatternDistanceNm:0.0#} NM seitlich, {_route.ApproachPatternAltitudeFeet:N0} ft über Platz");
		return teile.Count == 0 ? string.Empty : " — geplant: " + string.Join(" · ", teile);
	}

	private static string Platzrundenart(string art) => art.ToLowerInvariant() switch
	{
		"teardrop" => "Tropfen (über den Platz und zurückdrehen)",
		"direct" => "gerader Anflug",
		"downwind" => "über den Gegenanflug",
		"base" => "über den Queranflug",
		_ => art
	};

	public RouteViewModel(Func<IReadOnlyDictionary<string, AirportInfo>> airportLookup)
	{
		_airportLookup = airportLookup;
		ReloadCommand = new RelayCommand(Reload);
		_debounce = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(700) };
		_debounce.Tick += (_, _) => { _debounce.Stop(); Reload(); };
		StartWatching();
		Reload();
	}

	public RelayCommand ReloadCommand { get; }

	/// <summary>What the map paints, already reduced to plain data.</summary>
	public RouteSnapshot Snapshot
	{
		get => _snapshot;
		private set => Set(ref _snapshot, value);
	}

	/// <summary>A one-line description of what was found, for the side label.</summary>
	public string Summary => _route.HasRoute ? _route.Title : "keine Route";

	/// <summary>Zielkennung des Flugplans, für den Bereich über der Karte.</summary>
	public string ZielKennung => _route.DestinationId;

	/// <summary>Der geladene Plan, der alles hält, was der Anflug nachfragt.</summary>
	public FlightRoute Plan => _route;

	/// <summary>Takes the latest aircraft state and redraws.</summary>
	public void OnStateChanged(AircraftState state)
	{
		_state = state;
		Rebuild();
	}

	/// <summary>Redraws once airport positions are available.</summary>
	public void OnAirportsLoaded()
	{
		Rebuild();
	}

	/// <summary>Re-reads the file now.</summary>
	public void Reload()
	{
		_route = FlightPlanReader.Load();
		Raise(nameof(Summary));
		Rebuild();
	}

	private void StartWatching()
	{
		try
		{
			string? folder = Path.GetDirectoryName(FlightPlanReader.DefaultPath);
			if (folder is null || !Directory.Exists(folder)) return;
			_watcher = new FileSystemWatcher(folder, "*.PLN")
			{
				NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite,
				EnableRaisingEvents = true
			};
			FileSystemEventHandler handler = (_, _) => OnUi(() => { _debounce.Stop(); _debounce.Start(); });
			_watcher.Changed += handler;
			_watcher.Created += handler;
			_watcher.Renamed += (_, _) => OnUi(() => { _debounce.Stop(); _debounce.Start(); });
		}
		catch (Exception)
		{
			/* the file is re-read when the window opens, and on button press */
		}
	}

	private static void OnUi(Action action)
	{
		Dispatcher? dispatcher = Application.Current?.Dispatcher;
		if (dispatcher is null || dispatcher.CheckAccess()) action();
		else dispatcher.BeginInvoke(action);
	}

	private void Rebuild()
	{
		if (!_route.HasRoute)
		{
			Snapshot = new RouteSnapshot { Problem = "Kein Flugplan gefunden." };
			return;
		}

		var airports = _airportLookup();
		var points = new List<RoutePoint>();
		var missing = new List<string>();
		foreach (RouteWaypoint wp in _route.Waypoints)
		{
			// The plan may already carry coordinates; failing that, airports come from the lookup.
			double? latitude = wp.Latitude;
			double? longitude = wp.Longitude;
			if (latitude is null && airports.TryGetValue(wp.Ident, out AirportInfo? known))
			{ latitude = known.Latitude; longitude = known.Longitude; }
			if (latitude is null || longitude is null) { missing.Add(wp.Ident); continue; }

			points.Add(new RoutePoint(wp.Ident, latitude.Value, longitude.Value, wp.Kind == RouteWaypointKind.Departure)
			{
				IsNext = _state is not null && _state.NextWaypointId.Length > 0 && string.Equals(_state.NextWaypointId, wp.Ident, StringComparison.OrdinalIgnoreCase)
			});
		}

		Wegpunktliste(points, missing);

		if (points.Count < 2)
		{
			Snapshot = new RouteSnapshot
			{
				Title = _route.Title,
				Problem = missing.Count > 0 ? "Positionen fehlen noch: " + string.Join(", ", missing) : "Route hat zu wenige Punkte."
			};
			return;
		}

		Snapshot = new RouteSnapshot
		{
			Title = _route.Title,
			Info = BuildInfo(points),
			Points = points,
			HasAircraft = _state is not null,
			AircraftLatitude = _state?.LatitudeDegrees ?? 0,
			AircraftLongitude = _state?.LongitudeDegrees ?? 0,
			AircraftHeading = _state?.HeadingMagneticDegrees ?? 0
		};
	}

	private string BuildInfo(IReadOnlyList<RoutePoint> points)
	{
		double total = 0;
		for (int i = 1; i < points.Count; i++)
			total += GeoMath.DistanceNm(points[i - 1].Latitude, points[i - 1].Longitude, points[i].Latitude, points[i].Longitude);

		var parts = new List<string>();
		if (_route.PlanType.Length > 0) parts.Add(_route.PlanType);
		parts.Add(total.ToString("N0", De) + " nm");
		if (_route.DepartureRunway.Length > 0 || _route.ArrivalRunway.Length > 0)
			parts.Add($"Piste {_route.DepartureRunway} → {_route.ArrivalRunway}".Replace("  ", " "));
		if (_route.IsDirect) parts.Add("Direktflug");
		return string.Join(" · ", parts);
	}

	public void Dispose()
	{
		_debounce.Stop();
		_watcher?.Dispose();
	}
}

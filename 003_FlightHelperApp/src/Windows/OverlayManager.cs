/*
 * Keeps at most one OverlayWindow per OverlayArt and opens or closes them in Anwenden to match the
 * settings' Enabled flag and Sichtbar list. Window positions live in the settings' Lagen
 * dictionary, keyed by the enum name. They are written on every move, on close and on Dispose, but
 * are only persisted through the _sichern callback when edit mode ends. New windows without a
 * stored position are stacked down the left edge using _naechstesTop. OverlayArtNamen supplies
 * each art's translated display name and purpose text.
 */
using System.Windows;
using FlightHelper.App.Settings;
using Sprache = FlightHelper.Core.Sprachen.Sprache;

namespace FlightHelper.App.Windows;

/// <summary>Menschlicher Name einer Overlay-Art.</summary>
public static class OverlayArtNamen
{
    /// <summary>
    /// Every label goes through Sprache.T, and any art not listed falls back to its enum name.
    /// </summary>
    public static string Klartext(this OverlayArt art) => art switch
    {
        OverlayArt.Checkliste => Sprache.T("Checkliste"),
        OverlayArt.Funkspruch => Sprache.T("Funkspruch"),
        OverlayArt.FunkUndQnh => Sprache.T("Funk und QNH"),
        OverlayArt.Streifen => Sprache.T("Höhe und Steigrate (Rundinstrument)"),
        OverlayArt.Geschwindigkeiten => Sprache.T("Geschwindigkeiten des Musters"),
        OverlayArt.Sinkflug => Sprache.T("Sinkflug"),
        OverlayArt.Anflugkarte => Sprache.T("Landeanflug-Karte"),
        OverlayArt.Landehilfe => Sprache.T("Landehilfe (ILS)"),
        OverlayArt.Windrose => Sprache.T("Wind und Trimmung (Rundinstrument)"),
        OverlayArt.Triebwerk => Sprache.T("Triebwerk (Rundinstrument)"),
        OverlayArt.Kraftstoff => Sprache.T("Kraftstoff (Tankuhr)"),
        OverlayArt.Schalterfeld => Sprache.T("Schalter und Lampen"),
        _ => art.ToString()
    };

    /// <summary>Für welche Aufgabe das Fenster gut ist.</summary>
    public static string Zweck(this OverlayArt art) => art switch
    {
        OverlayArt.Checkliste => Sprache.T("Die laufende Liste im Blick behalten, ohne wegzuschauen."),
        OverlayArt.Funkspruch => Sprache.T("Den Wortlaut ablesen, während man ihn spricht."),
        OverlayArt.FunkUndQnh => Sprache.T("Die beiden Zahlen, die man im Cockpit einstellt."),
        OverlayArt.Streifen => Sprache.T("Wo du stehst und wohin es geht: der Zeiger läuft über die Hunderter, die volle Höhe steht als Zahl in der Mitte, daneben die Steigrate als Band."),
        OverlayArt.Geschwindigkeiten => Sprache.T("Abheben, Steigen, Anflug — für Start und Landung."),
        OverlayArt.Sinkflug => Sprache.T("Wann der Sinkflug beginnt und mit welcher Rate."),
        OverlayArt.Anflugkarte => Sprache.T("Welche Piste, wie du sie anfliegst und welche Höhe wo stehen soll."),
        OverlayArt.Landehilfe => Sprache.T("Die Frequenz fürs Navigationsgerät, Anflugkurs und Gleitwinkel — für die Landung ohne Sicht."),
        OverlayArt.Windrose => Sprache.T("Ein Zeiger zeigt, woher der Wind bezogen auf deine Nase kommt, die Stärke steht als Zahl in der Mitte — drumherum die drei Trimmachsen als Bänder."),
        OverlayArt.Triebwerk => Sprache.T("Der Zeiger im grünen Bogen sagt auf einen Blick, ob die Drehzahl passt — am Verstellpropeller dazu der Ladedruck als zweiter Zeiger im äußeren Kranz und die Stellung des Propellerhebels."),
        OverlayArt.Kraftstoff => Sprache.T("Füllstand von E bis F, darunter Verbrauch und wie lange und wie weit es damit noch reicht."),
        OverlayArt.Schalterfeld => Sprache.T("Batterie, Avionik, Lichter, Pumpe, Pitotheizung, Parkbremse und Fahrwerk als Leuchtfelder — dunkel heißt aus."),
        _ => string.Empty
    };
}

/// <summary>
/// Verwaltet die Overlay-Fenster: welche geöffnet sind, ihre Lage, und ob sie
/// gesperrt (durchklickbar) oder entsperrt (anfassbar) sind.
/// </summary>
public sealed class OverlayManager : IDisposable
{
    /// <summary>
    /// Handed unchanged to every new OverlayWindow, which uses it as its DataContext.
    /// </summary>
    private readonly object _datenquelle;
    private readonly OverlaySettings _einstellungen;
    private readonly Action? _sichern;
    /// <summary>
    /// Receives the unlock hint text, or an empty string when the windows are locked again.
    /// </summary>
    private readonly Action<string?>? _hinweis;
    private readonly Dictionary<OverlayArt, OverlayWindow> _fenster = [];
    private bool _bearbeiten;
    /// <summary>
    /// Top edge for the next window that has no stored position. It starts 24 below the work area.
    /// Each such window moves it to its own bottom plus 8, so with a work area top of 0 and a
    /// window 100 high, the next one opens at 132.
    /// </summary>
    private double _naechstesTop;

    public OverlayManager(object datenquelle, OverlaySettings einstellungen,
        Action? sichern = null, Action<string?>? hinweis = null)
    {
        _datenquelle = datenquelle;
        _einstellungen = einstellungen;
        _sichern = sichern;
        _hinweis = hinweis;
        _naechstesTop = SystemParameters.WorkArea.Top + 24;
    }

    public bool Aktiv => _einstellungen.Enabled;

    /// <summary>Ob die Fenster gerade bedienbar (ziehbar) sind.</summary>
    public bool Bearbeiten
    {
        get => _bearbeiten;
        // Pushes the state to all open windows and updates the hint. On every set to false,
        // including a redundant one, it records positions and calls _sichern.
        private set
        {
            _bearbeiten = value;
            foreach (var fenster in _fenster.Values) fenster.Bearbeiten = value;
            _hinweis?.Invoke(value
                ? Sprache.T("Overlays entsperrt — anfassen und ziehen. Strg + Alt + Umschalt + O setzt sie wieder fest.")
                : string.Empty);
            if (!value) LagenSichern();
        }
    }

    /// <summary>Offene Fenster an die Einstellungen angleichen (aufmachen, zumachen,
    /// Transparenz, Skalierung).</summary>
    public void Anwenden()
    {
        foreach (var art in Enum.GetValues<OverlayArt>())
        {
            // Visibility is matched by the enum value's name in Sichtbar.
            if (_einstellungen.Enabled && _einstellungen.Sichtbar.Contains(art.ToString()))
                Zeigen(art);
            else
                Schliessen(art);
        }

        foreach (var (art, fenster) in _fenster)
        {
            // Opacity is clamped to 0.2–1, so a stored 0.1 becomes 0.2 and 1.5 becomes 1.
            fenster.Opacity = Math.Clamp(_einstellungen.Opacity, 0.2, 1);
            fenster.Skalierung = _einstellungen.SkalierungVon(art.ToString());
        }

        // With no windows left, edit mode is switched off, which also triggers a save of
        // positions.
        if (_fenster.Count == 0) Bearbeiten = false;
    }

    public void Umschalten()
    {
        _einstellungen.Enabled = !_einstellungen.Enabled;
        // Edit mode ends before Anwenden closes the windows, so their positions are recorded and
        // saved while they are still open.
        if (!_einstellungen.Enabled) Bearbeiten = false;
        Anwenden();
    }

    public void BearbeitenUmschalten()
    {
        // Toggling does nothing when overlays are off or no window is open.
        if (!_einstellungen.Enabled || _fenster.Count == 0) return;
        Bearbeiten = !_bearbeiten;
    }

    /// <summary>Aktuelle Fensterlagen in die Einstellungen übernehmen (ohne Speichern).</summary>
    public void LagenMerken()
    {
        // Only updates the settings object; persisting is left to the _sichern callback.
        foreach (var (art, fenster) in _fenster) _einstellungen.Lagen[art.ToString()] = fenster.Lage();
    }

    private void LagenSichern()
    {
        LagenMerken();
        _sichern?.Invoke();
    }

    public void Dispose()
    {
        LagenMerken();
        foreach (var fenster in _fenster.Values.ToList()) fenster.Close();
        _fenster.Clear();
    }

    private void Zeigen(OverlayArt art)
    {
        // An already open window is left alone, so calling Anwenden repeatedly creates no
        // duplicates.
        if (_fenster.ContainsKey(art)) return;

        var fenster = new OverlayWindow(art, _datenquelle);
        // Show comes first so the window has a handle for its extended styles and a measured
        // ActualHeight for the stacking step below.
        fenster.Show();
        fenster.Skalierung = _einstellungen.SkalierungVon(art.ToString());
        var gemerkt = _einstellungen.Lagen.GetValueOrDefault(art.ToString());
        fenster.LageWiederherstellen(gemerkt, _naechstesTop);
        fenster.Bearbeiten = _bearbeiten;
        // Each move writes the new position into the settings at once, without persisting it.
        fenster.LocationChanged += (_, _) => _einstellungen.Lagen[art.ToString()] = fenster.Lage();

        // Only windows placed by stacking advance _naechstesTop; restored windows keep their
        // stored spot.
        if (gemerkt is null) _naechstesTop = fenster.Top + fenster.ActualHeight + 8;
        _fenster[art] = fenster;
    }

    private void Schliessen(OverlayArt art)
    {
        // Closing an art that isn't open is a no-op, and the position is captured before the
        // window closes.
        if (!_fenster.Remove(art, out var fenster)) return;
        _einstellungen.Lagen[art.ToString()] = fenster.Lage();
        fenster.Close();
    }
}

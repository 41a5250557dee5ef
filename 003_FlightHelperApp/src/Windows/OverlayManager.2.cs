/*
 * Keeps at most one OverlayWindow per OverlayArt open and keeps their positions in the shared
 * OverlaySettings object. Anwenden reconciles open windows with the settings: it opens overlays
 * that are enabled and listed in Sichtbar, closes the rest, and pushes opacity and per-overlay
 * scale to every open window. Positions go into Lagen, keyed by the enum name, whenever a window
 * moves or closes. They are handed to the sichern callback only when editing is locked again.
 * Every open or newly opened window follows the one shared Bearbeiten value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using FlightHelper.App.Settings;

namespace FlightHelper.App.Windows;

/// <summary>
/// Öffnet und schließt die Overlays und merkt sich ihre Lagen.
/// </summary>
public sealed class OverlayManager : IDisposable
{
    /// <summary>
    /// An entry exists exactly while its window is open here; Zeigen and Schliessen use it to avoid
    /// opening twice or closing what is not open.
    /// </summary>
    private readonly Dictionary<OverlayArt, OverlayWindow> _fenster = new();
    private object _datenquelle;
    private OverlaySettings _einstellungen;
    private readonly Action? _sichern;
    private readonly Action<string>? _hinweis;
    private bool _bearbeiten;
    /// <summary>
    /// Wohin das nächste Overlay ohne gemerkte Lage kommt: unter die bisherigen.
    /// </summary>
    private double _naechstesTop;

    public OverlayManager(object datenquelle, OverlaySettings einstellungen, Action? sichern = null, Action<string>? hinweis = null)
    {
        _datenquelle = datenquelle;
        _einstellungen = einstellungen;
        _sichern = sichern;
        _hinweis = hinweis;
        // Starts 24 units below the top of the primary work area. Each overlay placed without a
        // stored position pushes it down past that overlay plus 8.
        _naechstesTop = SystemParameters.WorkArea.Top + 24;
    }

    public bool Aktiv => _einstellungen.Enabled;

    public bool Bearbeiten
    {
        get => _bearbeiten;
        private set
        {
            _bearbeiten = value;
            foreach (var fenster in _fenster.Values)
                fenster.Bearbeiten = value;

            // An empty hint clears the message when editing ends.
            _hinweis?.Invoke(value
                ? "Overlays entsperrt — anfassen und ziehen. Strg + Alt + Umschalt + O setzt sie wieder fest."
                : string.Empty);

            // Festsetzen heißt: die neuen Lagen sind gemeint.
            if (!value)
                LagenSichern();
        }
    }

    public void Anwenden()
    {
        foreach (OverlayArt art in Enum.GetValues<OverlayArt>())
        {
            if (_einstellungen.Enabled && _einstellungen.Sichtbar.Contains(art.ToString()))
                Zeigen(art);
            else
                Schliessen(art);
        }

        // Die Deckkraft gilt für alle Overlays gleich, die Größe je Overlay, auch für die seit dem Start stehenden.
        foreach (var (art, fenster) in _fenster)
        {
            // Opacity is clamped: a stored 0.05 becomes 0.2 and 1.5 becomes 1.0, so an overlay
            // never fades out completely.
            fenster.Opacity = Math.Clamp(_einstellungen.Opacity, 0.2, 1.0);
            fenster.Skalierung = _einstellungen.SkalierungVon(art.ToString());
        }

        // Was aus ist, ist nicht im Bearbeiten.
        if (_fenster.Count == 0)
            Bearbeiten = false;
    }

    /// <summary>Schaltet die Overlays an und aus.</summary>
    public void Umschalten()
    {
        _einstellungen.Enabled = !_einstellungen.Enabled;
        // Locking first saves the current positions through the callback, before Anwenden closes
        // the windows.
        if (!_einstellungen.Enabled)
            Bearbeiten = false;
        Anwenden();
    }

    /// <summary>Entsperrt die Overlays zum Ziehen oder setzt sie wieder fest.</summary>
    public void BearbeitenUmschalten()
    {
        // Nothing to drag when overlays are off or none is open, so the mode stays unchanged.
        if (!_einstellungen.Enabled || _fenster.Count == 0)
            return;

        Bearbeiten = !_bearbeiten;
    }

    /// <summary>
    /// Die aktuellen Lagen ins Einstellungsobjekt legen, ohne sie zu sichern.
    /// </summary>
    public void LagenMerken()
    {
        foreach (var (art, fenster) in _fenster)
            _einstellungen.Lagen[art.ToString()] = fenster.Lage();
    }

    private void LagenSichern()
    {
        LagenMerken();
        _sichern?.Invoke();
    }

    public void Dispose()
    {
        // Die letzten Lagen bleiben für den nächsten Start erhalten.
        LagenMerken();

        // Iterates over a copied list of the windows, then empties the dictionary once all are
        // closed.
        foreach (var fenster in _fenster.Values.ToList())
            fenster.Close();

        _fenster.Clear();
    }

    private void Zeigen(OverlayArt art)
    {
        if (_fenster.ContainsKey(art))
            return;

        var fenster = new OverlayWindow(art, _datenquelle);
        fenster.Show();
        fenster.Skalierung = _einstellungen.SkalierungVon(art.ToString());

        // Die zuletzt gezogene Position gewinnt gegen die automatische unter dem letzten Overlay.
        var lage = _einstellungen.Lagen.GetValueOrDefault(art.ToString());
        fenster.LageWiederherstellen(lage, _naechstesTop);
        fenster.Bearbeiten = _bearbeiten;

        // Every move writes the position into Lagen at once, so a dragged position is kept even if
        // the app ends without locking.
        fenster.LocationChanged += (_, _) => _einstellungen.Lagen[art.ToString()] = fenster.Lage();

        // Only an auto-placed overlay advances the stacking point. ActualHeight is available
        // because the window was shown above. Example: Top 48 and height 120 give a next top of
        // 176.
        if (lage is null)
            _naechstesTop = fenster.Top + fenster.ActualHeight + 8;

        _fenster[art] = fenster;
    }

    private void Schliessen(OverlayArt art)
    {
        // Remove returns false for a kind that is not open, so closing it again does nothing.
        if (!_fenster.Remove(art, out var fenster))
            return;

        // Die letzte Lage merken, bevor das Fenster geht.
        _einstellungen.Lagen[art.ToString()] = fenster.Lage();
        fenster.Close();
    }
}

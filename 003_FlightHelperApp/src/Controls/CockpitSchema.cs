/*
 * Shows the cockpit switches as tiles on a fixed 1000×500 canvas. The constructor builds, once,
 * the group headings and one tile per layout zone that has a switch catalogue entry, keeping each
 * tile's border and value text in _zonen under the zone id. Every change of Zustand or AktiveZone
 * runs Auffrischen, which rewrites the value, colour and border of all tiles.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FlightHelper.Core.Model;
using FlightHelper.Core.Steuerung;

namespace FlightHelper.App.Controls;

/// <summary>
/// Schaltpult-Schema: die Zonen an ihrem Ort als Kachel mit der Stellung,
/// die aktive Zone farbig umrandet. Farben aus Theme-Werten.
/// </summary>
public sealed class CockpitSchema : Canvas
{
    /// <summary>
    /// The callback runs only when a different value is set, so changing fields of the same
    /// AircraftState does not refresh the tiles.
    /// </summary>
    public static readonly DependencyProperty ZustandProperty =
        DependencyProperty.Register(nameof(Zustand), typeof(AircraftState), typeof(CockpitSchema),
            new PropertyMetadata(null, (d, _) => ((CockpitSchema)d).Auffrischen()));

    public static readonly DependencyProperty AktiveZoneProperty =
        DependencyProperty.Register(nameof(AktiveZone), typeof(string), typeof(CockpitSchema),
            new PropertyMetadata(string.Empty, (d, _) => ((CockpitSchema)d).Auffrischen()));

    public AircraftState? Zustand
    {
        get => (AircraftState?)GetValue(ZustandProperty);
        set => SetValue(ZustandProperty, value);
    }

    /// <summary>Kennung der gerade eingestellten Zone — bekommt den Zielrahmen.</summary>
    public string AktiveZone
    {
        get => (string)GetValue(AktiveZoneProperty);
        set => SetValue(AktiveZoneProperty, value);
    }

    /// <summary>
    /// Zone ids compared case-sensitively, the same way AktiveZone is matched.
    /// </summary>
    private readonly Dictionary<string, Zonenanzeige> _zonen = new(StringComparer.Ordinal);

    public CockpitSchema()
    {
        Width = 1000;
        Height = 500;
        Background = Brushes.Transparent;
        // Bauen must run first because Auffrischen touches only tiles in _zonen; with no Zustand
        // yet every value shows "—".
        Bauen();
        Auffrischen();
    }

    private void Bauen()
    {
        foreach ((string gruppe, double hoehe) in Cockpitlayout.Gruppen)
        {
            var text = new TextBlock { Text = gruppe, FontSize = 12, FontWeight = FontWeights.SemiBold, Foreground = Pinsel("MutedBrush") };
            SetLeft(text, 32);
            SetTop(text, hoehe);
            Children.Add(text);
        }

        foreach (Cockpitzone zone in Cockpitlayout.Zonen)
        {
            // Ohne Katalogeintrag keine Kachel.
            Schalter? schalter = Schalterliste.Alle.FirstOrDefault(s => s.Kennung == zone.Kennung);
            // A zone without a matching switch gets no tile and can never be highlighted.
            if (schalter is null) continue;

            var schild = new TextBlock { Text = schalter.Anzeigename, FontSize = 12, Foreground = Pinsel("MutedBrush"), TextTrimming = TextTrimming.CharacterEllipsis };
            var wert = new TextBlock { Text = "—", FontSize = 16, FontWeight = FontWeights.SemiBold, Foreground = Pinsel("TextBrush"), Margin = new Thickness(0, 1, 0, 0), TextTrimming = TextTrimming.CharacterEllipsis };
            var rahmen = new Border
            {
                Width = zone.Breite, Height = zone.Hoehe,
                CornerRadius = new CornerRadius(6),
                BorderThickness = new Thickness(1),
                BorderBrush = Pinsel("LineBrush"),
                Background = Pinsel("TileBrush"),
                Padding = new Thickness(8, 5, 8, 5),
                Child = new StackPanel { Children = { schild, wert } }
            };
            SetLeft(rahmen, zone.X);
            SetTop(rahmen, zone.Y);
            Children.Add(rahmen);
            // A repeated zone id replaces the entry, so the earlier tile stays on the canvas but
            // is no longer refreshed.
            _zonen[zone.Kennung] = new Zonenanzeige(schalter, rahmen, wert);
        }
    }

    private void Auffrischen()
    {
        AircraftState? z = Zustand;
        // A null zone id is treated as empty and then matches no tile unless a zone id is itself
        // empty.
        string zuletztEingestellt = AktiveZone ?? string.Empty;
        foreach ((string kennung, Zonenanzeige zonenanzeige) in _zonen)
        {
            (Schalter schalter, Border rahmen, TextBlock wert) = zonenanzeige;

            // When the switch reports the state as active, its value is drawn in the accent
            // colour.
            bool aktiv = z is not null && schalter.IstAktiv(z);
            wert.Text = z is null ? "—" : schalter.Jetzt(z);
            wert.Foreground = aktiv ? Pinsel("AccentBrush") : Pinsel("TextBrush");

            // Only the tile of the last set zone gets the thicker accent border and the darker
            // background.
            bool ziel = kennung == zuletztEingestellt;
            rahmen.BorderBrush = ziel ? Pinsel("AccentBrush") : Pinsel("LineBrush");
            rahmen.BorderThickness = new Thickness(ziel ? 2 : 1);
            rahmen.Background = ziel ? Hinterlegt : Pinsel("TileBrush");
        }
    }

    /// <summary>
    /// Missing theme keys fall back to gray.
    /// </summary>
    private Brush Pinsel(string schluessel) => TryFindResource(schluessel) as Brush ?? Brushes.Gray;

    private sealed record Zonenanzeige(Schalter Schalter, Border Rahmen, TextBlock Stellung);

    /// <summary>
    /// Fixed highlight colour, not taken from the theme and shared by all instances.
    /// </summary>
    private static readonly SolidColorBrush Hinterlegt = new(Color.FromRgb(27, 46, 40));
}

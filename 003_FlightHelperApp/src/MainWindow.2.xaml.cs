/*
 * Connects the main view model to every remote input and handles tile rearranging, map enlargement
 * and the window's lifetime. The constructor sets the data context and the scale.
 * OnSourceInitialized restores the placement and runs StartRemoteControl, so _remote and the
 * helpers exist only from then on. Hotkeys, voice, joystick and the local server all send commands
 * through _remote.Execute. Voice and joystick callbacks are passed through Dispatcher.BeginInvoke
 * before they touch the view model. Closing stores the placement and overlay positions, and
 * OnClosed disposes the helpers.
 */
using FlightHelper.App.Remote;
using FlightHelper.App.Settings;
using FlightHelper.App.ViewModels;
using FlightHelper.App.Windows;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FlightHelper.App;

/// <summary>
/// Das Hauptfenster: Kacheln, Karten, Flughäfen und Checkliste, dazu die Fernsteuerung über Tastenkürzel,
/// Sprache, Joystick und Stream Deck.
/// </summary>
public partial class MainWindow
{
    /// <summary>
    /// These field initializers read App.StartInDemoMode and App.Settings.VoiceName when the window
    /// is constructed, so later changes to those values do not reach these instances.
    /// </summary>
    private readonly MainViewModel _viewModel = new(App.StartInDemoMode);
    private Windows.WindowPlacementService? _placement;
    private readonly Announcer _announcer = new(App.Settings.VoiceName);
    private RemoteControl _remote = null!; // ab OnSourceInitialized gesetzt
    private readonly GlobalHotkeys _hotkeys = new();
    private readonly VoiceControl _voice = new();
    private readonly JoystickInput _joystick = new();
    private LocalServer? _server;
    private OverlayManager? _overlays;
    private Steuerungslernen? _lernen;
    private SteuerungWindow? _steuerungsblatt;
    private CockpitWindow? _cockpit;
    /// <summary>
    /// Drag state: the mouse-down point in window coordinates, the tile waiting to be dragged, and
    /// the tile currently dimmed as a drop target.
    /// </summary>
    private Point _ziehstart;
    private KachelViewModel? _gezogene;
    private FrameworkElement? _markierteKachel;

    public MainWindow()
    {
        InitializeComponent();
        DataContext = _viewModel;
        // Runs once here and again on every Schriftgroesse change.
        VergroesserungAnwenden();
        _viewModel.Ansichten.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(AnsichtenViewModel.Schriftgroesse)) VergroesserungAnwenden();
        };
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        _placement = new Windows.WindowPlacementService(this, App.Settings);
        _placement.Restore();
        StartRemoteControl();
    }

    private void StartRemoteControl()
    {
        // The overlay manager receives callbacks so that it can persist the settings and push hint
        // text into the view model.
        _overlays = new OverlayManager(_viewModel, App.Settings.Overlays,
            () => SettingsStore.Save(App.Settings),
            text => _viewModel.OverlayHinweis = text);
        _overlays.Anwenden();
        // The delegates are read on each use, so learning always sees the current LetzterZustand
        // and the current Steuerungsblatt settings.
        _lernen = new Steuerungslernen(() => _viewModel.LetzterZustand, () => App.Settings.Steuerungsblatt,
            () => SettingsStore.Save(App.Settings));
        _lernen.Gemeldet += text =>
        {
            _announcer.Say(text);
            _viewModel.LastCommand = text;
        };
        // The two window delegates let commands open the control sheet and the cockpit.
        _remote = new RemoteControl(_viewModel, _announcer)
        {
            Overlays = _overlays,
            Lernen = _lernen,
            SteuerungsblattZeigen = SteuerungsblattZeigen,
            CockpitZeigen = CockpitZeigen,
        };
        _viewModel.Announcer = _announcer;

        _remote.Executed += befehl => _viewModel.LastCommand = befehl;

        _hotkeys.Attach(this, _remote.Execute);

        // A recognised phrase is shown as it was heard. A rejected one gets the suffix "nicht
        // ausgeführt".
        _voice.Heard += (text, erkannt) =>
            Dispatcher.BeginInvoke(() => _viewModel.LastCommand = erkannt ? text : $"{text} — nicht ausgeführt");
        _voice.TalkKeyChanged += down => Dispatcher.BeginInvoke(() => _viewModel.Listening = down);
        // Die Mindestsicherheit wird begrenzt, damit ein fehlerhaft gesetzter Schwellwert die Spracherkennung nicht unbrauchbar macht.
        _voice.MinimumConfidence = Math.Clamp(App.Settings.VoiceMinimumConfidence, 0.1, 0.95);
        // A stored 0.02 is raised to 0.1 and 1.0 is lowered to 0.95. The threshold is set before
        // Start, so recognition begins with it.
        _voice.Start(_remote.Execute);

        _joystick.Gedrueckt += druck => JoystickGedrueckt(druck);
        _joystick.Start();

        // The server is given the remote to run commands and BuildStatusPayload to build its
        // status on demand.
        _server = new LocalServer(_remote, BuildStatusPayload);
        _server.Start();
        // Built after every input has started, because it reads IsRunning, RegisteredCount and the
        // device list.
        _viewModel.RemoteStatus = BuildRemoteStatus();
    }

    /// <summary>
    /// The lowercase property names become the payload keys. With no selected checklist item, step
    /// and action are empty and done is false.
    /// </summary>
    private object BuildStatusPayload()
    {
        var checklist = _viewModel.Checklist;
        var done = checklist.SelectedItem;
        return new
        {
            phase = _viewModel.Phase,
            checklist = checklist.ListTitle,
            progress = checklist.ProgressText,
            step = done?.Label ?? string.Empty,
            action = done?.Action ?? string.Empty,
            done = done?.IsDone ?? false,
            radio = _viewModel.RadioAdvice,
            qnh = _viewModel.Qnh,
            callsign = _viewModel.Callsign,
            live = _viewModel.IsLive,
        };
    }

    private string BuildRemoteStatus()
    {
        // The parts are joined with " · ", for example "12 Tastenkürzel · Sprache aus (…) ·
        // Joystick: keiner gefunden". The voice name, model count and hotkey problems appear only
        // when they apply.
        var parts = new List<string> { $"{_hotkeys.RegisteredCount} Tastenkürzel" };
        parts.Add(_voice.IsRunning ? "Sprache: Weckwort „Helfer“ oder Strg+Alt+Leertaste halten" : "Sprache aus (" + _voice.Problem + ")");
        if (_announcer.IsAvailable) parts.Add("Stimme: " + _announcer.VoiceName);
        if (PiperVoice.IsAvailable) parts.Add($"Piper: {PiperVoice.Models.Count} Stimmen");
        parts.Add((_server?.IsRunning ?? false) ? $"Stream Deck: Port {8731}" : "Stream Deck: aus");
        parts.Add(_joystick.Geraete.Count == 0
            ? "Joystick: keiner gefunden"
            : $"Joystick: {_joystick.Geraete.Count} Gerät(e), {App.Settings.Joystick.Belegungen.Count} Knöpfe belegt");
        if (_hotkeys.Problems.Count > 0) parts.Add("belegt: " + string.Join(", ", _hotkeys.Problems));
        return string.Join(" · ", parts);
    }

    protected override void OnContentRendered(EventArgs e)
    {
        base.OnContentRendered(e);
        // Placement is restored a second time once content has rendered.
        _placement?.Restore();
    }

    private void Kachelgruppen_SizeChanged(object sender, SizeChangedEventArgs e) => _viewModel.Ansichten.Bandbreite = e.NewSize.Width;

    private void Kachel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // Outside arrange mode nothing is recorded, so Kachel_MouseMove never starts a drag.
        if (!_viewModel.Ansichten.Anordnen)
        {
            return; // im normalen Betrieb beginnen Klicks keinen Ziehvorgang
        }

        _ziehstart = e.GetPosition(this);
        _gezogene = (sender as FrameworkElement)?.DataContext as KachelViewModel;
    }

    private void Kachel_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
    {
        // A drag starts only while the left button is held, the tile is draggable and the pointer
        // has passed the system minimum drag distance on either axis. If both thresholds were 4, a
        // move of (3,3) starts nothing and (5,0) starts a drag.
        if (_gezogene is null || e.LeftButton != MouseButtonState.Pressed)
        {
            return;
        }

        if (!_gezogene.Ziehbar)
        {
            return;
        }

        var punkt = e.GetPosition(this);
        if (Math.Abs(punkt.X - _ziehstart.X) < SystemParameters.MinimumHorizontalDragDistance &&
            Math.Abs(punkt.Y - _ziehstart.Y) < SystemParameters.MinimumVerticalDragDistance)
        {
            return;
        }

        var ziehen = _gezogene;
        // The field is cleared before DoDragDrop, which runs until the drop. Further mouse moves
        // therefore cannot start a second drag. MarkeLoeschen then undims a target left marked
        // when the drag ended elsewhere.
        _gezogene = null;
        DragDrop.DoDragDrop((DependencyObject)sender, ziehen, DragDropEffects.Move);
        MarkeLoeschen();
    }

    private void Kachel_DragOver(object sender, DragEventArgs e)
    {
        var (ziel, quelle) = ZielUndQuelle(sender, e);
        // Any tile-on-tile drag shows Move, but only a tile of a different kind is dimmed as a
        // target.
        e.Effects = ziel is null || quelle is null ? DragDropEffects.None : DragDropEffects.Move;
        e.Handled = true;
        MarkeLoeschen();
        if (ziel is null || quelle is null || ziel.Art == quelle.Art)
        {
            return;
        }

        if (sender is FrameworkElement kachel)
        {
            _markierteKachel = kachel;
            kachel.Opacity = 0.55;
        }
    }

    private void Kachel_DragLeave(object sender, DragEventArgs e) => MarkeLoeschen();

    private void Kachel_Drop(object sender, DragEventArgs e)
    {
        MarkeLoeschen();
        var (ziel, quelle) = ZielUndQuelle(sender, e);
        if (ziel is null || quelle is null || ziel.Art == quelle.Art)
        {
            return;
        }

        // Die Hälfte der Kachel, auf der der Zeiger niedergeht, entscheidet, ob vor oder hinter ihr eingefügt wird.
        var hintern = sender is FrameworkElement kachel && e.GetPosition(kachel).X > kachel.ActualWidth / 2;
        _viewModel.Ansichten.Verschieben(quelle.Art, ziel.Art, hintern);
        e.Handled = true;
    }

    private static (KachelViewModel? Ziel, KachelViewModel? Quelle) ZielUndQuelle(object sender, DragEventArgs e)
    {
        // Either value is null when the sender or the dragged data is not a tile.
        var ziel = (sender as FrameworkElement)?.DataContext as KachelViewModel;
        var quelle = e.Data.GetDataPresent(typeof(KachelViewModel))
            ? e.Data.GetData(typeof(KachelViewModel)) as KachelViewModel
            : null;
        return (ziel, quelle);
    }

    private void MarkeLoeschen()
    {
        if (_markierteKachel is null)
        {
            return;
        }

        _markierteKachel.Opacity = 1;
        _markierteKachel = null;
    }

    private void AnsichtSpeichern_Click(object sender, RoutedEventArgs e)
    {
        var name = Namensabfrage.Fragen(this, _viewModel.Ansichten.AktiverName);
        // A cancelled or blank name saves nothing.
        if (string.IsNullOrWhiteSpace(name))
        {
            return;
        }

        if (!_viewModel.Ansichten.AlsNeueAnsicht(name))
        {
            // Die mitgelieferten Ansichten können nicht überschrieben werden.
            MessageBox.Show(this,
                "Unter diesem Namen gibt es schon eine mitgelieferte Ansicht. Bitte einen anderen wählen.",
                "Ansicht speichern", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }

    /// <summary>
    /// Die Schriftvergrößerung skaliert das ganze Fenster über die Layouttransformation der Wurzel.
    /// </summary>
    private void VergroesserungAnwenden()
    {
        var faktor = _viewModel.Ansichten.Schriftgroesse;
        // A factor within 0.001 of 1, such as 1.0004, uses the identity. A factor of 1.25 scales
        // layout and text alike.
        Wurzel.LayoutTransform = Math.Abs(faktor - 1) < 0.001
            ? Transform.Identity
            : new ScaleTransform(faktor, faktor);
    }

    private void OverviewMap_Click(object sender, MouseButtonEventArgs e) => _viewModel.Enlarged = EnlargedMap.Overview;
    private void CourseMap_Click(object sender, MouseButtonEventArgs e) => _viewModel.Enlarged = EnlargedMap.Course;
    private void RouteMap_Click(object sender, MouseButtonEventArgs e) => _viewModel.Enlarged = EnlargedMap.Route;
    private void CloseEnlarged_Click(object sender, MouseButtonEventArgs e) => _viewModel.Enlarged = EnlargedMap.None;

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        // Escape is consumed only while a map is enlarged. Otherwise it passes on unchanged.
        if (e.Key == Key.Escape && _viewModel.Enlarged != EnlargedMap.None)
        {
            _viewModel.Enlarged = EnlargedMap.None;
            e.Handled = true;
        }

        base.OnPreviewKeyDown(e);
    }

    private void Settings_Click(object sender, RoutedEventArgs e)
    {
        new SettingsWindow(_viewModel, this, _overlays, _joystick, _hotkeys).ShowDialog();
        // Rebuilt after the modal dialog closes, because the dialog receives the hotkeys and
        // joystick that the status reads.
        _viewModel.RemoteStatus = BuildRemoteStatus();
    }

    /// <summary>
    /// Ein Joystick-Knopf: im Lernmodus lernt ihn das Steuerungsblatt, sonst löst er den hinterlegten Befehl aus.
    /// </summary>
    private void JoystickGedrueckt(Joystickdruck druck)
    {
        Dispatcher.BeginInvoke(() =>
        {
            // The checks run in order. Presses are ignored while the joystick is learning a key,
            // learning mode then takes the press, and a paused joystick ignores it.
            if (_remote is null || _joystick.TasteEinlernen)
            {
                return;
            }

            if (_lernen?.Aktiv == true)
            {
                _lernen.Knopf(druck); // der Lernmodus lernt den Knopf
                return;
            }

            if (!App.Settings.Joystick.Enabled)
            {
                return; // im pausierten Joystick löst auch ein belegter Knopf nichts aus
            }

            // With duplicate Kennung entries, only the first assignment runs. An unassigned button
            // does nothing.
            var belegung = App.Settings.Joystick.Belegungen.FirstOrDefault(b => b.Kennung == druck.Kennung);
            if (belegung is not null)
            {
                _remote.Execute(belegung.Befehl);
            }
        });
    }

    /// <summary>
    /// Öffnet das Steuerungsblatt oder bringt es nach vorn.
    /// </summary>
    private void SteuerungsblattZeigen()
    {
        if (_lernen is null)
        {
            // Before StartRemoteControl there is nothing to show.
            return;
        }

        if (_steuerungsblatt is null)
        {
            _steuerungsblatt = new SteuerungWindow(this, _lernen);
            // Clearing the field on close makes the next call create a fresh window, so at most
            // one exists.
            _steuerungsblatt.Closed += (_, _) => _steuerungsblatt = null;
            _steuerungsblatt.Show(); // modeless
        }
        else
        {
            _steuerungsblatt.Activate();
        }
    }

    /// <summary>
    /// Öffnet das Cockpit-Fenster oder bringt es nach vorn — modeless, damit das Fernsteuern daneben
    /// weiter geht.
    /// </summary>
    private void CockpitZeigen()
    {
        if (_cockpit is null)
        {
            _cockpit = new CockpitWindow(_viewModel, this);
            // Same single-instance pattern as the control sheet.
            _cockpit.Closed += (_, _) => _cockpit = null;
            _cockpit.Show();
        }
        else
        {
            _cockpit.Activate();
        }
    }

    // Die angeklickte Zeile aus ihren Daten ablesen.
    private void Airport_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        if (sender is FrameworkElement { DataContext: AirportListItemViewModel eintrag })
        {
            _viewModel.Airports.Select(eintrag);
        }
    }

    private void ChecklistTick_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        if (sender is FrameworkElement { DataContext: ChecklistItemViewModel eintrag })
        {
            eintrag.Toggle();
        }
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        // While a map is enlarged, the first close only returns to the normal view. The next close
        // really closes the window.
        if (_viewModel.Enlarged != EnlargedMap.None)
        {
            // Erst wieder die Normalansicht
            _viewModel.Enlarged = EnlargedMap.None;
            e.Cancel = true;
            return;
        }

        _placement?.Store();
        _overlays?.LagenMerken();
        base.OnClosing(e);
    }

    protected override void OnClosed(EventArgs e)
    {
        // The helpers are disposed after closing. App.OnExit then saves App.Settings.
        _overlays?.Dispose();
        _viewModel.Dispose();
        _voice.Dispose();
        _joystick.Dispose();
        _hotkeys.Dispose();
        _announcer.Dispose();
        _server?.Dispose();
        base.OnClosed(e);
    }
}

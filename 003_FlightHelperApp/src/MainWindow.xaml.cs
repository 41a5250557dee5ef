/*
 * Main window code-behind that routes several input sources into one command path. Input arrives
 * as voice, global hotkeys, joystick buttons and the local server polled by the Stream Deck, and
 * all of it goes to the RemoteControl's Execute, which reports back through LastCommand. The
 * second constructor can skip startup, which otherwise runs once the window handle exists and
 * builds overlays, control learning, the remote control, the input sources and the server in
 * dependency order. The rest handles tile dragging, scaling, map enlargement, the language switch
 * and shutdown, where a close is first spent on shrinking an enlarged map.
 */
using FlightHelper.App.Remote;
using FlightHelper.App.Settings;
using FlightHelper.App.ViewModels;
using FlightHelper.App.Windows;
using FlightHelper.Core;
using FlightHelper.Core.Model;
using FlightHelper.Core.Sprachen;
using FlightHelper.Sim;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FlightHelper.App;

public partial class MainWindow : Window
{
    private readonly MainViewModel _viewModel;
    private readonly Announcer _announcer = new(App.Settings.VoiceName);
    private readonly GlobalHotkeys _hotkeys = new();
    private readonly VoiceControl _voice = new();
    private readonly JoystickInput _joystick = new();
    private readonly bool _startlogik;
    private WindowPlacementService? _placement;
    private RemoteControl? _remote;
    private LocalServer? _server;
    private OverlayManager? _overlays;
    private Steuerungslernen? _lernen;
    private SteuerungWindow? _steuerungsblatt;
    private CockpitWindow? _cockpit;
    private Point _ziehstart;
    private KachelViewModel? _gezogene;
    private FrameworkElement? _markierteKachel;

    /// <summary>Die zwei Knöpfe unter der Kachelliste sind die Sprachtafel: Die gewählte leuchtet,
    /// die andere ist zum Hinüberklicken da.</summary>
    private void SpracheAnzeigen()
    {
        (Sprache.IstEnglisch ? SpracheEn : SpracheDe).SetResourceReference(Control.ForegroundProperty, "TextBrush");
    }

    /// <summary>Ein Klick auf „Deutsch“ oder „English“ speichert die gewählte Sprache und startet die App
    /// neu; eine vergrößerte Karte wird vorher geschlossen. Lässt sich die Sprache nicht speichern, steht
    /// der Grund in der Rückmeldung.</summary>
    private void Sprache_Click(object sender, RoutedEventArgs e)
    {
        // Only buttons whose Tag holds a language string count; any other sender is ignored.
        if (sender is not Button { Tag: string gewaehlt })
        {
            return;
        }
        var sprache = Sprache.Normieren(gewaehlt);
        // Picking the language already in use neither saves nor restarts.
        if (sprache == Sprache.Aktuell)
        {
            return;
        }
        try
        {
            Sprache.Speichern(sprache);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            _viewModel.LastCommand = Sprache.T("Die Sprache konnte nicht gespeichert werden: {0}", ex.Message);
            return;
        }
        // This must come before Close: OnClosing cancels the close while a map is enlarged, so
        // without it the restart would not happen.
        _viewModel.Enlarged = EnlargedMap.None;
        App.NeuStarten = true;
        Close();
    }

    public MainWindow() : this(new MainViewModel(App.StartInDemoMode), startlogik: true) { }

    /// <summary>
    /// With startlogik false, OnSourceInitialized skips placement, input sources and the server,
    /// and the window only shows the view model.
    /// </summary>
    public MainWindow(MainViewModel viewModel, bool startlogik)
    {
        _viewModel = viewModel;
        _startlogik = startlogik;
        InitializeComponent();
        DataContext = _viewModel;
        SpracheAnzeigen();
        VergroesserungAnwenden();
        // The scaling is applied once here and again on every font-size change, so the layout
        // always follows the current factor.
        _viewModel.Ansichten.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(AnsichtenViewModel.Schriftgroesse))
            {
                VergroesserungAnwenden();
            }
        };
    }

    /// <summary>
    /// By this point the window's HwndSource exists, so the startup work runs here rather than in
    /// the constructor.
    /// </summary>
    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        if (!_startlogik)
        {
            return;
        }
        _placement = new WindowPlacementService(this, App.Settings);
        _placement.Restore();
        StartRemoteControl();
    }

    /// <summary>
    /// Order matters: overlays and learning must exist before RemoteControl receives them. The
    /// status text is built last so it counts what actually started.
    /// </summary>
    private void StartRemoteControl()
    {
        _overlays = new OverlayManager(
            _viewModel,
            App.Settings.Overlays,
            () => SettingsStore.Save(App.Settings),
            text => _viewModel.OverlayHinweis = text);
        _overlays.Anwenden();

        _lernen = new Steuerungslernen(
            () => _viewModel.LetzterZustand,
            () => App.Settings.Steuerungsblatt,
            () => SettingsStore.Save(App.Settings));
        // Learning messages are spoken and also shown as the last command.
        _lernen.Gemeldet += text =>
        {
            _announcer.Say(text);
            _viewModel.LastCommand = text;
        };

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
        // Voice events are queued onto the UI thread with BeginInvoke, so the bound view model is
        // only changed from there. Unrecognized text is shown marked as not executed.
        _voice.Heard += (text, erkannt) => Dispatcher.BeginInvoke(() =>
            _viewModel.LastCommand = erkannt ? text : Sprache.T("{0} — nicht ausgeführt", text));
        _voice.TalkKeyChanged += down => Dispatcher.BeginInvoke(() => _viewModel.Listening = down);
        // Out-of-range settings are pulled into 0.1 to 0.95, e.g. 0.02 becomes 0.1 and 1.0 becomes
        // 0.95.
        _voice.MinimumConfidence = Math.Clamp(App.Settings.VoiceMinimumConfidence, 0.1, 0.95);
        _voice.Start(_remote.Execute);
        _joystick.Gedrueckt += JoystickGedrueckt;
        _joystick.Start();

        // Vom Stream Deck gepollt: der Stand des aktiven Fluges; Befehle gehen an die Fernsteuerung.
        _server = new LocalServer(_remote, BuildStatusPayload);
        _server.Start();

        _viewModel.RemoteStatus = BuildRemoteStatus();
    }

    /// <summary>
    /// This builds an anonymous object with lowercase names from the current checklist, phase,
    /// radio advice, QNH, callsign and connection. With no selected item, punkt and sollstellung
    /// are empty and erledigt is false.
    /// </summary>
    private object BuildStatusPayload()
    {
        var liste = _viewModel.Checklist;
        var punkt = liste.SelectedItem;
        return new
        {
            phase = _viewModel.Phase,
            liste = liste.ListTitle,
            fortschritt = liste.ProgressText,
            punkt = punkt?.Label ?? string.Empty,
            sollstellung = punkt?.Action ?? string.Empty,
            erledigt = punkt?.IsDone ?? false,
            funk = _viewModel.RadioAdvice,
            qnh = _viewModel.Qnh,
            rufzeichen = _viewModel.Callsign,
            verbunden = _viewModel.IsLive,
        };
    }

    /// <summary>
    /// Parts are joined with " · ", e.g. "5 Tastenkürzel · Sprache aus (…) · Stream Deck: aus ·
    /// Joystick: keiner gefunden". Voice and Piper entries appear only when available, and
    /// conflicts only when there are any.
    /// </summary>
    private string BuildRemoteStatus()
    {
        var parts = new List<string> { Sprache.T("{0} Tastenkürzel", _hotkeys.RegisteredCount) };
        parts.Add(_voice.IsRunning
            ? Sprache.T("Sprache: Weckwort „{0}“ oder Strg+Alt+Leertaste halten", VoiceControl.WakeWord)
            : Sprache.T("Sprache aus ({0})", _voice.Problem));
        if (_announcer.IsAvailable)
        {
            parts.Add(Sprache.T("Stimme: {0}", _announcer.VoiceName));
        }
        if (PiperVoice.IsAvailable)
        {
            parts.Add(Sprache.T("Piper: {0} Stimmen", PiperVoice.Models.Count));
        }
        // Before the server exists, _server is null and the part reads "aus".
        parts.Add(_server?.IsRunning == true ? $"Stream Deck: Port {LocalServer.Port}" : Sprache.T("Stream Deck: aus"));
        parts.Add(_joystick.Geraete.Count == 0
            ? Sprache.T("Joystick: keiner gefunden")
            : Sprache.T("Joystick: {0} Gerät(e), {1} Knöpfe belegt", _joystick.Geraete.Count, App.Settings.Joystick.Belegungen.Count));
        if (_hotkeys.Problems.Count > 0)
        {
            parts.Add(Sprache.T("belegt: {0}", string.Join(", ", _hotkeys.Problems)));
        }
        return string.Join(" · ", parts);
    }

    protected override void OnContentRendered(EventArgs e)
    {
        base.OnContentRendered(e);
        // Placement is restored again after the first render. _placement stays null when startup
        // was skipped.
        _placement?.Restore();
    }

    /// <summary>Die Kachelgruppen teilen sich die ganze Breite (<see cref="AnsichtenViewModel.Bandbreite"/>).</summary>
    private void Kachelgruppen_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        _viewModel.Ansichten.Bandbreite = e.NewSize.Width;
    }

    /// <summary>Anordnen: Eine angefasste Kachel an die gezeigte Stelle ziehen — ausgelöst wird erst nach
    /// einem kleinen Mindestweg, damit ein Antippen der Kachel sie wie gewohnt aufklappt.</summary>
    private void Kachel_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // Outside arrange mode, tiles behave like plain buttons and no drag is prepared.
        if (!_viewModel.Ansichten.Anordnen)
        {
            return;
        }
        _ziehstart = e.GetPosition(this);
        _gezogene = (sender as FrameworkElement)?.DataContext as KachelViewModel;
    }

    private void Kachel_MouseMove(object sender, MouseEventArgs e)
    {
        if (_gezogene == null || e.LeftButton != MouseButtonState.Pressed || !_gezogene.Ziehbar)
        {
            return;
        }
        var jetzt = e.GetPosition(this);
        // A drag starts only once the pointer leaves the system drag box on either axis. Smaller
        // movement keeps a click a click.
        if (Math.Abs(jetzt.X - _ziehstart.X) < SystemParameters.MinimumHorizontalDragDistance
            && Math.Abs(jetzt.Y - _ziehstart.Y) < SystemParameters.MinimumVerticalDragDistance)
        {
            return;
        }
        var gezogene = _gezogene;
        // The field is cleared before DoDragDrop, which blocks until the drop ends, so later mouse
        // moves cannot start a second drag.
        _gezogene = null;
        DragDrop.DoDragDrop(sender as DependencyObject ?? this, gezogene, DragDropEffects.Move);
        // The highlight is cleared whether the drop succeeded or was cancelled.
        MarkeLoeschen();
    }

    private void Kachel_DragOver(object sender, DragEventArgs e)
    {
        var (ziel, quelle) = ZielUndQuelle(sender, e);
        // Move is allowed whenever a tile is dragged over a tile, even over itself; only a
        // different tile gets highlighted.
        e.Effects = ziel != null && quelle != null ? DragDropEffects.Move : DragDropEffects.None;
        e.Handled = true;
        // The previous highlight is always reset first, so at most one tile is dimmed at a time.
        MarkeLoeschen();
        if (ziel == null || quelle == null || ziel.Art == quelle.Art)
        {
            return;
        }
        if (sender is FrameworkElement treffer)
        {
            _markierteKachel = treffer;
            treffer.Opacity = 0.55;
        }
    }

    private void Kachel_DragLeave(object sender, DragEventArgs e) => MarkeLoeschen();

    private void Kachel_Drop(object sender, DragEventArgs e)
    {
        MarkeLoeschen();
        var (ziel, quelle) = ZielUndQuelle(sender, e);
        // Dropping a tile onto itself or dropping non-tile data changes nothing.
        if (ziel == null || quelle == null || ziel.Art == quelle.Art)
        {
            return;
        }
        // A drop on the right half places the tile after the target, e.g. width 200 and X 130
        // gives true.
        var rechte = sender is FrameworkElement treffer
                     && e.GetPosition(treffer).X > treffer.ActualWidth / 2;
        _viewModel.Ansichten.Verschieben(quelle.Art, ziel.Art, rechte);
        e.Handled = true;
    }

    private static (KachelViewModel? Ziel, KachelViewModel? Quelle) ZielUndQuelle(object sender, DragEventArgs e)
    {
        var ziel = (sender as FrameworkElement)?.DataContext as KachelViewModel;
        // Data that does not hold a KachelViewModel yields a null source, which blocks the drop.
        var quelle = e.Data.GetDataPresent(typeof(KachelViewModel))
            ? e.Data.GetData(typeof(KachelViewModel)) as KachelViewModel
            : null;
        return (ziel, quelle);
    }

    private void MarkeLoeschen()
    {
        if (_markierteKachel == null)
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
        // False means the name belongs to a built-in view, which is not overwritten.
        if (!_viewModel.Ansichten.AlsNeueAnsicht(name))
        {
            MessageBox.Show(this, Sprache.T("Unter diesem Namen gibt es schon eine mitgelieferte Ansicht. Bitte einen anderen wählen."),
                Sprache.T("Ansicht speichern"), MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }

    /// <summary>Die ganze Anordnung der Kacheln wächst mit dem gewählten Faktor.</summary>
    private void VergroesserungAnwenden()
    {
        var faktor = _viewModel.Ansichten.Schriftgroesse;
        // Factors within 0.001 of 1 use Identity, e.g. 1.0004; 1.25 scales both axes by 1.25.
        // LayoutTransform makes the layout reserve the enlarged size.
        Wurzel.LayoutTransform = Math.Abs(faktor - 1) < 0.001
            ? Transform.Identity
            : new ScaleTransform(faktor, faktor);
    }

    /// <summary>Jede Karte lässt sich per Klick vergrößern; Escape oder ein weiterer Klick schließt sie wieder.</summary>
    private void OverviewMap_Click(object sender, MouseButtonEventArgs e) => _viewModel.Enlarged = EnlargedMap.Overview;
    private void CourseMap_Click(object sender, MouseButtonEventArgs e) => _viewModel.Enlarged = EnlargedMap.Course;
    private void RouteMap_Click(object sender, MouseButtonEventArgs e) => _viewModel.Enlarged = EnlargedMap.Route;
    private void CloseEnlarged_Click(object sender, MouseButtonEventArgs e) => _viewModel.Enlarged = EnlargedMap.None;

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        // Escape is caught in the tunneling phase, before focused controls see it, and is consumed
        // only while a map is enlarged.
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
        // The dialog is modal, so the status is rebuilt after it closes, reflecting changed
        // hotkeys, voice or joystick settings.
        _viewModel.RemoteStatus = BuildRemoteStatus();
    }

    /// <summary>Ein Joystickknopf hat dasselbe Ziel wie eine Stream-Deck-Taste.</summary>
    private void JoystickGedrueckt(Joystickdruck druck)
    {
        // Presses are queued onto the UI thread and checked in order: no remote yet or a key being
        // taught in settings swallows them, and active learning takes the press instead of a
        // command.
        Dispatcher.BeginInvoke(() =>
        {
            if (_remote == null || _joystick.TasteEinlernen)
            {
                return;
            }
            if (_lernen?.Aktiv == true)
            {
                _lernen.Knopf(druck);
                return;
            }
            if (!App.Settings.Joystick.Enabled)
            {
                return;
            }
            // When several mappings share the same Kennung, the first one wins.
            var belegung = App.Settings.Joystick.Belegungen
                .FirstOrDefault(b => b.Kennung == druck.Kennung);
            if (belegung == null)
            {
                return;
            }
            _remote.Execute(belegung.Befehl);
        });
    }

    /// <summary>Das Steuerungsblatt öffnen oder, wenn es schon offen ist, nach vorn holen.</summary>
    private void SteuerungsblattZeigen()
    {
        // Without learning, the sheet cannot open; learning only exists after startup ran.
        if (_lernen == null)
        {
            return;
        }
        if (_steuerungsblatt == null)
        {
            _steuerungsblatt = new SteuerungWindow(this, _lernen);
            // Resetting the field on close makes the next call create a new window instead of
            // activating a closed one.
            _steuerungsblatt.Closed += (_, _) => _steuerungsblatt = null;
            _steuerungsblatt.Show();
        }
        else
        {
            _steuerungsblatt.Activate();
        }
    }

    private void CockpitZeigen()
    {
        if (_cockpit == null)
        {
            _cockpit = new CockpitWindow(_viewModel, this);
            // The same close reset applies here; the cockpit does not depend on startup.
            _cockpit.Closed += (_, _) => _cockpit = null;
            _cockpit.Show();
        }
        else
        {
            _cockpit.Activate();
        }
    }

    private void Airport_Click(object sender, MouseButtonEventArgs e)
    {
        if (sender is FrameworkElement { DataContext: AirportListItemViewModel item })
        {
            _viewModel.Airports.Select(item);
        }
    }

    private void ChecklistTick_Click(object sender, MouseButtonEventArgs e)
    {
        if (sender is FrameworkElement { DataContext: ChecklistItemViewModel item })
        {
            // Clicking the tick mark toggles the item, so a done item becomes open again.
            item.Toggle();
        }
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
        // The first close request only shrinks the enlarged map and is cancelled; a second one
        // closes the window.
        if (_viewModel.Enlarged != EnlargedMap.None)
        {
            _viewModel.Enlarged = EnlargedMap.None;
            e.Cancel = true;
            return;
        }
        // Placement and overlay positions are stored while the window still exists.
        _placement?.Store();
        _overlays?.LagenMerken();
        base.OnClosing(e);
    }

    protected override void OnClosed(EventArgs e)
    {
        // Members created only during startup are disposed through null checks; the rest always
        // exist.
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

/*
 * Builds and runs the settings window, which writes every change straight into the shared
 * App.Settings object and saves it through SettingsStore.Save. The constructor fills each section
 * from the stored settings while _laedt is true, so the change handlers fired by that filling
 * return early instead of saving. Keyboard shortcuts and joystick buttons are learned in two
 * steps: a click arms a learn mode, and the next key or joystick press is checked and stored.
 * Optional services (overlays, joystick, hotkeys, views) may be null; every use checks for that,
 * and the matching controls then stay inert or disabled. OnClosed ends any learn mode and detaches
 * from the joystick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using FlightHelper.App.Darstellung;
using FlightHelper.App.Licensing;
using FlightHelper.App.Remote;
using FlightHelper.App.Settings;
using FlightHelper.App.ViewModels;
using FlightHelper.Core.Ansichten;
using FlightHelper.Core.Darstellung;
using FlightHelper.Core.Input;
using FlightHelper.Core.Sprachen;
using Licensing;
using Microsoft.Win32;

namespace FlightHelper.App.Windows;

/// <summary>
/// Einstellungsfenster: Lizenz, Sprachsteuerung, Tastenkürzel, Joystick, Farben, Ansichten und Overlays.
/// </summary>
public partial class SettingsWindow : Window
{
    /// <summary>
    /// Redrawn or re-applied after overlay settings change; null when the caller passes none, and
    /// then the unlock button does nothing.
    /// </summary>
    private readonly OverlayManager? _overlays;
    /// <summary>
    /// Source of joystick presses and of the device list; the window subscribes to its Gedrueckt
    /// event in FuelleJoystick and unsubscribes in OnClosed.
    /// </summary>
    private readonly JoystickInput? _joystick;
    /// <summary>
    /// Owner of the registered global shortcuts; paused while a shortcut is learned and
    /// re-registered through NeuAnmelden afterwards.
    /// </summary>
    private readonly GlobalHotkeys? _hotkeys;
    /// <summary>
    /// Null whenever the DataContext is not a MainViewModel; then the whole view section is
    /// disabled and its handlers return at once.
    /// </summary>
    private readonly AnsichtenViewModel? _ansichten;

    // Während die Elemente mit Werten gefüllt werden, sind Änderungs-Ereignisse noch gesperrt —
    // sonst würden sie jede Einstellung beim Öffnen einmal zurückschreiben.
    private bool _laedt = true;
    /// <summary>
    /// True while the joystick learn mode waits for a button press; kept in step with
    /// _joystick.TasteEinlernen by JoystickEinlernen_Click and LernenBeenden.
    /// </summary>
    private bool _lerntTaste;
    /// <summary>
    /// The command whose keyboard shortcut is being learned, or null when no learning is in
    /// progress; OnPreviewKeyDown only swallows keys while this is set.
    /// </summary>
    private AppCommand? _lerntKuerzel;

    /// <summary>
    /// Dependency property so XAML can bind the visibility of the explanation texts; it defaults to
    /// Visible until ErklaerungenAnwenden applies the stored setting.
    /// </summary>
    public static readonly DependencyProperty ErklaerungenSichtbarProperty =
        DependencyProperty.Register(nameof(ErklaerungenSichtbar), typeof(Visibility), typeof(SettingsWindow),
            new PropertyMetadata(Visibility.Visible));

    /// <summary>
    /// The service arguments are optional, so callers can open the window with only a view model
    /// and an owner.
    /// </summary>
    public SettingsWindow(object viewModel, Window owner,
        OverlayManager? overlays = null, JoystickInput? joystick = null,
        GlobalHotkeys? hotkeys = null)
    {
        // Must run first: every later step touches named elements that InitializeComponent
        // creates.
        InitializeComponent();
        DataContext = viewModel;
        Owner = owner;
        _overlays = overlays;
        _joystick = joystick;
        _hotkeys = hotkeys;
        // Views can only be edited when the view model is a MainViewModel; any other object leaves
        // _ansichten null.
        _ansichten = (viewModel as MainViewModel)?.Ansichten;

        // Called again after every learn or reset step; here it shows the current bindings with
        // the button text "Ändern" because no command is being learned yet.
        FuelleKuerzel();
        // The wake word is substituted into the {0} placeholder after the template has gone
        // through Sprache.T, so translations keep the placeholder.
        VoiceHint.Text = Sprache.T("Sag „{0}, abhaken“ — oder halte Strg+Alt+Leertaste gedrückt und sag nur „abhaken“.", VoiceControl.WakeWord);

        // Voice rows leave the Keys column empty; the phrases of each command are joined with a
        // middle dot, so phrases "abhaken" and "check" show as "abhaken · check".
        CommandList.ItemsSource = VoiceControl.Vocabulary
            .Select(v => new Row(string.Empty, Describe(v.Command), string.Join(" · ", v.Phrases)))
            .ToList();

        // The fill calls run while _laedt is still true, so the change events they raise are
        // ignored by the handlers.
        FillAbout();
        ZeigeLizenz();
        // Setting IsChecked fires Erklaerungen_Changed, which copies the same value back and
        // applies it but skips the save because _laedt is still true.
        ErklaerungenAn.IsChecked = App.Settings.ErklaerungenZeigen;
        ErklaerungenAnwenden();
        FuelleFarben();
        FuelleAnsichten();
        FuelleOverlays();
        FuelleJoystick();
        // From here on, every change event is treated as a user edit and saved.
        _laedt = false;

        // Scrolls the content to its top once the window is shown, whatever position the layout
        // would otherwise start at.
        Loaded += (_, _) => Inhalt.ScrollToTop();
    }

    /// <summary>
    /// CLR wrapper around the dependency property; reads and writes go through GetValue and
    /// SetValue so bindings see the change.
    /// </summary>
    public Visibility ErklaerungenSichtbar
    {
        get => (Visibility)GetValue(ErklaerungenSichtbarProperty);
        set => SetValue(ErklaerungenSichtbarProperty, value);
    }

    /// <summary>
    /// Maps the stored boolean to Visible or Collapsed; Collapsed also removes the space the
    /// explanation texts take up.
    /// </summary>
    private void ErklaerungenAnwenden()
        => ErklaerungenSichtbar = App.Settings.ErklaerungenZeigen ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>
    /// Applies the visibility at once even while loading, but only saves after loading has
    /// finished.
    /// </summary>
    private void Erklaerungen_Changed(object sender, RoutedEventArgs e)
    {
        App.Settings.ErklaerungenZeigen = ErklaerungenAn.IsChecked == true;
        ErklaerungenAnwenden();
        if (_laedt) return;
        SettingsStore.Save(App.Settings);
    }

    /// <summary>
    /// Builds one two-column row per assembly attribute into AboutPanel; attributes that are
    /// missing or empty yield an empty string and are filtered out.
    /// </summary>
    private void FillAbout()
    {
        // Reads the attributes of the assembly this code runs in.
        var assembly = System.Reflection.Assembly.GetExecutingAssembly();
        // Local helper: returns the selected text of attribute T, or an empty string when the
        // assembly carries no such attribute.
        string Attribut<T>(Func<T, string> wahl) where T : Attribute
            => assembly.GetCustomAttribute<T>() is { } a ? wahl(a) : string.Empty;

        foreach (var (label, value) in new[]
        {
            (Sprache.T("Programm"), Attribut<AssemblyProductAttribute>(a => a.Product)),
            ("Version", Attribut<AssemblyInformationalVersionAttribute>(a => a.InformationalVersion).Split('+')[0]),
            (Sprache.T("Autor"), Attribut<AssemblyCompanyAttribute>(a => a.Company)),
            (Sprache.T("Hinweis"), Sprache.T(Attribut<AssemblyCopyrightAttribute>(a => a.Copyright))),
        }.Where(z => z.Item2.Length > 0))
        {
            // A fixed 120-pixel label column keeps every value starting at the same horizontal
            // position.
            var zeile = new Grid { Margin = new Thickness(0, 2, 0, 2) };
            zeile.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(120) });
            zeile.ColumnDefinitions.Add(new ColumnDefinition());

            // Brushes are looked up as resources so the rows follow the active colour scheme's
            // resource values.
            var name = new TextBlock { Text = label, FontSize = 12, Foreground = (Brush)FindResource("MutedBrush") };
            var wert = new TextBlock { Text = value, FontSize = 12, TextWrapping = TextWrapping.Wrap, Foreground = (Brush)FindResource("TextBrush") };
            Grid.SetColumn(wert, 1);

            zeile.Children.Add(name);
            zeile.Children.Add(wert);
            AboutPanel.Children.Add(zeile);
        }
    }

    // ---- Was ein Befehl heißt -----------------------------------------------------------------

    private static string Describe(AppCommand command) => command switch
    {
        AppCommand.TickAndAdvance => Sprache.T("Punkt abhaken und weiterrücken"),
        AppCommand.NextItem => Sprache.T("Ein Punkt weiter"),
        AppCommand.PreviousItem => Sprache.T("Ein Punkt zurück"),
        AppCommand.NextList => Sprache.T("Nächste Checkliste"),
        AppCommand.PreviousList => Sprache.T("Vorherige Checkliste"),
        AppCommand.ResetTicks => Sprache.T("Alle Haken zurücksetzen"),
        AppCommand.ReadItem => Sprache.T("Aktuellen Punkt vorlesen"),
        AppCommand.ReadHelp => Sprache.T("Erklärung vorlesen"),
        AppCommand.ReadPhase => Sprache.T("Flugphase ansagen"),
        AppCommand.ReadRadio => Sprache.T("Funk ansagen"),
        AppCommand.ReadAltimeter => Sprache.T("QNH und Höhenmesser ansagen"),
        AppCommand.ReadCallsign => Sprache.T("Rufzeichen buchstabieren"),
        AppCommand.ReadNumbers => Sprache.T("Höhe, Fahrt und Kurs ansagen"),
        AppCommand.ShowOverview => Sprache.T("Übersichtskarte groß"),
        AppCommand.ShowCourse => Sprache.T("Kurskarte groß"),
        AppCommand.ShowRoute => Sprache.T("Flugroute groß"),
        AppCommand.CloseMap => Sprache.T("Karte schließen"),
        AppCommand.Silence => Sprache.T("Sprachausgabe abbrechen"),
        AppCommand.ShowEmergency => Sprache.T("Notverfahren anzeigen"),
        AppCommand.SetAltimeter => Sprache.T("Höhenmesser aufs QNH stellen (setzt im Sim)"),
        AppCommand.SetRadio => Sprache.T("Vorgeschlagene Frequenz auf COM 1 Standby (setzt im Sim)"),
        AppCommand.SetTransponder => Sprache.T("Transponder auf 7000 stellen (setzt im Sim)"),
        AppCommand.SetRadioAtis => Sprache.T("Bandansage auf COM 1 Standby"),
        AppCommand.SetRadioGround => Sprache.T("Rollkontrolle auf COM 1 Standby"),
        AppCommand.SetRadioTower => Sprache.T("Turm auf COM 1 Standby"),
        AppCommand.ToggleOverlays => Sprache.T("Overlays ein/aus"),
        AppCommand.EditOverlays => Sprache.T("Overlays verschieben (an/aus)"),
        AppCommand.ToggleControlLearning => Sprache.T("Steuerung lernen: an/aus"),
        AppCommand.ShowControls => Sprache.T("Steuerung"),
        AppCommand.ShowCockpit => Sprache.T("Schema-Cockpit mit den Schalterstellungen"),
        _ => command.ToString(),
    };

    // ---- Tasten und Joystick neu belegen ------------------------------------------------------
    //
    // Wer das im MSFS verwendet, kämpft mit dessen eigenen Tasten, die oft genau dieselben sind
    // wie unsere (F7 ruft im Simulator die ATC-Liste auf). Deshalb: an einem Befehl auf „Ändern“
    // drücken, die gewünschte Taste drücken, fertig.

    private static List<Tastenbelegung> EigeneKuerzel => App.Settings.Tastenkuerzel;

    /// <summary>
    /// Rebuilds the shortcut list from scratch each time; GlobalHotkeys.Belegung combines the
    /// user's own entries with the rest, and shortcuts the hotkey service reported as rejected get
    /// a warning note.
    /// </summary>
    private void FuelleKuerzel()
    {
        // Without a hotkey service there are no rejection reports, so an empty array is used
        // instead of null.
        var abgelehnt = _hotkeys?.Problems ?? Array.Empty<string>();
        HotkeyList.ItemsSource = GlobalHotkeys.Belegung(EigeneKuerzel)
            .Select(b => new KuerzelRow(
                b.Command,
                b.Display,
                Describe(b.Command),
                Vermerk(b, abgelehnt),
                _lerntKuerzel == b.Command ? Sprache.T("Abbrechen") : Sprache.T("Ändern")))
            .ToList();
        // The reset button is enabled only while at least one user-defined entry exists, since
        // Merken stores none for factory shortcuts.
        KuerzelZuruecksetzen.IsEnabled = EigeneKuerzel.Count > 0;
    }

    /// <summary>
    /// Produces the note column: a warning when the shortcut's display text is in the rejected
    /// list, a "chosen by you" note when it differs from the factory shortcut, otherwise an empty
    /// string.
    /// </summary>
    private static string Vermerk(HotkeyBinding binding, IReadOnlyList<string> abgelehnt)
    {
        // Comparison is by the display text, so the rejected list and the binding must format the
        // same combination identically.
        if (abgelehnt.Contains(binding.Display))
            return Sprache.T("⚠ Windows hat dieses Kürzel nicht vergeben — ein anderes Programm hat es schon. Wähle eine andere Kombination.");

        // Commands without a factory shortcut, or still on it, get no note.
        var werk = GlobalHotkeys.Defaults.FirstOrDefault(d => d.Command == binding.Command);
        if (werk is null || werk.Display == binding.Display) return string.Empty;
        return Sprache.T("selbst gewählt · Werkskürzel war {0}", werk.Display);
    }

    /// <summary>
    /// The button's Tag carries the AppCommand of its row; clicks from elements without such a Tag
    /// are ignored.
    /// </summary>
    private void KuerzelAendern_Click(object sender, RoutedEventArgs e)
    {
        // Any learn in progress is ended first, which re-registers the shortcuts; for a different
        // row the code then falls through and starts learning that command, overwriting the cancel
        // text.
        if (sender is not FrameworkElement { Tag: AppCommand command }) return;

        // Noch einmal auf dieselbe Zeile ⇒ abbrechen.
        if (_lerntKuerzel is { } bisher)
        {
            // For the same row nothing else happens: the list is redrawn with its button back to
            // "Ändern" and the method returns.
            KuerzelLernenBeenden();
            KuerzelStatus.Text = Sprache.T("Abgebrochen — es wurde nichts geändert.");
            if (bisher == command)
            {
                FuelleKuerzel();
                return;
            }
        }

        // Must be set before FuelleKuerzel so the redrawn row shows "Abbrechen" for this command.
        _lerntKuerzel = command;

        // Während dieses Fenster zuhört, dürfen die bisherigen Kürzel nicht zuerst feuern —
        // sonst löst die alte Taste mitten beim Lernen ihren Befehl aus.
        _hotkeys?.Pausieren();

        // The prompt names the command by its description so the user can see which row is waiting
        // for a key.
        KuerzelStatus.Text = Sprache.T("Drücke jetzt die Tastenkombination für „{0}“. Esc bricht ab.", Describe(command));
        FuelleKuerzel();
    }

    // Die Taste wird hier abgefangen, nicht von Windows geschluckt.
    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        // Outside learn mode keys pass through normally; inside it every key is marked handled so
        // no button or menu reacts to it.
        if (_lerntKuerzel is null) { base.OnPreviewKeyDown(e); return; }
        e.Handled = true;

        // With Alt held, WPF reports Key.System and puts the real key in SystemKey, so both cases
        // yield the key actually pressed.
        var key = e.Key == Key.System ? e.SystemKey : e.Key;
        // Converts the WPF key to the Windows virtual-key code that the stored bindings and
        // GlobalHotkeys use.
        uint vk = (uint)KeyInterop.VirtualKeyFromKey(key);
        var mods = GedrueckteZusatztasten();

        // Esc ohne Zusatztaste bricht ab.
        if (key == Key.Escape && mods == 0)
        {
            KuerzelLernenBeenden();
            KuerzelStatus.Text = Sprache.T("Abgebrochen — es wurde nichts geändert.");
            FuelleKuerzel();
            return;
        }

        // Noch keine Haupttaste gedrückt — nur Strg, noch nicht loslassen.
        if (Tastenkuerzel.IstNurZusatztaste(vk)) return;

        // Zulaessig rejects combinations with a reason text, which is shown while learn mode stays
        // active for another try.
        if (!Tastenkuerzel.Zulaessig(mods, vk, out var warum))
        {
            KuerzelStatus.Text = warum;
            return;
        }

        // The command is read before any step that could end learning and clear the field.
        var befehl = _lerntKuerzel!.Value;
        // Checks the new combination against the combined bindings by modifier mask and key code;
        // the last lambda picks out the command being relearned, for Kollision to use when judging
        // which binding counts as a clash.
        var belegt = Tastenkuerzel.Kollision(
            GlobalHotkeys.Belegung(EigeneKuerzel), mods, vk,
            b => (b.Modifiers, b.VirtualKey), b => b.Command == befehl);

        // On a clash the learn mode stays active and the message names the command that already
        // holds the combination.
        if (belegt is { } treffer)
        {
            KuerzelStatus.Text = Sprache.T("{0} ist schon für „{1}“ vergeben. Nimm eine andere Kombination.",
                GlobalHotkeys.Anzeige(mods, vk), Describe(treffer.Command));
            return;
        }

        // Store first, then end learning: KuerzelLernenBeenden calls NeuAnmelden, so the
        // registration that follows already uses the saved combination.
        Merken(befehl, mods, vk);
        KuerzelLernenBeenden();

        // Problems is read only after NeuAnmelden has run, so the message follows what that call
        // left there.
        KuerzelStatus.Text = _hotkeys?.Problems.Contains(GlobalHotkeys.Anzeige(mods, vk)) == true
            ? Sprache.T("{0} hat Windows nicht vergeben — ein anderes Programm hat die Kombination bereits. Bitte eine andere wählen.", GlobalHotkeys.Anzeige(mods, vk))
            : Sprache.T("„{0}“ liegt jetzt auf {1}.", Describe(befehl), GlobalHotkeys.Anzeige(mods, vk));

        FuelleKuerzel();
    }

    /// <summary>
    /// Converts WPF's current modifier state into the bit mask used by the bindings; for example,
    /// Ctrl and Shift held give Strg | Umschalt, and no modifier gives 0.
    /// </summary>
    private static uint GedrueckteZusatztasten()
    {
        var m = Keyboard.Modifiers;
        uint r = 0;
        if (m.HasFlag(ModifierKeys.Control)) r |= Zusatztasten.Strg; // MOD_CONTROL
        if (m.HasFlag(ModifierKeys.Alt)) r |= Zusatztasten.Alt; // MOD_ALT
        if (m.HasFlag(ModifierKeys.Shift)) r |= Zusatztasten.Umschalt; // MOD_SHIFT
        if (m.HasFlag(ModifierKeys.Windows)) r |= Zusatztasten.Windows; // MOD_WIN
        return r;
    }

    /// <summary>
    /// Keeps at most one user entry per command: any earlier entry is removed before the new one
    /// may be added.
    /// </summary>
    private void Merken(AppCommand befehl, uint zusatz, uint vk)
    {
        // Removes earlier custom entries for this command even when the new combination matches
        // the factory one.
        EigeneKuerzel.RemoveAll(k => k.Befehl == befehl);
        var werk = GlobalHotkeys.Defaults.FirstOrDefault(d => d.Command == befehl);

        // Zurück aufs Werkskürzel ⇒ nichts speichern.
        if (werk is null || werk.Modifiers != zusatz || werk.VirtualKey != vk)
            EigeneKuerzel.Add(new Tastenbelegung { Befehl = befehl, Zusatztasten = zusatz, Taste = vk });

        // Saved in every case, including when only an old entry was removed.
        SettingsStore.Save(App.Settings);
    }

    // Danach zählt wieder, was vereinbart ist — die neue Kombination liegt sofort darauf.
    private void KuerzelLernenBeenden()
    {
        // Cleared before re-registering, so OnPreviewKeyDown stops swallowing keys.
        _lerntKuerzel = null;
        _hotkeys?.NeuAnmelden();
    }

    /// <summary>
    /// Empties the custom list, so every command falls back to the shortcut GlobalHotkeys.Belegung
    /// gives it without user entries.
    /// </summary>
    private void KuerzelZuruecksetzen_Click(object sender, RoutedEventArgs e)
    {
        // With nothing custom there is nothing to save or redraw.
        if (EigeneKuerzel.Count == 0) return;
        EigeneKuerzel.Clear();
        SettingsStore.Save(App.Settings);
        // Also cancels a running learn and re-registers, so the factory shortcuts take effect at
        // once.
        KuerzelLernenBeenden();
        KuerzelStatus.Text = Sprache.T("Alle Kürzel stehen wieder auf den Werkseinstellungen.");
        FuelleKuerzel();
    }

    // ---- Was auf dem Schirm steht -------------------------------------------------------------

    private void FuelleAnsichten()
    {
        // Without a view model for views the selection box is disabled and the other view controls
        // are left unfilled.
        if (_ansichten is null) { AnsichtWahl.IsEnabled = false; return; }

        AnsichtWahl.ItemsSource = _ansichten.Namen;
        AnsichtWahl.SelectedItem = _ansichten.AktiverName;
        AnsichtFolgtPhase.IsChecked = _ansichten.FolgtFlugphase;
        Anzeigegroesse.Value = _ansichten.Schriftgroesse;
        // Shows the font factor as a percentage, so a factor of 1.1 reads "110 %".
        AnzeigegroesseWert.Text = $"{_ansichten.Schriftgroesse * 100:N0} %";
        Kompaktmodus.IsChecked = _ansichten.Kompakt;

        FuelleKachelauswahl();
    }

    /// <summary>
    /// Rebuilds the tile checkboxes for the active view; called on load and after every view
    /// switch, delete or reset.
    /// </summary>
    private void FuelleKachelauswahl()
    {
        if (_ansichten is null) return;

        KachelAuswahl.Children.Clear();
        var mitgeliefert = _ansichten.Aktive.Mitgeliefert;
        // Built-in views can only be reset and user views only deleted, so exactly one of the two
        // buttons is enabled.
        AnsichtLoeschen.IsEnabled = !mitgeliefert;
        AnsichtZuruecksetzen.IsEnabled = mitgeliefert;
        AnsichtHinweis.Text = mitgeliefert
            ? Sprache.T("Diese Ansicht ist mitgeliefert. Ändern darfst du sie; „Auf Werkszustand zurücksetzen“ holt das Original zurück.")
            : Sprache.T("Diese Ansicht hast du selbst angelegt.");

        // One heading per area in enum order, followed by that area's tiles.
        foreach (var bereich in Enum.GetValues<Kachelbereich>())
        {
            // Only the first heading gets no top margin; every later heading is spaced 10 pixels
            // from the tiles above it.
            KachelAuswahl.Children.Add(new TextBlock
            {
                Text = Bereichsname(bereich),
                Style = (Style)FindResource("TileLabel"),
                Margin = new Thickness(0, KachelAuswahl.Children.Count == 0 ? 0 : 10, 0, 4),
            });

            foreach (var kachel in Kachelliste.ImBereich(bereich))
            {
                // IsChecked is set in the initializer, before the handlers are attached, so
                // building the list never triggers Kachel_Changed.
                var box = new CheckBox
                {
                    Content = kachel.Klartext,
                    Tag = kachel.Art,
                    IsChecked = _ansichten.ZeigtAn(kachel.Art),
                    Foreground = (Brush)FindResource("TextBrush"),
                    Margin = new Thickness(0, 0, 0, 2),
                };
                box.Checked += Kachel_Changed;
                box.Unchecked += Kachel_Changed;
                KachelAuswahl.Children.Add(box);
                KachelAuswahl.Children.Add(Erklaerzeile(kachel.Zweck));
            }
        }
    }

    /// <summary>
    /// Any area not listed falls back to "NAVIGATION", which is not passed through Sprache.T.
    /// </summary>
    private static string Bereichsname(Kachelbereich bereich) => bereich switch
    {
        Kachelbereich.Fliegen => Sprache.T("FLIEGEN"),
        Kachelbereich.Systeme => Sprache.T("TRIEBWERK UND SYSTEME"),
        Kachelbereich.Cockpit => Sprache.T("EINSTELLUNGEN IM COCKPIT"),
        _ => "NAVIGATION",
    };

    /// <summary>
    /// Setting SelectedItem during loading fires this event; the _laedt guard stops it from writing
    /// the active view back.
    /// </summary>
    private void Ansicht_Changed(object sender, SelectionChangedEventArgs e)
    {
        if (_laedt || _ansichten is null || AnsichtWahl.SelectedItem is not string name) return;
        _ansichten.AktiverName = name;
        FuelleKachelauswahl();
    }

    /// <summary>
    /// Saves whether the view follows the flight phase; persistence is left to the view model.
    /// </summary>
    private void AnsichtAutomatik_Changed(object sender, RoutedEventArgs e)
    {
        if (_laedt || _ansichten is null) return;
        _ansichten.FolgtFlugphase = AnsichtFolgtPhase.IsChecked == true;
    }

    /// <summary>
    /// The checkbox Tag holds the tile kind; after the toggle the hint text is refreshed, since a
    /// built-in view is now changed.
    /// </summary>
    private void Kachel_Changed(object sender, RoutedEventArgs e)
    {
        if (_laedt || _ansichten is null) return;
        if (sender is not CheckBox { Tag: Kachelart art } box) return;
        _ansichten.Umschalten(art, box.IsChecked == true);
        AnsichtHinweis.Text = _ansichten.Aktive.Mitgeliefert
            ? Sprache.T("Diese mitgelieferte Ansicht hast du verändert. „Auf Werkszustand zurücksetzen“ holt das Original zurück.")
            : Sprache.T("Diese Ansicht hast du selbst angelegt.");
    }

    /// <summary>
    /// Loeschen returns false when nothing was deleted; then the window stays as it is.
    /// </summary>
    private void AnsichtLoeschen_Click(object sender, RoutedEventArgs e)
    {
        if (_ansichten is null) return;
        if (!_ansichten.Loeschen(_ansichten.AktiverName)) return;
        // _laedt is raised around the selection change so Ansicht_Changed does not react to it;
        // FuelleKachelauswahl then redraws once.
        _laedt = true;
        AnsichtWahl.SelectedItem = _ansichten.AktiverName;
        _laedt = false;
        FuelleKachelauswahl();
    }

    /// <summary>
    /// Resetting only rebuilds the tiles when the view model reports that the reset happened.
    /// </summary>
    private void AnsichtZuruecksetzen_Click(object sender, RoutedEventArgs e)
    {
        if (_ansichten is null || !_ansichten.Zuruecksetzen(_ansichten.AktiverName)) return;
        FuelleKachelauswahl();
    }

    /// <summary>
    /// The label shows the value the view model holds after the assignment, not the raw slider
    /// value.
    /// </summary>
    private void Anzeigegroesse_Changed(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        if (_laedt || _ansichten is null) return;
        _ansichten.Schriftgroesse = e.NewValue;
        AnzeigegroesseWert.Text = $"{_ansichten.Schriftgroesse * 100:N0} %";
    }

    /// <summary>
    /// Compact mode is passed straight to the view model.
    /// </summary>
    private void Kompakt_Changed(object sender, RoutedEventArgs e)
    {
        if (_laedt || _ansichten is null) return;
        _ansichten.Kompakt = Kompaktmodus.IsChecked == true;
    }

    // ---- Overlays -----------------------------------------------------------------------------

    private static OverlaySettings Einstellungen => App.Settings.Overlays;

    /// <summary>
    /// Each overlay kind adds three children to OverlayAuswahl: its checkbox, an explanation line
    /// and a size slider row.
    /// </summary>
    private void FuelleOverlays()
    {
        OverlaysAn.IsChecked = Einstellungen.Enabled;
        // Stored opacity is clamped for the slider only, so 0.1 shows as 0.2; the resulting change
        // event is ignored while loading, so the stored value stays untouched until the user moves
        // the slider.
        OverlayDeckkraft.Value = Math.Clamp(Einstellungen.Opacity, 0.2, 1.0);
        DeckkraftWert.Text = $"{OverlayDeckkraft.Value * 100:N0} %";
        SperrknopfBeschriften();

        // Visibility is stored as enum names, so each box is checked when its kind's name appears
        // in Sichtbar.
        foreach (OverlayArt art in Enum.GetValues<OverlayArt>())
        {
            var box = new CheckBox
            {
                Content = OverlayArtNamen.Klartext(art),
                Tag = art,
                IsChecked = Einstellungen.Sichtbar.Contains(art.ToString()),
                Foreground = (Brush)FindResource("TextBrush"),
                Margin = new Thickness(0, 0, 0, 2),
            };
            box.Checked += Overlay_Changed;
            box.Unchecked += Overlay_Changed;
            OverlayAuswahl.Children.Add(box);
            OverlayAuswahl.Children.Add(Erklaerzeile(OverlayArtNamen.Zweck(art)));
            OverlayAuswahl.Children.Add(Groessenregler(art));
        }
    }

    // Pro Tafel einstellbar.
    private UIElement Groessenregler(OverlayArt art)
    {
        // The 22-pixel left margin matches the explanation lines, so the row sits under its
        // checkbox's text.
        var zeile = new Grid { Margin = new Thickness(22, 0, 0, 12), HorizontalAlignment = HorizontalAlignment.Left };
        zeile.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        zeile.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        zeile.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        var name = new TextBlock
        {
            Text = Sprache.T("Größe"),
            Foreground = (Brush)FindResource("MutedBrush"),
            FontSize = 11,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 10, 0),
        };

        // The starting value comes from the stored scale for this kind's name.
        var wert = Einstellungen.SkalierungVon(art.ToString());
        var anzeige = new TextBlock
        {
            Text = $"{wert * 100:N0} %",
            Foreground = (Brush)FindResource("TextBrush"),
            FontFamily = new FontFamily("Consolas"),
            FontSize = 12,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(10, 0, 0, 0),
            MinWidth = 46,
            TextAlignment = TextAlignment.Right,
        };

        // Value is set in the initializer before ValueChanged is attached, so creating the slider
        // raises no save.
        var regler = new Slider
        {
            Minimum = OverlaySettings.KleinsteSkalierung, Maximum = OverlaySettings.GroesteSkalierung,
            TickFrequency = OverlaySettings.Skalierungsschritt, // 75, 80, 85 … 125 — so viele gibt es, mehr Schritte braucht man nicht
            IsSnapToTickEnabled = true,
            Value = wert,
            VerticalAlignment = VerticalAlignment.Center,
            MaxWidth = 300, HorizontalAlignment = HorizontalAlignment.Left,
            Width = 300,
        };
        // The closure captures this row's kind and percentage text, so each slider only updates
        // its own overlay.
        regler.ValueChanged += (_, e) =>
        {
            // The percentage is updated even while loading; only storing, applying and saving wait
            // until loading is over.
            anzeige.Text = $"{e.NewValue * 100:N0} %";
            if (_laedt) return;
            Einstellungen.SkalierungSetzen(art.ToString(), e.NewValue);
            _overlays?.Anwenden();
            SettingsStore.Save(App.Settings);
        };

        Grid.SetColumn(name, 0);
        Grid.SetColumn(regler, 1);
        Grid.SetColumn(anzeige, 2);
        zeile.Children.Add(name);
        zeile.Children.Add(regler);
        zeile.Children.Add(anzeige);
        return zeile;
    }

    /// <summary>
    /// Explanation lines share one style and are indented 22 pixels to align with the checkbox text
    /// above them.
    /// </summary>
    private TextBlock Erklaerzeile(string text) => new()
    {
        Text = text,
        Style = (Style)FindResource("Erklaerung"),
        Margin = new Thickness(22, 0, 0, 8),
    };

    /// <summary>
    /// The button text and hint follow the overlay manager's edit state; without a manager both
    /// show the locked wording.
    /// </summary>
    private void SperrknopfBeschriften()
    {
        var entsperrt = _overlays?.Bearbeiten == true;
        OverlaysEntsperren.Content = entsperrt
            ? Sprache.T("Overlays wieder festsetzen")
            : Sprache.T("Overlays entsperren und verschieben");
        OverlaysEntsperrenHinweis.Text = entsperrt
            ? Sprache.T("Die Overlays sind gerade entsperrt: einfach anfassen und ziehen. Dieser Knopf setzt sie wieder fest, im Flug geht es auch mit Strg + Alt + Umschalt + O.")
            : Sprache.T("Danach schließt sich dieses Fenster, damit du die Overlays anfassen kannst. Zum Festsetzen kommst du hierher zurück oder drückst Strg + Alt + Umschalt + O.");
    }

    /// <summary>
    /// If the overlays are already unlocked, one click locks them again and the window stays open.
    /// </summary>
    private void OverlaysEntsperren_Click(object sender, RoutedEventArgs e)
    {
        if (_overlays is null) return;

        if (_overlays.Bearbeiten)
        {
            _overlays.BearbeitenUmschalten();
            SperrknopfBeschriften();
            return;
        }

        // Unlocking only makes sense when overlays are on and at least one is visible; otherwise a
        // hint explains why nothing happens.
        if (!_overlays.Aktiv || Einstellungen.Sichtbar.Count == 0)
        {
            OverlaysEntsperrenHinweis.Text = Sprache.T("Erst oben die Overlays einschalten und mindestens eines auswählen — sonst ist nichts da, was man verschieben könnte.");
            return;
        }

        // Unlocks and closes the window so the overlays behind it can be dragged.
        _overlays.BearbeitenUmschalten();
        Close();
    }

    /// <summary>
    /// Each call rewrites both Enabled and the whole visible list from the current boxes, rather
    /// than changing only the box that fired.
    /// </summary>
    private void Overlay_Changed(object sender, RoutedEventArgs e)
    {
        if (_laedt) return;
        Einstellungen.Enabled = OverlaysAn.IsChecked == true;
        // Only the checkboxes are taken from OverlayAuswahl; explanation lines and slider rows are
        // skipped by OfType.
        Einstellungen.Sichtbar = OverlayAuswahl.Children.OfType<CheckBox>()
            .Where(k => k.IsChecked == true)
            .Select(k => ((OverlayArt)k.Tag).ToString())
            .ToList();
        _overlays?.Anwenden();
        SettingsStore.Save(App.Settings);
    }

    /// <summary>
    /// Opacity is stored unclamped from the slider, then applied and saved.
    /// </summary>
    private void OverlayDeckkraft_Changed(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        if (_laedt) return;
        Einstellungen.Opacity = e.NewValue;
        DeckkraftWert.Text = $"{e.NewValue * 100:N0} %";
        _overlays?.Anwenden();
        SettingsStore.Save(App.Settings);
    }

    /// <summary>
    /// Shortcut to the joystick part of the shared settings object; changes through it are saved
    /// with App.Settings.
    /// </summary>
    private static JoystickSettings Joystick => App.Settings.Joystick;

    // ---- Joystick -----------------------------------------------------------------------------

    private void FuelleJoystick()
    {
        JoystickAn.IsChecked = Joystick.Enabled;
        JoystickBefehl.ItemsSource = Enum.GetValues<AppCommand>()
            .Select(c => new BefehlRow(c, Describe(c)))
            .ToList();

        // Device names are joined with a spaced middle dot; no joystick service and an empty
        // device list both show the same "none found" text.
        JoystickGeraete.Text = _joystick is null || _joystick.Geraete.Count == 0
            ? Sprache.T("Kein Joystick gefunden.")
            : string.Join("  ·  ", _joystick.Geraete.Select(g => g.Beschreibung));
        // The reconnect hint only appears when a joystick service exists but reports no devices.
        if (_joystick is not null && _joystick.Geraete.Count == 0)
            JoystickLernstatus.Text = Sprache.T("Stecke den Joystick an und öffne dieses Fenster neu. Windows meldet ihn erst, wenn der Treiber fertig geladen hat.");

        ZeigeBelegungen();
        // Counts the entries in Steuerungsblatt to show how many keys are already filled in.
        var eingetragen = App.Settings.Steuerungsblatt.Count;
        SteuerungStand.Text = eingetragen == 0
            ? Sprache.T("Noch nichts eingetragen.")
            : Sprache.T("{0} Tasten eingetragen.", eingetragen);

        // Subscribed here and removed in OnClosed, so the joystick object does not keep calling
        // into a closed window.
        if (_joystick is not null) _joystick.Gedrueckt += JoystickGedrueckt;
    }

    /// <summary>
    /// Rebuilds the binding list from the stored entries and shows the empty-state text when there
    /// are none.
    /// </summary>
    private void ZeigeBelegungen()
    {
        var zeilen = Joystick.Belegungen
            .Select(b => new JoystickRow(b.Kennung, Joystickdruck.TasteAnzeige(b.Taste), b.Geraet, Describe(b.Befehl)))
            .ToList();
        JoystickListe.ItemsSource = zeilen;
        JoystickLeer.Visibility = zeilen.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
    }

    // Kommt die Nachricht aus dem Lesethread, muss sie für WPF in den UI-Thread.
    private void JoystickGedrueckt(Joystickdruck druck)
    {
        // BeginInvoke queues the work on the UI thread and returns without waiting.
        Dispatcher.BeginInvoke(() =>
        {
            // Noch nicht eingelernt — nur zeigen, was da gerade am Knüppel los ist.
            if (!_lerntTaste)
            {
                JoystickLernstatus.Text = Sprache.T("Erkannt: {0}", druck.Klartext);
                return;
            }

            // With no command selected the press is ignored and learn mode stays on.
            if (JoystickBefehl.SelectedItem is not BefehlRow eintrag) return;

            // Any earlier binding with the same identifier is removed first, so one button
            // triggers only one command.
            Joystick.Belegungen.RemoveAll(b => b.Kennung == druck.Kennung);
            Joystick.Belegungen.Add(new JoystickBelegung
            {
                Kennung = druck.Kennung,
                Geraet = druck.Geraet,
                Taste = druck.Taste,
                Befehl = eintrag.Befehl,
            });
            // Saved before the learn mode ends and the list is redrawn.
            SettingsStore.Save(App.Settings);
            LernenBeenden();
            ZeigeBelegungen();
            JoystickLernstatus.Text = Sprache.T("{0} löst jetzt aus: {1}", druck.Klartext, eintrag.What);
        });
    }

    /// <summary>
    /// The same button starts and cancels learning; a second click while learning ends it without
    /// storing anything.
    /// </summary>
    private void JoystickEinlernen_Click(object sender, RoutedEventArgs e)
    {
        if (_lerntTaste) { LernenBeenden(); JoystickLernstatus.Text = Sprache.T("Abgebrochen — es wurde nichts geändert."); return; }
        if (_joystick is null || _joystick.Geraete.Count == 0)
        {
            JoystickLernstatus.Text = Sprache.T("Es ist kein Joystick angeschlossen.");
            return;
        }
        if (JoystickBefehl.SelectedItem is not BefehlRow eintrag)
        {
            JoystickLernstatus.Text = Sprache.T("Wähle zuerst links den Befehl aus, der auf die Taste soll.");
            return;
        }

        // Both flags are set: _lerntTaste for this window, TasteEinlernen for the joystick input.
        _lerntTaste = true;
        _joystick.TasteEinlernen = true;
        JoystickEinlernen.Content = Sprache.T("Abbrechen");
        JoystickLernstatus.Text = Sprache.T("Drücke jetzt die Taste am Joystick, die „{0}“ auslösen soll.", eintrag.What);
    }

    /// <summary>
    /// Resets both learn flags and restores the button text; no binding is changed here.
    /// </summary>
    private void LernenBeenden()
    {
        _lerntTaste = false;
        if (_joystick is not null) _joystick.TasteEinlernen = false;
        JoystickEinlernen.Content = Sprache.T("Taste drücken …");
    }

    /// <summary>
    /// The button's Tag holds the binding identifier; every binding with that identifier is removed
    /// and the list redrawn.
    /// </summary>
    private void JoystickEntfernen_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement { Tag: string kennung }) return;
        Joystick.Belegungen.RemoveAll(b => b.Kennung == kennung);
        SettingsStore.Save(App.Settings);
        ZeigeBelegungen();
    }

    /// <summary>
    /// Saves the on/off switch; events raised while loading are ignored.
    /// </summary>
    private void Joystick_Changed(object sender, RoutedEventArgs e)
    {
        if (_laedt) return;
        Joystick.Enabled = JoystickAn.IsChecked == true;
        SettingsStore.Save(App.Settings);
    }

    /// <summary>
    /// Closing during a shortcut learn re-registers the paused shortcuts; the joystick handler is
    /// detached and its learn flag cleared so presses no longer reach this window.
    /// </summary>
    protected override void OnClosed(EventArgs e)
    {
        if (_lerntKuerzel is not null) KuerzelLernenBeenden();
        if (_joystick is not null)
        {
            _joystick.Gedrueckt -= JoystickGedrueckt;
            _joystick.TasteEinlernen = false;
        }
        base.OnClosed(e);
    }

    // ---- Lizenz -------------------------------------------------------------------------------

    private LicenseSession? Lizenz => (DataContext as MainViewModel)?.License;

    /// <summary>
    /// Without a license session nothing is filled; the remove button is enabled only while a
    /// license is active.
    /// </summary>
    private void ZeigeLizenz()
    {
        if (Lizenz is not { } lizenz) return;

        LizenzStatus.Text = lizenz.StatusText;
        LizenzEntfernen.IsEnabled = lizenz.IsLicensed;
        LizenzHinweis.Text = lizenz.IsLicensed
            ? Sprache.T("Die Verbindung zum echten Simulator ist freigeschaltet.")
            : Sprache.T("Ohne Lizenz läuft nur der Demo-Flug — du siehst alle Funktionen, aber an einem erfundenen Flug. Nach dem Kauf bekommst du die Lizenzdatei per E-Mail.");
    }

    /// <summary>
    /// The file dialog requires an existing file; cancelling leaves the license untouched.
    /// </summary>
    private void LizenzEinlesen_Click(object sender, RoutedEventArgs e)
    {
        if (Lizenz is not { } lizenz) return;

        var dialog = new OpenFileDialog
        {
            Title = Sprache.T("Lizenzdatei auswählen"),
            Filter = Sprache.T("Lizenzdatei (*.lizenz)|*.lizenz|Alle Dateien (*.*)|*.*"),
            CheckFileExists = true,
        };
        if (dialog.ShowDialog(this) != true) return;

        // The status is redrawn after the import whatever the result, then a message reports
        // success or the reason from LicenseVerifier.Describe.
        var ergebnis = lizenz.Import(dialog.FileName);
        ZeigeLizenz();

        if (ergebnis == LicenseResult.Valid)
            MessageBox.Show(this, Sprache.T("Lizenz übernommen. Beim nächsten Start verbindet sich der Helfer mit dem Simulator."), Sprache.T("Lizenz"),
                MessageBoxButton.OK, MessageBoxImage.Information);
        else
            MessageBox.Show(this, LicenseVerifier.Describe(ergebnis) + "\n\n" + Sprache.T("Die bisherige Lizenz bleibt unverändert."), Sprache.T("Lizenz"),
                MessageBoxButton.OK, MessageBoxImage.Warning);
    }

    /// <summary>
    /// Removal only happens after the user confirms with Yes; any other answer returns.
    /// </summary>
    private void LizenzEntfernen_Click(object sender, RoutedEventArgs e)
    {
        if (Lizenz is not { } lizenz) return;
        if (MessageBox.Show(this, Sprache.T("Lizenz von diesem Rechner entfernen? Die Datei aus der E-Mail kannst du jederzeit wieder einlesen."), Sprache.T("Lizenz entfernen"),
                MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;

        lizenz.Remove();
        ZeigeLizenz();
    }

    /// <summary>
    /// Closing through the button runs OnClosed like any other close.
    /// </summary>
    private void Close_Click(object sender, RoutedEventArgs e) => Close();

    // ---- Darstellung ---------------------------------------------------------------------------

    private void FuelleFarben()
    {
        FarbschemaWahl.ItemsSource = Farbschemata.Alle.Select(s => s.Name).ToList();
        // Selects the name of the scheme MitNamen returns for the stored name, rather than the
        // stored string itself; the selection event this raises is ignored while loading.
        FarbschemaWahl.SelectedItem = Farbschemata.MitNamen(App.Settings.Darstellung.SchemaName).Name;
        ZweckZeigen();
        ProbenZeigen();
    }

    /// <summary>
    /// Applies and saves the chosen scheme at once, then refreshes the description and samples.
    /// </summary>
    private void Farbschema_Changed(object sender, SelectionChangedEventArgs e)
    {
        if (_laedt || FarbschemaWahl.SelectedItem is not string name) return;

        // Beim ersten Wechsel auf „Eigene Farben" gleich vorbelegen — sonst wäre das erste
        // Umschalten leer und man sähe erst, dass es eigentlich funktioniert.
        if (name == "Eigene Farben" && !App.Settings.Darstellung.HatEigene)
        {
            // Read before SchemaName changes, so Schema() still returns the previous scheme and
            // its colours become the starting custom colours.
            var sicht = App.Settings.Darstellung.Schema();
            App.Settings.Darstellung.EigenerGrund = sicht.Grund;
            App.Settings.Darstellung.EigeneLinie  = sicht.Linie;
            App.Settings.Darstellung.EigenesSignal = sicht.Signal;
        }

        App.Settings.Darstellung.SchemaName = name;
        FarbenAnwenden();
        ZweckZeigen();
        ProbenZeigen();
    }

    // Die drei Proben unten sind die Bedienung: Klick ⇒ Farbfenster.
    private void Farbe_Waehlen(object sender, RoutedEventArgs e)
    {
        if (sender is not Button { Tag: string farbe }) return;

        var sicht = App.Settings.Darstellung.Schema();
        var (start, hinweis) = farbe switch
        {
            "Grund" => (sicht.Grund, Sprache.T("Der Hintergrund — Fensterfläche und Zifferblatt der Instrumente.")),
            "Linie" => (sicht.Linie, Sprache.T("Die Rahmenfarbe — Kachelränder, Trennlinien, Skalenteilung.")),
            _ => (sicht.Signal, Sprache.T("Die Signalfarbe — grüner Bogen, Sollkurs, der wichtigste Wert auf dem Schirm.")),
        };

        // The dialog starts from the current colour; cancelling leaves the settings unchanged.
        var fenster = new Farbwahlfenster(start, hinweis) { Owner = this };
        if (fenster.ShowDialog() != true) return;

        // Only the custom colour is written; it becomes visible through Schema() when the custom
        // scheme is active.
        switch (farbe)
        {
            case "Grund": App.Settings.Darstellung.EigenerGrund = fenster.Hex; break;
            case "Linie": App.Settings.Darstellung.EigeneLinie = fenster.Hex; break;
            default: App.Settings.Darstellung.EigenesSignal = fenster.Hex; break;
        }

        FarbenAnwenden();
        ProbenZeigen();
    }

    /// <summary>
    /// Puts the three custom colours back to the factory scheme's values without changing which
    /// scheme is selected.
    /// </summary>
    private void FarbenZuruecksetzen_Click(object sender, RoutedEventArgs e)
    {
        App.Settings.Darstellung.EigenerGrund = Farbschemata.Werk.Grund;
        App.Settings.Darstellung.EigeneLinie = Farbschemata.Werk.Linie;
        App.Settings.Darstellung.EigenesSignal = Farbschemata.Werk.Signal;
        FarbenAnwenden();
        ProbenZeigen();
    }

    // Wendet das Farbschema sofort an und speichert.
    private void FarbenAnwenden()
    {
        Farbwerk.Anwenden(App.Settings.Darstellung.Schema());
        SettingsStore.Save(App.Settings);
    }

    /// <summary>
    /// Looks up a description by the selected scheme's name; an unknown name or no selection clears
    /// the text.
    /// </summary>
    private void ZweckZeigen()
    {
        FarbschemaZweck.Text = (FarbschemaWahl.SelectedItem as string) switch
        {
            "Signalgrün auf Dunkel" => Sprache.T("Das gewohnte Bild: Signalgrün auf dunklem Blau — dieselben Farben wie auf der Webseite."),
            "Glascockpit" => Sprache.T("Fast schwarz, kühles Weiß, Cyan als Signalfarbe — die Anmutung eines G1000."),
            "Nachtflug" => Sprache.T("Alles heruntergedimmt, warme Signalfarbe. Für den dunklen Raum, in dem ein heller Schirm blendet."),
            "Bernstein" => Sprache.T("Monochrom wie die alten Röhrenanzeigen."),
            "Hell" => Sprache.T("Heller Grund für den Schirm im hellen Raum, wo Dunkel nur spiegelt."),
            "Eigene Farben" => Sprache.T("Hintergrund, Rahmen und Signalfarbe selbst gemischt. Auf eine der Flächen klicken."),
            _ => string.Empty,
        };
    }

    /// <summary>
    /// Shows the current scheme's three colours as swatches with their text values; editing is
    /// enabled only when the custom scheme is active.
    /// </summary>
    private void ProbenZeigen()
    {
        var sicht = App.Settings.Darstellung.Schema();
        var frei = App.Settings.Darstellung.IstEigen;

        ProbeGrund.Background = Pinsel(sicht.Grund);
        ProbeLinie.Background = Pinsel(sicht.Linie);
        ProbeSignal.Background = Pinsel(sicht.Signal);
        WertGrund.Text = sicht.Grund;
        WertLinie.Text = sicht.Linie;
        WertSignal.Text = sicht.Signal;

        EigeneFarbenBereich.IsEnabled = frei;
        FarbenZuruecksetzen.IsEnabled = frei;
        FarbenGesperrt.Visibility = frei ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>
    /// Parses a colour string with WPF's ColorConverter, which throws on a string it cannot read.
    /// </summary>
    private static Brush Pinsel(string farbe)
        => new SolidColorBrush((Color)ColorConverter.ConvertFromString(farbe));

    /// <summary>
    /// Row for the voice command list; Keys stays empty there and Phrases holds the joined phrases.
    /// </summary>
    private sealed record Row(string Keys, string What, string Phrases = "");

    /// <summary>
    /// Item of the command selection box; the joystick handler reads the command from SelectedItem.
    /// </summary>
    private sealed record BefehlRow(AppCommand Befehl, string What)
    {
        public override string ToString() => What; // Anzeige im Auswahlfeld
    }

    /// <summary>
    /// One displayed joystick binding with its identifier, button text, device and command
    /// description.
    /// </summary>
    private sealed record JoystickRow(string Kennung, string Taste, string Geraet, string What);

    /// <summary>
    /// One shortcut row; Knopf carries the row's button text, "Ändern" or "Abbrechen".
    /// </summary>
    private sealed record KuerzelRow(AppCommand Befehl, string Keys, string What, string Vermerk, string Knopf);
}

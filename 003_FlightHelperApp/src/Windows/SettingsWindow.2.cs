/*
 * Drives the settings window: licence import and removal, the about box, global keyboard
 * shortcuts, view and tile selection, overlays, joystick button mapping and colour schemes. The
 * constructor fills every section from App.Settings and the optional services while _laedt is
 * true, so change handlers fired by those first assignments return early or skip saving. Once
 * _laedt is false, many edits write straight into App.Settings and save through
 * SettingsStore.Save. Shortcut learning and joystick learning are separate modes, tracked by
 * _lerntKuerzel and _lerntTaste. Key presses are captured in OnPreviewKeyDown and joystick presses
 * arrive through the Gedrueckt event. OnClosed ends an unfinished shortcut capture and detaches
 * from the joystick.
 */
using FlightHelper.App.Licensing;
using FlightHelper.App.Remote;
using System.Reflection;
using Microsoft.Win32;
using FlightHelper.App.ViewModels;
using FlightHelper.App.Settings;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FlightHelper.App.Windows
{
    /// <summary>
    /// Sprachsteuerung, Layout, und Hilfe für Menschen, die nie in einem Cockpit gesessen haben.
    /// </summary>
    public partial class SettingsWindow : Window
    {
        /// <summary>
        /// A dependency property, so anything bound to it is notified whenever ErklaerungenAnwenden
        /// switches it. The default is Visible until the constructor applies the stored setting.
        /// </summary>
        public static readonly DependencyProperty ErklaerungenSichtbarProperty =
            DependencyProperty.Register(nameof(ErklaerungenSichtbar), typeof(Visibility), typeof(SettingsWindow),
                new PropertyMetadata(Visibility.Visible));

        /// <summary>Die Erklärungen unter den Schaltern und Reglern. Neue Benutzer brauchen sie, Erfahrene nicht.</summary>
        public Visibility ErklaerungenSichtbar
        {
            get => (Visibility)GetValue(ErklaerungenSichtbarProperty);
            set => SetValue(ErklaerungenSichtbarProperty, value);
        }

        private void ErklaerungenAnwenden()
        {
            // Collapsed rather than Hidden, so the hidden explanation lines also give up their
            // layout space.
            ErklaerungenSichtbar = App.Settings.ErklaerungenZeigen ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Erklaerungen_Changed(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so the indeterminate state (null) counts as off.
            App.Settings.ErklaerungenZeigen = ErklaerungenAn.IsChecked == true;
            ErklaerungenAnwenden();
            // During construction the checkbox is set from the stored value. The setting and the
            // visibility are updated, but writing the file again is skipped.
            if (_laedt)
            {
                return;
            }
            FlightHelper.App.Settings.SettingsStore.Save(App.Settings);
        }

        private readonly OverlayManager? _overlays;
        private readonly JoystickInput? _joystick;
        private readonly GlobalHotkeys? _hotkeys;
        private readonly AnsichtenViewModel? _ansichten;
        private bool _lerntTaste;
        private AppCommand? _lerntKuerzel;

        /// <summary>
        /// Die Lizenz kommt aus dem Hauptfenster.
        /// </summary>
        private Licensing.LicenseSession? Lizenz => (DataContext as MainViewModel)?.License;

        /// <summary>
        /// Does nothing when the DataContext is not a MainViewModel, because Lizenz is then null.
        /// Otherwise the status text, the remove button and the hint text all follow IsLicensed.
        /// </summary>
        private void ZeigeLizenz()
        {
            if (Lizenz is not { } l) return;
            LizenzStatus.Text = l.StatusText;
            LizenzEntfernen.IsEnabled = l.IsLicensed;
            LizenzHinweis.Text = l.IsLicensed
                ? "Die Verbindung zum echten Simulator ist freigeschaltet."
                : "Ohne Lizenz läuft nur der Demo-Flug — du siehst alle Funktionen, aber an einem erfundenen Flug. Nach dem Kauf bekommst du die Lizenzdatei per E-Mail.";
        }

        private void LizenzEinlesen_Click(object sender, RoutedEventArgs e)
        {
            if (Lizenz is not { } l) return;

            // CheckFileExists makes the dialog itself refuse names that do not exist, so Import
            // only receives paths the user picked from disk.
            var dialog = new OpenFileDialog
            {
                Title = "Lizenzdatei auswählen",
                Filter = "Lizenzdatei (*.lizenz)|*.lizenz|Alle Dateien (*.*)|*.*",
                CheckFileExists = true,
            };
            if (dialog.ShowDialog(this) != true)
            {
                return;
            }

            // The display is refreshed before any message box appears, whatever the outcome. This
            // way the status line already shows the session's current state while the message is
            // open.
            var ergebnis = l.Import(dialog.FileName);
            ZeigeLizenz();

            // Only Valid counts as success. Every other LicenseResult is turned into readable text
            // by LicenseVerifier.Describe and shown as a warning.
            if (ergebnis == global::Licensing.LicenseResult.Valid)
            {
                MessageBox.Show(this,
                    "Lizenz übernommen. Beim nächsten Start verbindet sich der Helfer mit dem Simulator.",
                    "Lizenz", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            MessageBox.Show(this,
                global::Licensing.LicenseVerifier.Describe(ergebnis) + "\n\nDie bisherige Lizenz bleibt unverändert.",
                "Lizenz", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        private void LizenzEntfernen_Click(object sender, RoutedEventArgs e)
        {
            if (Lizenz is not { } l) return;

            // Remove runs only when the user explicitly answers Yes. Closing the box or answering
            // No leaves the licence session untouched.
            if (MessageBox.Show(this,
                    "Lizenz von diesem Rechner entfernen? Die Datei aus der E-Mail kannst du jederzeit wieder einlesen.",
                    "Lizenz entfernen", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }
            l.Remove();
            ZeigeLizenz();
        }

        /// <summary>
        /// viewModel is typed as object. The licence section and the view section only work when it
        /// is a MainViewModel; otherwise Lizenz and _ansichten stay null and those sections are
        /// disabled or left empty. The three services are optional, and every use of them is
        /// null-guarded.
        /// </summary>
        public SettingsWindow(
            object viewModel,
            Window owner,
            OverlayManager? overlays = null,
            JoystickInput? joystick = null,
            GlobalHotkeys? hotkeys = null)
        {
            // Must come first: every named control used below (HotkeyList, AboutPanel,
            // LizenzStatus and so on) only exists after InitializeComponent.
            InitializeComponent();
            // Set before ZeigeLizenz and before _ansichten is read, because both reach the view
            // model through DataContext or viewModel.
            DataContext = viewModel;
            Owner = owner;
            _overlays = overlays;
            _joystick = joystick;
            _hotkeys = hotkeys;
            _ansichten = (viewModel as MainViewModel)?.Ansichten;

            // Runs after _hotkeys is assigned, because the rows use _hotkeys.Problems to flag
            // combinations that could not be registered.
            FuelleKuerzel();
            VoiceHint.Text = "Sag „Helfer, abhaken“ — oder halte Strg+Alt+Leertaste gedrückt und sag nur „abhaken“.";
            // Each vocabulary entry pairs a command (Item1) with its spoken phrases (Item2). The
            // phrases are joined with a middle dot, and the Keys column stays empty for these
            // rows.
            CommandList.ItemsSource = VoiceControl.Vocabulary
                .Select(v => new Row(string.Empty, Describe(v.Item1), string.Join(" · ", v.Item2)))
                .ToList();

            FillAbout();
            ZeigeLizenz();
            // Setting IsChecked here can trigger Erklaerungen_Changed, but because _laedt is still
            // true that handler does not save.
            ErklaerungenAn.IsChecked = App.Settings.ErklaerungenZeigen;
            ErklaerungenAnwenden();
            FuelleFarben();
            FuelleAnsichten();
            FuelleOverlays();
            FuelleJoystick();
            // From here on, change handlers treat control changes as user edits and write and save
            // them. Every Fuelle call above must therefore stay before this line.
            _laedt = false;

            // Das Fenster öffnet gerne mitten in der Seite — nach dem Layout nach oben zwingen.
            Loaded += (_, _) => Inhalt.ScrollToTop();
        }

        /// <summary>
        /// Name, Version und Autor kommen aus der Projektdatei — nichts wird doppelt nachgetragen.
        /// </summary>
        private void FillAbout()
        {
            var assembly = Assembly.GetExecutingAssembly();
            // A local helper that returns an empty string when the attribute is missing, instead
            // of throwing or returning null. This lets the filter below drop such rows.
            string Attribut<T>(Func<T, string> auswahl) where T : Attribute
                => assembly.GetCustomAttribute<T>() is { } a ? auswahl(a) : string.Empty;

            (string Zeile, string Wert)[] Eintraege =
            [
                ("Programm", Attribut<AssemblyProductAttribute>(a => a.Product)),
                // die Versionsnummer trägt das Suffix „+Commit-Hash" — für uns Nutzer ist nur der vordere Teil interessant
                ("Version", Attribut<AssemblyInformationalVersionAttribute>(a => a.InformationalVersion).Split('+')[0]),
                ("Autor", Attribut<AssemblyCompanyAttribute>(a => a.Company)),
                ("Hinweis", Attribut<AssemblyCopyrightAttribute>(a => a.Copyright)),
            ];

            // Rows with an empty value are skipped. A missing version attribute still yields an
            // empty string, because Split on "" returns one empty element.
            foreach (var (zeile, wert) in Eintraege.Where(z => z.Wert.Length > 0))
            {
                // Each entry becomes a two-column row: a fixed 120-pixel label column and a value
                // column that takes the remaining width and wraps.
                var reihe = new Grid { Margin = new Thickness(0, 2, 0, 2) };
                reihe.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(120) });
                reihe.ColumnDefinitions.Add(new ColumnDefinition());

                // FindResource throws if MutedBrush or TextBrush is not defined in the window's
                // resources or the resource chain above it.
                var name = new TextBlock
                {
                    Text = zeile, FontSize = 12,
                    Foreground = (System.Windows.Media.Brush)FindResource("MutedBrush"),
                };
                var text = new TextBlock
                {
                    Text = wert, FontSize = 12, TextWrapping = TextWrapping.Wrap,
                    Foreground = (System.Windows.Media.Brush)FindResource("TextBrush"),
                };
                Grid.SetColumn(text, 1);
                reihe.Children.Add(name);
                reihe.Children.Add(text);
                AboutPanel.Children.Add(reihe);
            }
        }

        /// <summary>
        /// Gives every AppCommand the text shown in the shortcut, voice and joystick lists.
        /// Commands without an entry fall back to their enum name, so new commands still appear,
        /// though untranslated.
        /// </summary>
        private static string Describe(AppCommand command) => command switch
        {
            AppCommand.TickAndAdvance => "Punkt abhaken und weiterrücken",
            AppCommand.NextItem => "Ein Punkt weiter",
            AppCommand.PreviousItem => "Ein Punkt zurück",
            AppCommand.NextList => "Nächste Checkliste",
            AppCommand.PreviousList => "Vorherige Checkliste",
            AppCommand.ResetTicks => "Alle Haken zurücksetzen",
            AppCommand.ReadItem => "Aktuellen Punkt vorlesen",
            AppCommand.ReadHelp => "Erklärung vorlesen",
            AppCommand.ReadPhase => "Flugphase ansagen",
            AppCommand.ReadRadio => "Frequenzvorschlag ansagen",
            AppCommand.ReadAltimeter => "QNH und Höhenmesser ansagen",
            AppCommand.ReadCallsign => "Rufzeichen buchstabieren",
            AppCommand.ReadNumbers => "Höhe, Fahrt und Kurs ansagen",
            AppCommand.ShowOverview => "Übersichtskarte groß",
            AppCommand.ShowCourse => "Kurskarte groß",
            AppCommand.ShowRoute => "Flugroute groß",
            AppCommand.CloseMap => "Karte schließen",
            AppCommand.Silence => "Sprachausgabe abbrechen",
            AppCommand.ShowEmergency => "Notverfahren anzeigen",
            AppCommand.SetAltimeter => "Höhenmesser aufs QNH stellen (setzt im Sim)",
            AppCommand.SetRadio => "Vorgeschlagene Frequenz auf COM 1 Standby (setzt im Sim)",
            AppCommand.SetTransponder => "Transponder auf 7000 stellen (setzt im Sim)",
            AppCommand.SetRadioAtis => "Bandansage auf COM 1 Standby",
            AppCommand.SetRadioGround => "Rollkontrolle auf COM 1 Standby",
            AppCommand.SetRadioTower => "Turm auf COM 1 Standby",
            AppCommand.ToggleOverlays => "Overlays ein/aus",
            AppCommand.EditOverlays => "Overlays verschieben (an/aus)",
            AppCommand.ToggleControlLearning => "Steuerung lernen: an/aus",
            AppCommand.ShowControls => "Steuerungsblatt anzeigen",
            AppCommand.ShowCockpit => "Schema-Cockpit mit den Schalterstellungen",
            _ => command.ToString(),
        };

        // ------------------------------------------------------------------ Tastenkürzel

        private static List<Tastenbelegung> EigeneKuerzel => App.Settings.Tastenkuerzel;

        /// <summary>
        /// Rebuilds the whole shortcut list from scratch each time. It is called after every learn
        /// start, cancel, save or reset, so the Knopf column can read "Abbrechen" for the command
        /// currently being learned.
        /// </summary>
        private void FuelleKuerzel()
        {
            // Without a hotkey service there is no list of rejected combinations, so an empty
            // array is used and no row gets a warning.
            var abgelehnt = _hotkeys?.Problems ?? Array.Empty<string>();
            // GlobalHotkeys.Belegung receives the user's overrides from App.Settings. Each
            // resulting binding supplies the command, its display text and the data for Vermerk.
            HotkeyList.ItemsSource = GlobalHotkeys.Belegung(EigeneKuerzel)
                .Select(b => new KuerzelRow(
                    b.Command,
                    b.Display,
                    Describe(b.Command),
                    Vermerk(b, abgelehnt),
                    _lerntKuerzel == b.Command ? "Abbrechen" : "Ändern"))
                .ToList();

            // Resetting only makes sense when at least one override is stored.
            KuerzelZuruecksetzen.IsEnabled = EigeneKuerzel.Count > 0;
        }

        /// <summary>
        /// Eine Zeile muss verraten, ob die Kombination überhaupt funktioniert.
        /// </summary>
        private static string Vermerk(HotkeyBinding binding, IReadOnlyList<string> abgelehnt)
        {
            // A rejected combination takes priority over every other note. The match is made on
            // the display text, which must be spelled the same way as in _hotkeys.Problems.
            if (abgelehnt.Contains(binding.Display))
            {
                return "⚠ Windows hat dieses Kürzel nicht vergeben — ein anderes Programm hat es schon. Wähle eine andere Kombination.";
            }
            // Otherwise the row is marked as user-chosen only when a factory default exists and
            // its display differs. A binding equal to the default, or a command without any
            // default, gets no note.
            var eigen = GlobalHotkeys.Defaults.FirstOrDefault(d => d.Command == binding.Command);
            return eigen is not null && eigen.Display != binding.Display
                ? $"selbst gewählt · Werkskürzel war {eigen.Display}"
                : string.Empty;
        }

        private void KuerzelAendern_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the AppCommand of its row. Clicks from anything without
            // such a Tag are ignored.
            if (sender is not FrameworkElement el || el.Tag is not AppCommand command) return;

            // Noch einmal darauf klicken bricht das Lernen ab.
            if (_lerntKuerzel is { } laufend)
            {
                KuerzelLernenBeenden();
                KuerzelStatus.Text = "Abgebrochen — es wurde nichts geändert.";
                // Clicking a different row falls through and starts learning that command straight
                // away. The cancel message is immediately replaced by the new prompt.
                if (laufend == command)
                {
                    FuelleKuerzel();
                    return;
                }
            }

            _lerntKuerzel = command;
            // The global hotkeys are paused so that pressing an existing combination during
            // capture reaches this window, not its assigned action. KuerzelLernenBeenden
            // re-registers them.
            _hotkeys?.Pausieren();
            KuerzelStatus.Text = $"Drücke jetzt die Tastenkombination für „{Describe(command)}“. Esc bricht ab.";
            FuelleKuerzel();
        }

        /// <summary>
        /// Die Kombination, die jemand drückt. Läuft im Vorschau-Tunnel, damit Strg oder Alt die Tasten
        /// nicht schon als Menüschlüssel verschlucken, bevor wir sie sehen.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Outside learning mode the key is passed on normally, so the window's ordinary
            // keyboard handling is untouched.
            if (_lerntKuerzel is null)
            {
                base.OnPreviewKeyDown(e);
                return;
            }

            // While learning, every key is marked as handled, so no control in the window reacts
            // to the keys being captured.
            e.Handled = true;
            // Alt+Taste meldet sich als Systemtaste — die eigentliche Taste steckt in SystemKey.
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            // The WPF Key is turned into a Windows virtual-key code, the same kind of value that
            // is stored in Tastenbelegung.Taste and compared with Defaults.VirtualKey.
            var vk = (uint)KeyInterop.VirtualKeyFromKey(key);
            // The modifiers are read from the current keyboard state, not from the event. Pressing
            // Ctrl and then N while Ctrl is held gives zusatz = 2 together with N's key code.
            var zusatz = GedrueckteZusatztasten();

            // Esc ohne Zusatztaste bricht ab.
            if (key == Key.Escape && zusatz == 0)
            {
                KuerzelLernenBeenden();
                KuerzelStatus.Text = "Abgebrochen — es wurde nichts geändert.";
                FuelleKuerzel();
                return;
            }

            // Nur die Zusatztaste gedrückt ist noch keine Kombination — abwarten.
            if (Core.Input.Tastenkuerzel.IstNurZusatztaste(vk))
            {
                return;
            }

            // Tastenkuerzel.Zulaessig decides which combinations are allowed and supplies the
            // reason shown when one is refused. The capture stays active so the user can try
            // again.
            if (!Core.Input.Tastenkuerzel.Zulaessig(zusatz, vk, out var warum))
            {
                KuerzelStatus.Text = warum;
                return;
            }

            var befehl = _lerntKuerzel.Value;
            // Kollision is given the current bindings, how to read each binding's modifiers and
            // key, and a predicate that identifies the command being assigned. A non-null result
            // is the binding whose command is named in the clash message, and nothing is stored.
            var kollision = Core.Input.Tastenkuerzel.Kollision(
                GlobalHotkeys.Belegung(EigeneKuerzel), zusatz, vk, b => (b.Modifiers, b.VirtualKey), b => b.Command == befehl);
            if (kollision is not null)
            {
                KuerzelStatus.Text = $"{Core.Input.Tastenkuerzel.Anzeige(zusatz, vk)} ist schon für „{Describe(kollision.Command)}“ vergeben. Nimm eine andere Kombination.";
                return;
            }

            // The order matters: Merken saves the override, KuerzelLernenBeenden re-registers with
            // it, and only after that is Problems read for the new combination.
            Merken(befehl, zusatz, vk);
            KuerzelLernenBeenden();
            var abgelehnt = _hotkeys?.Problems.Contains(Core.Input.Tastenkuerzel.Anzeige(zusatz, vk)) == true;
            KuerzelStatus.Text = abgelehnt
                ? $"{Core.Input.Tastenkuerzel.Anzeige(zusatz, vk)} hat Windows nicht vergeben — ein anderes Programm hat die Kombination bereits. Bitte eine andere wählen."
                : $"„{Describe(befehl)}“ liegt jetzt auf {Core.Input.Tastenkuerzel.Anzeige(zusatz, vk)}.";
            FuelleKuerzel();
        }

        /// <summary>
        /// Builds the modifier mask in the bit layout of the Win32 hotkey flags: Alt 1, Control 2,
        /// Shift 4, Windows 8. Ctrl+Shift gives 2 | 4 = 6, and Ctrl+Alt+Shift gives 7.
        /// </summary>
        private static uint GedrueckteZusatztasten()
        {
            var mod = Keyboard.Modifiers;
            uint zusatz = 0;
            if (mod.HasFlag(ModifierKeys.Control)) zusatz |= 2; // MOD_CONTROL
            if (mod.HasFlag(ModifierKeys.Alt)) zusatz |= 1; // MOD_ALT
            if (mod.HasFlag(ModifierKeys.Shift)) zusatz |= 4; // MOD_SHIFT
            if (mod.HasFlag(ModifierKeys.Windows)) zusatz |= 8; // MOD_WIN
            return zusatz;
        }

        private void Merken(AppCommand befehl, uint zusatz, uint vk)
        {
            // Any earlier override for this command is dropped first, so the list holds at most
            // one entry per command.
            EigeneKuerzel.RemoveAll(k => k.Befehl == befehl);
            // Entspricht die Kombination dem Werkskürzel, ist nichts zu merken.
            var eigen = GlobalHotkeys.Defaults.FirstOrDefault(d => d.Command == befehl);
            // An override is stored only when it differs from the factory binding or when no
            // factory binding exists. If a user picks the factory combination again, the override
            // simply disappears and the command falls back to the default.
            if (eigen is null || eigen.Modifiers != zusatz || eigen.VirtualKey != vk)
            {
                EigeneKuerzel.Add(new Tastenbelegung { Befehl = befehl, Zusatztasten = zusatz, Taste = vk });
            }
            FlightHelper.App.Settings.SettingsStore.Save(App.Settings);
        }

        private void KuerzelLernenBeenden()
        {
            // Clearing the learning state first means a key press that arrives during
            // re-registration is no longer captured.
            _lerntKuerzel = null;
            // Erst jetzt mit der neuen Kombination anmelden — sonst löste das Drücken noch die alte Aktion aus.
            _hotkeys?.NeuAnmelden();
        }

        private void KuerzelZuruecksetzen_Click(object sender, RoutedEventArgs e)
        {
            // With no overrides there is nothing to clear, save or re-register.
            if (EigeneKuerzel.Count == 0)
            {
                return;
            }
            // Clearing the overrides is enough to restore the defaults, since only deviations from
            // Defaults are stored. The call to KuerzelLernenBeenden also ends a capture that may
            // be running and re-registers the hotkeys with the defaults.
            EigeneKuerzel.Clear();
            FlightHelper.App.Settings.SettingsStore.Save(App.Settings);
            KuerzelLernenBeenden();
            KuerzelStatus.Text = "Alle Kürzel stehen wieder auf den Werkseinstellungen.";
            FuelleKuerzel();
        }

        // ------------------------------------------------------------------ Ansichten

        private bool _laedt = true;

        /// <summary>
        /// Without a views model the whole view section stays disabled and unfilled. The tile list
        /// is then never built.
        /// </summary>
        private void FuelleAnsichten()
        {
            if (_ansichten is null)
            {
                AnsichtWahl.IsEnabled = false;
                return;
            }
            AnsichtWahl.ItemsSource = _ansichten.Namen;
            AnsichtWahl.SelectedItem = _ansichten.AktiverName;
            AnsichtFolgtPhase.IsChecked = _ansichten.FolgtFlugphase;
            Anzeigegroesse.Value = _ansichten.Schriftgroesse;
            // Schriftgroesse is a factor. For example 1.15 is shown as "115 %", with N0 rounding
            // and the current culture's number format.
            AnzeigegroesseWert.Text = $"{_ansichten.Schriftgroesse * 100:N0} %";
            Kompaktmodus.IsChecked = _ansichten.Kompakt;
            FuelleKachelauswahl();
        }

        private void FuelleKachelauswahl()
        {
            if (_ansichten is null)
            {
                return;
            }

            // The tile area is rebuilt completely whenever the active view changes, is reset or is
            // deleted, so stale checkboxes from the previous view never remain.
            KachelAuswahl.Children.Clear();
            var mitgeliefert = _ansichten.Aktive.Mitgeliefert;
            // Only user-created views can be deleted, and only bundled views can be reset to their
            // factory state. The two buttons are therefore always opposite each other.
            AnsichtLoeschen.IsEnabled = !mitgeliefert;
            AnsichtZuruecksetzen.IsEnabled = mitgeliefert;
            AnsichtHinweis.Text = mitgeliefert
                ? "Diese Ansicht ist mitgeliefert. Ändern darfst du sie; „Auf Werkszustand zurücksetzen“ holt das Original zurück."
                : "Diese Ansicht hast du selbst angelegt.";

            foreach (var bereich in Enum.GetValues<Core.Ansichten.Kachelbereich>())
            {
                // An area heading has no top margin when it is the first child, and 10 pixels
                // above it otherwise.
                KachelAuswahl.Children.Add(new TextBlock
                {
                    Text = Bereichsname(bereich),
                    Style = (Style)FindResource("TileLabel"),
                    Margin = new Thickness(0, KachelAuswahl.Children.Count == 0 ? 0 : 10, 0, 4),
                });
                foreach (var kachel in Core.Ansichten.Kachelliste.ImBereich(bereich))
                {
                    // IsChecked is set before the Checked and Unchecked handlers are attached, so
                    // building the list does not fire Kachel_Changed.
                    var kk = new CheckBox
                    {
                        Content = kachel.Klartext,
                        Tag = kachel.Art,
                        IsChecked = _ansichten.ZeigtAn(kachel.Art),
                        Foreground = (System.Windows.Media.Brush)FindResource("TextBrush"),
                        Margin = new Thickness(0, 0, 0, 2),
                    };
                    kk.Checked += Kachel_Changed;
                    kk.Unchecked += Kachel_Changed;
                    KachelAuswahl.Children.Add(kk);
                    // Jede Kachel erklären — am Namen im Menü konnte niemand ablesen, was „Umgebung“ oder „Stabilisierung“ soll.
                    KachelAuswahl.Children.Add(Erklaerzeile(kachel.Zweck));
                }
            }
        }

        /// <summary>
        /// Any area without its own case, including values added later, is labelled as navigation.
        /// </summary>
        private static string Bereichsname(Core.Ansichten.Kachelbereich bereich) => bereich switch
        {
            Core.Ansichten.Kachelbereich.Fliegen => "FLIEGEN",
            Core.Ansichten.Kachelbereich.Antrieb => "TRIEBWERK UND SYSTEME",
            Core.Ansichten.Kachelbereich.Cockpit => "EINSTELLUNGEN IM COCKPIT",
            _ => "NAVIGATION",
        };

        private void Ansicht_Changed(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem can be null while the list is empty or being replaced. Only a string
            // name is accepted.
            if (_laedt || _ansichten is null || AnsichtWahl.SelectedItem is not string name)
            {
                return;
            }
            // Switching the active view changes which tiles are shown, so the checkboxes are
            // rebuilt from the new view.
            _ansichten.AktiverName = name;
            FuelleKachelauswahl();
        }

        private void AnsichtAutomatik_Changed(object sender, RoutedEventArgs e)
        {
            if (_laedt || _ansichten is null)
            {
                return;
            }
            _ansichten.FolgtFlugphase = AnsichtFolgtPhase.IsChecked == true;
        }

        private void Kachel_Changed(object sender, RoutedEventArgs e)
        {
            // The guard also ensures that the sender is one of the tile checkboxes created in
            // FuelleKachelauswahl, whose Tag is a Kachelart.
            if (_laedt || _ansichten is null || sender is not CheckBox kk || kk.Tag is not Core.Ansichten.Kachelart art)
            {
                return;
            }
            _ansichten.Umschalten(art, kk.IsChecked == true);
            // After a change to a bundled view, the hint says it has been modified. For
            // user-created views the hint stays the same.
            AnsichtHinweis.Text = _ansichten.Aktive.Mitgeliefert
                ? "Diese mitgelieferte Ansicht hast du verändert. „Auf Werkszustand zurücksetzen“ holt das Original zurück."
                : "Diese Ansicht hast du selbst angelegt.";
        }

        private void AnsichtLoeschen_Click(object sender, RoutedEventArgs e)
        {
            if (_ansichten is null)
            {
                return;
            }
            var name = _ansichten.AktiverName;
            // If Loeschen refuses, for example because the view is bundled, nothing in the window
            // changes.
            if (!_ansichten.Loeschen(name))
            {
                return;
            }
            // Die Ansicht im Auswahlfeld nachziehen.
            _laedt = true;
            AnsichtWahl.SelectedItem = _ansichten.AktiverName;
            _laedt = false;
            FuelleKachelauswahl();
        }

        private void AnsichtZuruecksetzen_Click(object sender, RoutedEventArgs e)
        {
            // Zuruecksetzen returning false leaves the tiles as they are. On success the
            // checkboxes are rebuilt to show the restored factory tiles.
            if (_ansichten is null || !_ansichten.Zuruecksetzen(_ansichten.AktiverName))
            {
                return;
            }
            FuelleKachelauswahl();
        }

        private void Anzeigegroesse_Changed(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_laedt || _ansichten is null)
            {
                return;
            }
            // The percentage label is built from _ansichten.Schriftgroesse after the assignment,
            // not from e.NewValue. It therefore shows whatever value the views model actually
            // kept.
            _ansichten.Schriftgroesse = e.NewValue;
            AnzeigegroesseWert.Text = $"{_ansichten.Schriftgroesse * 100:N0} %";
        }

        private void Kompakt_Changed(object sender, RoutedEventArgs e)
        {
            if (_laedt || _ansichten is null)
            {
                return;
            }
            _ansichten.Kompakt = Kompaktmodus.IsChecked == true;
        }

        // ------------------------------------------------------------------ Overlays

        private static OverlaySettings Einstellungen => App.Settings.Overlays;

        private void FuelleOverlays()
        {
            OverlaysAn.IsChecked = Einstellungen.Enabled;
            // Only the slider value is clamped to 0.2–1.0. The stored opacity stays as it is until
            // the user moves the slider.
            OverlayDeckkraft.Value = Math.Clamp(Einstellungen.Opacity, 0.2, 1.0);
            DeckkraftWert.Text = $"{OverlayDeckkraft.Value * 100:N0} %";

            SperrknopfBeschriften();
            // Each overlay type adds three children in this order: its checkbox, an explanation
            // line and a size slider row. Overlay_Changed relies on the checkboxes being the only
            // CheckBox children of OverlayAuswahl.
            foreach (OverlayArt art in Enum.GetValues<OverlayArt>())
            {
                var kk = new CheckBox
                {
                    Content = OverlayArtNamen.Klartext(art),
                    Tag = art,
                    IsChecked = Einstellungen.Sichtbar.Contains(art.ToString()),
                    Foreground = (System.Windows.Media.Brush)FindResource("TextBrush"),
                    Margin = new Thickness(0, 0, 0, 2),
                };
                kk.Checked += Overlay_Changed;
                kk.Unchecked += Overlay_Changed;
                OverlayAuswahl.Children.Add(kk);

                // Wer eine Anzeige das erste Mal ein- oder aufmacht, kennt ihren Zweck nicht — das steht hier.
                OverlayAuswahl.Children.Add(Erklaerzeile(OverlayArtNamen.Zweck(art)));

                // Jedes Overlay hat einen eigenen Größenregler.
                OverlayAuswahl.Children.Add(Groessenregler(art));
            }
        }

        /// <summary>
        /// Builds one row: label, slider and percentage text. It is indented 22 pixels, the same
        /// indent as the explanation lines, so it sits under its checkbox's text.
        /// </summary>
        private UIElement Groessenregler(OverlayArt art)
        {
            var zeile = new Grid
            {
                Margin = new Thickness(22, 0, 0, 12),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
            };
            zeile.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            zeile.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            zeile.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var beschriftung = new TextBlock
            {
                Text = "Größe", Foreground = (System.Windows.Media.Brush)FindResource("MutedBrush"), FontSize = 11,
                VerticalAlignment = System.Windows.VerticalAlignment.Center, Margin = new Thickness(0, 0, 10, 0),
            };
            // The stored scale for this overlay type is read once, by name, and becomes both the
            // starting slider value and the starting label.
            var aktuell = Einstellungen.SkalierungVon(art.ToString());
            var anzeige = new TextBlock
            {
                Text = $"{aktuell * 100:N0} %",
                Foreground = (System.Windows.Media.Brush)FindResource("TextBrush"),
                FontFamily = new System.Windows.Media.FontFamily("Consolas"), FontSize = 12,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                Margin = new Thickness(10, 0, 0, 0), MinWidth = 46, TextAlignment = TextAlignment.Right,
            };
            // The scale is limited to 75–125 percent and snaps to 5 percent steps. Dragging to
            // 1.07 therefore lands on 1.05 and shows "105 %".
            var regler = new Slider
            {
                Minimum = 0.75, Maximum = 1.25, TickFrequency = 0.05, IsSnapToTickEnabled = true,
                Value = aktuell, VerticalAlignment = System.Windows.VerticalAlignment.Center,
                MaxWidth = 300, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, Width = 300,
            };
            // This is a closure over art and anzeige, so each slider updates only its own label
            // and its own overlay's scale.
            regler.ValueChanged += (_, e) =>
            {
                anzeige.Text = $"{e.NewValue * 100:N0} %";
                // The label follows the slider even while the window is loading, but the setting
                // is only written, applied and saved after construction.
                if (_laedt)
                {
                    return;
                }
                Einstellungen.SkalierungSetzen(art.ToString(), e.NewValue);
                // Anwenden pushes the changed settings to the live overlays at once, before
                // saving.
                _overlays?.Anwenden();
                FlightHelper.App.Settings.SettingsStore.Save(App.Settings);
            };

            Grid.SetColumn(beschriftung, 0);
            Grid.SetColumn(regler, 1);
            Grid.SetColumn(anzeige, 2);
            zeile.Children.Add(beschriftung);
            zeile.Children.Add(regler);
            zeile.Children.Add(anzeige);
            return zeile;
        }

        /// <summary>
        /// Shared by tiles and overlays. The "Erklaerung" style is looked up on each call, and the
        /// 22-pixel left margin aligns the text with the checkbox labels.
        /// </summary>
        private TextBlock Erklaerzeile(string text) => new()
        {
            Text = text, Style = (Style)FindResource("Erklaerung"), Margin = new Thickness(22, 0, 0, 8),
        };

        private void SperrknopfBeschriften()
        {
            // Without an overlay manager the button is labelled as locked, because there is
            // nothing to unlock.
            var bearbeiten = _overlays?.Bearbeiten == true;
            OverlaysEntsperren.Content = bearbeiten ? "Overlays wieder festsetzen" : "Overlays entsperren und verschieben";
            OverlaysEntsperrenHinweis.Text = bearbeiten
                ? "Die Overlays sind gerade entsperrt: einfach anfassen und ziehen. Dieser Knopf setzt sie wieder fest, im Flug geht es auch mit Strg + Alt + Umschalt + O."
                : "Danach schließt sich dieses Fenster, damit du die Overlays anfassen kannst. Zum Festsetzen kommst du hierher zurück oder drückst Strg + Alt + Umschalt + O.";
        }

        private void OverlaysEntsperren_Click(object sender, RoutedEventArgs e)
        {
            if (_overlays is null)
            {
                return;
            }

            // When editing is already on, the click only locks the overlays again and relabels the
            // button. The window stays open.
            if (_overlays.Bearbeiten)
            {
                _overlays.BearbeitenUmschalten();
                SperrknopfBeschriften();
                return;
            }

            // Unlocking only happens when the manager reports the overlays as active and at least
            // one overlay type is selected. Otherwise the hint explains why nothing happened.
            if (!_overlays.Aktiv || Einstellungen.Sichtbar.Count == 0)
            {
                OverlaysEntsperrenHinweis.Text = "Erst oben die Overlays einschalten und mindestens eines auswählen — sonst ist nichts da, was man verschieben könnte.";
                return;
            }

            // Das Fenster schließt sich, damit es die Overlays nicht verdeckt.
            _overlays.BearbeitenUmschalten();
            // The window is closed right after unlocking, so the overlays underneath can be
            // dragged. The relabelling in SperrknopfBeschriften is not needed on this path.
            Close();
        }

        private void Overlay_Changed(object sender, RoutedEventArgs e)
        {
            if (_laedt)
            {
                return;
            }
            // Both the master switch and the full selection are read back from the controls on
            // every change. Toggling any single checkbox rewrites the complete Sichtbar list.
            Einstellungen.Enabled = OverlaysAn.IsChecked == true;
            // OfType only looks at direct children. The explanation TextBlocks and the slider
            // Grids are skipped, and every remaining CheckBox carries an OverlayArt in its Tag,
            // which makes the cast safe by construction.
            Einstellungen.Sichtbar = OverlayAuswahl.Children.OfType<CheckBox>()
                .Where(k => k.IsChecked == true)
                .Select(k => ((OverlayArt)k.Tag).ToString())
                .ToList();
            _overlays?.Anwenden();
            FlightHelper.App.Settings.SettingsStore.Save(App.Settings);
        }

        private void OverlayDeckkraft_Changed(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_laedt)
            {
                return;
            }
            // The slider's own range decides what reaches the settings. Values are stored as a
            // fraction, so 0.6 is shown as "60 %".
            Einstellungen.Opacity = e.NewValue;
            DeckkraftWert.Text = $"{e.NewValue * 100:N0} %";
            _overlays?.Anwenden();
            FlightHelper.App.Settings.SettingsStore.Save(App.Settings);
        }

        // ------------------------------------------------------------------ Joystick

        private static JoystickSettings Joystick => App.Settings.Joystick;

        private void FuelleJoystick()
        {
            JoystickAn.IsChecked = Joystick.Enabled;
            // The command picker offers every AppCommand. BefehlRow.ToString returns the
            // description, which is what a ComboBox shows when no template is set.
            JoystickBefehl.ItemsSource = Enum.GetValues<AppCommand>()
                .Select(c => new BefehlRow(c, Describe(c)))
                .ToList();

            // A missing joystick service and an empty device list both show the same "not found"
            // text. The extra hint below is shown only when the service exists but reports no
            // devices.
            JoystickGeraete.Text = _joystick is null || _joystick.Geraete.Count == 0
                ? "Kein Joystick gefunden."
                : string.Join("  ·  ", _joystick.Geraete.Select(g => g.Beschreibung));
            if (_joystick is not null && _joystick.Geraete.Count == 0)
            {
                JoystickLernstatus.Text = "Stecke den Joystick an und öffne dieses Fenster neu. Windows meldet ihn erst, wenn der Treiber fertig geladen hat.";
            }
            ZeigeBelegungen();

            // Counts the entries already recorded in the controls sheet. Zero gets its own wording
            // instead of "0 Tasten".
            var eingetragen = App.Settings.Steuerungsblatt.Count;
            SteuerungStand.Text = eingetragen == 0
                ? "Noch nichts eingetragen."
                : $"{eingetragen} Tasten eingetragen.";

            if (_joystick is not null)
            {
                // This subscription is removed again in OnClosed. Without that, the joystick
                // service would keep calling into a closed window.
                _joystick.Gedrueckt += JoystickGedrueckt;
            }
        }

        private void ZeigeBelegungen()
        {
            // Each mapping becomes a display row. The Kennung is kept in the row so the remove
            // button can identify which mapping to delete.
            var zeilen = Joystick.Belegungen
                .Select(b => new JoystickRow(b.Kennung, b.Taste, b.Geraet, Describe(b.Befehl)))
                .ToList();
            JoystickListe.ItemsSource = zeilen;
            JoystickLeer.Visibility = zeilen.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        private void JoystickGedrueckt(Joystickdruck druck)
        {
            // BeginInvoke queues the work on the window's dispatcher, so the controls are only
            // touched on the UI thread, whatever thread raises Gedrueckt.
            Dispatcher.BeginInvoke(() =>
            {
                // Outside learning mode, a press only shows what was recognized. This lets users
                // check that their buttons are detected.
                if (!_lerntTaste)
                {
                    JoystickLernstatus.Text = "Erkannt: " + druck.Klartext;
                    return;
                }
                if (JoystickBefehl.SelectedItem is not BefehlRow befehl)
                {
                    return;
                }

                // Jede Taste/jeder Schalter am gleichen Joystick löst genau eine Aktion aus.
                Joystick.Belegungen.RemoveAll(b => b.Kennung == druck.Kennung);
                Joystick.Belegungen.Add(new JoystickBelegung { Kennung = druck.Kennung, Geraet = druck.Geraet, Taste = druck.Taste, Befehl = befehl.Befehl });
                FlightHelper.App.Settings.SettingsStore.Save(App.Settings);

                // Learning ends after the first press that was stored. Later presses only show
                // what was recognized.
                LernenBeenden();
                ZeigeBelegungen();
                JoystickLernstatus.Text = $"{druck.Klartext} löst jetzt aus: {befehl.What}";
            });
        }

        private void JoystickEinlernen_Click(object sender, RoutedEventArgs e)
        {
            // The same button both starts and cancels learning. While learning, its label is
            // "Abbrechen".
            if (_lerntTaste)
            {
                LernenBeenden();
                JoystickLernstatus.Text = "Abgebrochen — es wurde nichts geändert.";
                return;
            }
            // Learning requires at least one device and a chosen command. Each missing requirement
            // leaves its own status message and does not enter learning mode.
            if (_joystick is null || _joystick.Geraete.Count == 0)
            {
                JoystickLernstatus.Text = "Es ist kein Joystick angeschlossen.";
                return;
            }
            if (JoystickBefehl.SelectedItem is not BefehlRow befehl)
            {
                JoystickLernstatus.Text = "Wähle zuerst links den Befehl aus, der auf die Taste soll.";
                return;
            }

            _lerntTaste = true;
            // The window flag and the service flag are set together. LernenBeenden and OnClosed
            // reset both.
            _joystick.TasteEinlernen = true;
            JoystickEinlernen.Content = "Abbrechen";
            JoystickLernstatus.Text = $"Drücke jetzt die Taste am Joystick, die „{befehl.What}“ auslösen soll.";
        }

        private void LernenBeenden()
        {
            _lerntTaste = false;
            if (_joystick is not null)
            {
                _joystick.TasteEinlernen = false;
            }
            JoystickEinlernen.Content = "Taste drücken …";
        }

        private void JoystickEntfernen_Click(object sender, RoutedEventArgs e)
        {
            // The remove button's Tag carries the Kennung of its row. Every mapping with that
            // Kennung is removed, saved and the list redrawn.
            if (sender is not FrameworkElement el || el.Tag is not string kennung)
            {
                return;
            }
            Joystick.Belegungen.RemoveAll(b => b.Kennung == kennung);
            FlightHelper.App.Settings.SettingsStore.Save(App.Settings);
            ZeigeBelegungen();
        }

        private void Joystick_Changed(object sender, RoutedEventArgs e)
        {
            if (_laedt)
            {
                return;
            }
            Joystick.Enabled = JoystickAn.IsChecked == true;
            FlightHelper.App.Settings.SettingsStore.Save(App.Settings);
        }

        protected override void OnClosed(EventArgs e)
        {
            // A capture left open would leave the global hotkeys paused. Ending it re-registers
            // them before the window goes away.
            if (_lerntKuerzel is not null)
            {
                KuerzelLernenBeenden();
            }
            if (_joystick is not null)
            {
                _joystick.Gedrueckt -= JoystickGedrueckt;
                // Learning mode is switched off in the service too, in case the window is closed
                // in the middle of learning.
                _joystick.TasteEinlernen = false;
            }
            base.OnClosed(e);
        }

        private void Close_Click(object sender, RoutedEventArgs e) => Close();

        // ------------------------------------------------------------------ Farben

        private void FuelleFarben()
        {
            // The picker lists every scheme name. The stored name is passed through MitNamen, and
            // the name of the scheme it returns is selected.
            FarbschemaWahl.ItemsSource = Core.Darstellung.Farbschemata.Alle.Select(s => s.Name).ToList();
            FarbschemaWahl.SelectedItem = Core.Darstellung.Farbschemata.MitNamen(App.Settings.Darstellung.SchemaName).Name;
            ZweckZeigen();
            ProbenZeigen();
        }

        private void Farbschema_Changed(object sender, SelectionChangedEventArgs e)
        {
            if (_laedt || FarbschemaWahl.SelectedItem is not string name)
            {
                return;
            }

            // Beim ersten Mal „Eigene Farben“ mit den Farben des bisherigen Schemas vorbesetzen.
            if (name == "Eigene Farben" && !App.Settings.Darstellung.HatEigene)
            {
                var aktuell = App.Settings.Darstellung.Schema();
                App.Settings.Darstellung.EigenerGrund = aktuell.Grund;
                App.Settings.Darstellung.EigeneLinie = aktuell.Linie;
                App.Settings.Darstellung.EigenesSignal = aktuell.Signal;
            }

            App.Settings.Darstellung.SchemaName = name;
            FarbenAnwenden();
            ZweckZeigen();
            ProbenZeigen();
        }

        private void Farbe_Waehlen(object sender, RoutedEventArgs e)
        {
            // Each swatch button carries the name of the colour field in its Tag. Any value other
            // than "Grund" or "Linie" is treated as the signal colour.
            if (sender is not Button probe || probe.Tag is not string feld)
            {
                return;
            }
            var aktuell = App.Settings.Darstellung.Schema();
            // The colour picker opens with the colour the current scheme is showing and a text
            // describing what that colour is used for.
            var (farbe, zweck) = feld switch
            {
                "Grund" => (aktuell.Grund, "Der Hintergrund — Fensterfläche und Zifferblatt der Instrumente."),
                "Linie" => (aktuell.Linie, "Die Rahmenfarbe — Kachelränder, Trennlinien, Skalenteilung."),
                _ => (aktuell.Signal, "Die Signalfarbe — grüner Bogen, Sollkurs, der wichtigste Wert auf dem Schirm."),
            };
            var wahl = new Farbwahlfenster(farbe, zweck) { Owner = this };
            // Cancelling the dialog leaves the settings untouched. Only a confirmed choice is
            // stored as Hex in the matching custom field.
            if (wahl.ShowDialog() != true)
            {
                return;
            }

            switch (feld)
            {
                case "Grund" : App.Settings.Darstellung.EigenerGrund = wahl.Hex; break;
                case "Linie" : App.Settings.Darstellung.EigeneLinie = wahl.Hex; break;
                default      : App.Settings.Darstellung.EigenesSignal = wahl.Hex; break;
            }
            FarbenAnwenden();
            ProbenZeigen();
        }

        private void FarbenZuruecksetzen_Click(object sender, RoutedEventArgs e)
        {
            // Copies the factory scheme's three colours into the custom fields. The scheme name
            // stays the same, so the custom scheme remains selected with the factory colours.
            App.Settings.Darstellung.EigenerGrund = Core.Darstellung.Farbschemata.Werk.Grund;
            App.Settings.Darstellung.EigeneLinie = Core.Darstellung.Farbschemata.Werk.Linie;
            App.Settings.Darstellung.EigenesSignal = Core.Darstellung.Farbschemata.Werk.Signal;
            FarbenAnwenden();
            ProbenZeigen();
        }

        private void FarbenAnwenden()
        {
            // Every colour change goes through this method: the scheme is applied to the running
            // app and then saved.
            Darstellung.Farbwerk.Anwenden(App.Settings.Darstellung.Schema());
            FlightHelper.App.Settings.SettingsStore.Save(App.Settings);
        }

        private void ZweckZeigen()
        {
            // The description is chosen by the displayed scheme name. An unknown name shows no
            // text.
            FarbschemaZweck.Text = (FarbschemaWahl.SelectedItem as string) switch
            {
                "Signalgrün auf Dunkel" => "Das gewohnte Bild: Signalgrün auf dunklem Blau — dieselben Farben wie auf der Webseite.",
                "Glascockpit"           => "Fast schwarz, kühles Weiß, Cyan als Signalfarbe — die Anmutung eines G1000.",
                "Nachtflug"             => "Alles heruntergedimmt, warme Signalfarbe. Für den dunklen Raum, in dem ein heller Schirm blendet.",
                "Bernstein"             => "Monochrom wie die alten Röhrenanzeigen.",
                "Hell"                  => "Heller Grund für den Schirm im hellen Raum, wo Dunkel nur spiegelt.",
                "Eigene Farben"         => "Hintergrund, Rahmen und Signalfarbe selbst gemischt. Auf eine der Flächen klicken.",
                _                       => string.Empty,
            };
        }

        /// <summary>
        /// The swatches and hex labels always show the scheme that is in effect. Editing and
        /// resetting are enabled only for the custom scheme, and the lock notice is shown
        /// otherwise.
        /// </summary>
        private void ProbenZeigen()
        {
            var schema = App.Settings.Darstellung.Schema();
            var eigen = App.Settings.Darstellung.IstEigen;
            ProbeGrund.Background = Pinsel(schema.Grund);
            ProbeLinie.Background = Pinsel(schema.Linie);
            ProbeSignal.Background = Pinsel(schema.Signal);
            WertGrund.Text = schema.Grund;
            WertLinie.Text = schema.Linie;
            WertSignal.Text = schema.Signal;
            EigeneFarbenBereich.IsEnabled = eigen;
            FarbenZuruecksetzen.IsEnabled = eigen;
            FarbenGesperrt.Visibility = eigen ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// ColorConverter accepts strings such as "#1A2B3C" or named colours. A string it cannot
        /// parse throws, which would break the preview.
        /// </summary>
        private static System.Windows.Media.Brush Pinsel(string farbe)
            => new System.Windows.Media.SolidColorBrush(
                (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(farbe));

        /// <summary>
        /// Used for the voice command list. Keys is passed as an empty string there.
        /// </summary>
        private sealed record Row(string Keys, string What, string Phrases = "");

        /// <summary>
        /// ToString is overridden so the joystick command picker shows the description, not the
        /// record's generated text.
        /// </summary>
        private sealed record BefehlRow(AppCommand Befehl, string What)
        {
            public override string ToString() => What;
        }

        private sealed record JoystickRow(string Kennung, string Taste, string Geraet, string What);

        /// <summary>
        /// Knopf is the label of the row's change button, either "Ändern" or "Abbrechen", depending
        /// on whether this command is being learned.
        /// </summary>
        private sealed record KuerzelRow(AppCommand Befehl, string Keys, string What, string Vermerk, string Knopf);
    }
}

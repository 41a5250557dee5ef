/*
 * Turns each remote command into an action on the main view model or its checklist, then speaks a
 * short result through the announcer. Execute first moves onto the WPF UI thread when it is called
 * from another thread. It then switches on the command and finally raises Executed with a
 * localized label. Helper methods build the spoken text: they strip bracketed parts from titles,
 * fall back to a fixed sentence when a display value is a dash or empty, and rewrite units as
 * words. Optional overlay, learning-mode and window hooks are skipped silently when they are not
 * set.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Threading;
using FlightHelper.App.ViewModels;
using FlightHelper.App.Windows;
using FlightHelper.Core.Checklists;
using FlightHelper.Core.Model;
using FlightHelper.Core.Nav;
using FlightHelper.Core.Sprachen;

namespace FlightHelper.App.Remote;

/// <summary>
/// Führt die Befehle der Fernbedienung aus — Checkliste, Ansagen, Karten, Funk und Overlays — und sagt an, was passiert ist.
/// </summary>
public sealed class RemoteControl
{
    /// <summary>
    /// Source of all state the commands read and change; nothing is cached here, so each
    /// announcement reflects the view model at the moment the command runs.
    /// </summary>
    private readonly MainViewModel _viewModel;
    private readonly Announcer _announcer;

    public RemoteControl(MainViewModel viewModel, Announcer announcer)
    {
        _viewModel = viewModel;
        _announcer = announcer;
    }

    /// <summary>Meldet nach dem Ausführen, was gemacht wurde — angezeigt im Fernbedienung-Fenster.</summary>
    public event Action<string>? Executed;

    /// <summary>
    /// When null, ToggleOverlays and EditOverlays change nothing and say nothing, but Executed
    /// still fires for them.
    /// </summary>
    public OverlayManager? Overlays { get; init; }

    /// <summary>Lernmodus: Joystick-Knopf drücken, was sich im Flugzeug tut, ins Steuerungsblatt eintragen.</summary>
    public Steuerungslernen? Lernen { get; init; }

    /// <summary>Das Fenster anzeigen, in dem bei jedem Druck die Zeilen des Flugzeugs aufleuchten.</summary>
    public Action? SteuerungsblattZeigen { get; init; }

    /// <summary>Das Fenster anzeigen, in dem die Schalter des Schemas auf und ab gehen.</summary>
    public Action? CockpitZeigen { get; init; }

    public void Execute(AppCommand command)
    {
        // Application.Current is null when no WPF application object exists; then the command runs
        // directly on the calling thread.
        Dispatcher? dispatcher = Application.Current?.Dispatcher;
        if (dispatcher is not null && !dispatcher.CheckAccess())
        {
            // BeginInvoke queues the same command on the UI thread and returns at once, so the
            // caller does not wait and only the re-entered call raises Executed.
            dispatcher.BeginInvoke(new Action(() => Execute(command)));
            return;
        }

        ChecklistViewModel checklist = _viewModel.Checklist;

        // A command without a case does nothing here but still reaches the Executed notification
        // below.
        switch (command)
        {
            // Each checklist move is spoken after it happens, so the announcement reads the newly
            // selected item; speaking first would read the old one.
            case AppCommand.TickAndAdvance:
                checklist.TickAndAdvance();
                SayCurrentItem();
                break;
            case AppCommand.NextItem:
                checklist.StepItem(1);
                SayCurrentItem();
                break;
            case AppCommand.PreviousItem:
                checklist.StepItem(-1);
                SayCurrentItem();
                break;
            case AppCommand.NextList:
                checklist.StepList(1);
                // The list title loses its bracketed parts and is followed by the current item,
                // e.g. "Before Start. Fuel pump: ON."
                _announcer.Say(WithoutBrackets(checklist.ListTitle) + ". " + CurrentItemText());
                break;
            case AppCommand.PreviousList:
                checklist.StepList(-1);
                _announcer.Say(WithoutBrackets(checklist.ListTitle) + ". " + CurrentItemText());
                break;
            case AppCommand.ResetTicks:
                checklist.ResetAll();
                _announcer.Say(Sprache.T("Alle Haken zurückgesetzt."));
                break;
            case AppCommand.ReadItem:
                SayCurrentItem();
                break;
            case AppCommand.ReadHelp:
                SayHelp();
                break;
            case AppCommand.ReadPhase:
                _announcer.Say(Sprache.T("Flugphase {0}.", _viewModel.Phase));
                break;
            case AppCommand.ReadRadio:
                SayRadio();
                break;
            case AppCommand.ReadAltimeter:
                SayAltimeter();
                break;
            case AppCommand.ReadCallsign:
                SayCallsign();
                break;
            case AppCommand.ReadNumbers:
                SayNumbers();
                break;
            case AppCommand.ShowOverview:
                // Enlarged holds a single value, so showing one map replaces any other, and
                // CloseMap sets None.
                _viewModel.Enlarged = EnlargedMap.Overview;
                break;
            case AppCommand.ShowCourse:
                _viewModel.Enlarged = EnlargedMap.Course;
                break;
            case AppCommand.ShowRoute:
                _viewModel.Enlarged = EnlargedMap.Route;
                break;
            case AppCommand.CloseMap:
                _viewModel.Enlarged = EnlargedMap.None;
                break;
            case AppCommand.Silence:
                _announcer.Stop();
                break;
            case AppCommand.ShowEmergency:
                // The command gets a null parameter; whether a list actually opened is read back
                // from ImNotverfahren afterwards rather than assumed.
                _viewModel.Checklist.NotfallCommand.Execute(null);
                // Without an emergency list nothing opens, and no normal list is announced as one.
                if (_viewModel.Checklist.ImNotverfahren) _announcer.Say(Sprache.T("Notverfahren: {0}", WithoutBrackets(_viewModel.Checklist.ListTitle)));
                break;
            case AppCommand.SetAltimeter:
                // SetzenMeldung is read only after the set command has run, so the spoken text is
                // the message the view model holds once this operation finishes.
                _viewModel.QnhSetzenCommand.Execute(null);
                _announcer.Say(_viewModel.SetzenMeldung);
                break;
            case AppCommand.SetRadio:
                _viewModel.FunkSetzenCommand.Execute(null);
                _announcer.Say(_viewModel.SetzenMeldung);
                break;
            case AppCommand.SetTransponder:
                _viewModel.TransponderSetzenCommand.Execute(null);
                _announcer.Say(_viewModel.SetzenMeldung);
                break;
            case AppCommand.SetRadioAtis:
                _viewModel.StationSetzen(FrequencyKind.Atis);
                _announcer.Say(_viewModel.SetzenMeldung);
                break;
            case AppCommand.SetRadioGround:
                _viewModel.StationSetzen(FrequencyKind.Ground);
                _announcer.Say(_viewModel.SetzenMeldung);
                break;
            case AppCommand.SetRadioTower:
                _viewModel.StationSetzen(FrequencyKind.Tower);
                _announcer.Say(_viewModel.SetzenMeldung);
                break;
            case AppCommand.ToggleOverlays:
                if (Overlays is not null)
                {
                    Overlays.Umschalten();
                    // Aktiv is read after toggling, so the sentence describes the new state.
                    _announcer.Say(Overlays.Aktiv
                        ? Sprache.T("Overlays an. Sie liegen nur über dem Simulator, wenn er im randlosen Fenstermodus läuft.")
                        : Sprache.T("Overlays aus."));
                }
                break;
            case AppCommand.ToggleControlLearning:
                if (Lernen is not null)
                {
                    // Umschalten flips the flag and returns the new value, so true means learning
                    // mode has just been turned on.
                    _announcer.Say(Lernen.Umschalten() ? Sprache.T("Lernmodus an. Drücke die Tasten am Joystick einzeln, ich sage dir, was sie im Flugzeug tun. Die Joystick-Fernbedienung ist so lange aus.") : Sprache.T("Lernmodus aus."));
                }
                break;
            case AppCommand.ShowControls:
                SteuerungsblattZeigen?.Invoke();
                break;
            case AppCommand.ShowCockpit:
                CockpitZeigen?.Invoke();
                break;
            case AppCommand.EditOverlays:
                if (Overlays is not null)
                {
                    Overlays.BearbeitenUmschalten();
                    // Bearbeiten is read after the toggle, so the announcement matches the new
                    // edit state.
                    _announcer.Say(Overlays.Bearbeiten
                        ? Sprache.T("Overlays lassen sich jetzt verschieben.")
                        : Sprache.T("Overlays festgesetzt."));
                }
                break;
        }

        // Raised for every command handled on this thread, including ones that did nothing because
        // an optional hook is missing.
        Executed?.Invoke(Label(command));
    }

    /// <summary>
    /// Gives "Label: Action." or just "Label." when the action is empty; label "Fuel pump (x)" with
    /// action "ON" becomes "Fuel pump: ON."
    /// </summary>
    private string CurrentItemText()
    {
        ChecklistItemViewModel? item = _viewModel.Checklist.SelectedItem;
        if (item is null)
        {
            return Sprache.T("Kein Punkt gewählt.");
        }

        string label = WithoutBrackets(item.Label);
        return item.Action.Length > 0 ? $"{label}: {item.Action}." : $"{label}.";
    }

    /// <summary>Der Aufklappteil (x)/(n) kann lang sein — die Sprachausgabe liest die Klammern einzeln vor.</summary>
    private static string WithoutBrackets(string text)
    {
        // Removes each parenthesised group together with the whitespace before it, then trims;
        // "Lights (x) check" becomes "Lights check".
        return Regex.Replace(text, @"\s*\([^)]*\)", string.Empty).Trim();
    }

    private void SayCurrentItem()
    {
        _announcer.Say(CurrentItemText());
    }

    private void SayHelp()
    {
        // Null when no item is selected or the item has no help; both cases get the same sentence.
        ItemHelp? help = _viewModel.Checklist.SelectedItem?.Help;
        if (help is null)
        {
            _announcer.Say(Sprache.T("Zu diesem Punkt ist keine Erklärung hinterlegt."));
            return;
        }

        // Empty fields become empty strings, which the join below drops, so only filled parts are
        // spoken, separated by single spaces; with all three empty the announcer receives an empty
        // string.
        string[] parts =
        [
            help.SwitchName.Length > 0 ? Sprache.T("Schalter: {0}.", help.SwitchName) : string.Empty,
            help.Location.Length > 0 ? Sprache.T("Er sitzt: {0}", help.Location) : string.Empty,
            help.Operation.Length > 0 ? Sprache.T("So bedienst du ihn: {0}", help.Operation) : string.Empty
        ];
        _announcer.Say(string.Join(' ', parts.Where(t => t.Length > 0)));
    }

    private void SayRadio()
    {
        // A dash or empty text counts as no value, so nothing is advised.
        if (_viewModel.RadioAdvice is "—" or "")
        {
            _announcer.Say(Sprache.T("Für diese Flugphase liegt kein Frequenzvorschlag vor."));
            return;
        }

        string text = Sprache.T("Vorschlag: {0}.", Announcer.SpellNumbers(_viewModel.RadioAdvice));
        // COM1 is appended only when it has a value, so a missing active frequency just shortens
        // the sentence.
        if (_viewModel.Com1 is not ("—" or ""))
        {
            text += " " + Sprache.T("Auf COM eins steht {0}.", Announcer.SpellNumbers(_viewModel.Com1));
        }
        _announcer.Say(text);
    }

    private void SayAltimeter()
    {
        if (_viewModel.Qnh is "—" or "")
        {
            _announcer.Say(Sprache.T("Kein QNH verfügbar."));
            return;
        }

        // Both values are reduced to digits and separators before spelling, so units in the
        // display are dropped; AltimeterSet is not checked for the dash, so a dash there spells as
        // an empty number.
        _announcer.Say(Sprache.T("QNH {0} Hektopascal. Eingestellt ist {1}.", Announcer.SpellNumbers(Digits(_viewModel.Qnh)), Announcer.SpellNumbers(Digits(_viewModel.AltimeterSet))));
    }

    private void SayCallsign()
    {
        if (_viewModel.Callsign is "—" or "")
        {
            _announcer.Say(Sprache.T("Im Sim ist kein Kennzeichen gesetzt."));
            return;
        }

        // The full callsign is spelled first, then the shortened form from Phonetics.Short.
        _announcer.Say(Sprache.T("Dein Rufzeichen: {0}. Abgekürzt {1}.",
            Phonetics.Spell(_viewModel.Callsign), Phonetics.Spell(Phonetics.Short(_viewModel.Callsign))));
    }

    private void SayNumbers()
    {
        // No dash check here; Speakable leaves text without known units unchanged, so a dash is
        // passed on as it is.
        _announcer.Say(Sprache.T("Höhe {0}. Fahrt {1}. Kurs {2}.", Speakable(_viewModel.Altitude), Speakable(_viewModel.Airspeed), Speakable(_viewModel.Heading)));
    }

    /// <summary>Lässt von einer Anzeige nur Ziffern und Dezimaltrenner übrig.</summary>
    private static string Digits(string text)
    {
        // A comma always counts as a decimal separator, a dot only in English. In German a dotted
        // thousands separator therefore disappears: "1.013 hPa" becomes "1013".
        return new string(text.Where(c => char.IsDigit(c) || c == ',' || (c == '.' && Sprache.IstEnglisch)).ToArray());
    }

    private static string Speakable(string text)
    {
        // "ft/min" must be replaced before "ft", otherwise it would become "feet/min". English
        // example: "1,200 ft/min" loses the comma, becomes "1200  feet per minute", and the double
        // space collapses. German example: "3.500 ft" becomes "3500Fuß".
        return Sprache.IstEnglisch
            ? text.Replace(",", string.Empty).Replace("ft/min", " feet per minute").Replace("ft", " feet").Replace("kt", " knots")
                  .Replace("°", " degrees").Replace("U/min", " RPM").Replace("  ", " ")
            : text.Replace(".", string.Empty).Replace("ft/min", "Fuß pro Minute").Replace("ft", "Fuß").Replace("kt", "Knoten")
                  .Replace("°", " Grad").Replace("U/min", "Umdrehungen");
    }

    private static string Label(AppCommand command)
    {
        // Commands without their own label fall back to the enum name; ReadAltimeter and
        // ToggleOverlays use fixed text that is not passed through translation.
        return command switch
        {
            AppCommand.TickAndAdvance => Sprache.T("abgehakt"),
            AppCommand.NextItem => Sprache.T("nächster Punkt"),
            AppCommand.PreviousItem => Sprache.T("vorheriger Punkt"),
            AppCommand.NextList => Sprache.T("nächste Liste"),
            AppCommand.PreviousList => Sprache.T("vorherige Liste"),
            AppCommand.ResetTicks => Sprache.T("Haken zurückgesetzt"),
            AppCommand.ReadItem => Sprache.T("Punkt vorgelesen"),
            AppCommand.ReadHelp => Sprache.T("Erklärung vorgelesen"),
            AppCommand.ReadPhase => Sprache.T("Flugphase"),
            AppCommand.ReadRadio => Sprache.T("Funk"),
            AppCommand.ReadAltimeter => "QNH",
            AppCommand.ReadCallsign => Sprache.T("Rufzeichen"),
            AppCommand.ReadNumbers => Sprache.T("Flugwerte"),
            AppCommand.ShowOverview => Sprache.T("Übersicht"),
            AppCommand.ShowCourse => Sprache.T("Kurskarte"),
            AppCommand.ShowRoute => Sprache.T("Flugroute"),
            AppCommand.CloseMap => Sprache.T("Karte zu"),
            AppCommand.Silence => Sprache.T("still"),
            AppCommand.ShowEmergency => Sprache.T("Notverfahren"),
            AppCommand.SetAltimeter => Sprache.T("Höhenmesser gestellt"),
            AppCommand.SetRadio => Sprache.T("Frequenz gesetzt"),
            AppCommand.SetTransponder => Sprache.T("Transponder gesetzt"),
            AppCommand.SetRadioAtis => Sprache.T("Bandansage"),
            AppCommand.SetRadioGround => Sprache.T("Rollkontrolle"),
            AppCommand.SetRadioTower => Sprache.T("Turm"),
            AppCommand.ToggleOverlays => "Overlays",
            AppCommand.EditOverlays => Sprache.T("Overlays verschieben"),
            AppCommand.ToggleControlLearning => Sprache.T("Lernmodus"),
            AppCommand.ShowControls => Sprache.T("Steuerungsblatt"),
            AppCommand.ShowCockpit => Sprache.T("Schema-Cockpit"),
            _ => command.ToString()
        };
    }
}

/*
 * Carries out each AppCommand against the main view model and reports the result aloud through the
 * Announcer, so every step can be followed without looking at a screen. Execute first moves itself
 * onto the WPF dispatcher thread and then switches on the command. Checklist moves, map changes
 * and set commands act on MainViewModel or its Checklist, while read commands build German
 * sentences from view-model strings. The helpers below strip bracketed page references, keep only
 * digits or spell out units before the text reaches the Announcer. After every command, Executed
 * raises a short German label for the command.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Threading;
using FlightHelper.App.Settings;
using FlightHelper.App.Windows;
using FlightHelper.App.ViewModels;
using FlightHelper.Core.Checklists;
using FlightHelper.Core.Model;
using FlightHelper.Core.Nav;
using FlightHelper.Core.Steuerung;

namespace FlightHelper.App.Remote;

/// <summary>
/// Executes remote control phrases against the running main view.
/// Everything reaches the Announcer; nothing relies on the pilot
/// being able to see a screen.
/// </summary>
public sealed class RemoteControl(MainViewModel viewModel, Announcer announcer)
{
    private readonly MainViewModel _viewModel = viewModel;
    private readonly Announcer _announcer = announcer;

    /// <summary>Overlays that can be switched and moved by command.</summary>
    public OverlayManager? Overlays { get; init; }

    /// <summary>Control learning for the joystick buttons.</summary>
    public Steuerungslernen? Lernen { get; init; }

    /// <summary>Shows the control sheet.</summary>
    public Action? SteuerungsblattZeigen { get; init; }

    /// <summary>Shows the schema cockpit.</summary>
    public Action? CockpitZeigen { get; init; }

    /// <summary>
    /// May be called from any thread, for example from the speech or joystick input. The work
    /// always runs on the UI thread, because it changes view-model state and the Announcer.
    /// </summary>
    public void Execute(AppCommand command)
    {
        // When no WPF Application exists, Application.Current is null and the command runs on the
        // calling thread.
        Dispatcher? dispatcher = Application.Current?.Dispatcher;
        if (dispatcher is not null && !dispatcher.CheckAccess())
        {
            // BeginInvoke queues the call and returns at once. The queued call raises Executed
            // later, and this call returns without raising it, so Executed fires once per command.
            dispatcher.BeginInvoke(() => Execute(command));
            return;
        }

        // The checklist is read once here, after the thread check, so all checklist cases work on
        // the same instance.
        ChecklistViewModel checklist = _viewModel.Checklist;

        switch (command)
        {
            // The item is read after the tick, so the voice names the item that follows, not the
            // one just ticked.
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

            // The list title is spoken without its bracketed page reference and is followed by the
            // current item, e.g. "Vor dem Anlassen. Hauptschalter: AN."
            case AppCommand.NextList:
                checklist.StepList(1);
                _announcer.Say($"{WithoutBrackets(checklist.ListTitle)}. {CurrentItemText()}");
                break;

            case AppCommand.PreviousList:
                checklist.StepList(-1);
                _announcer.Say($"{WithoutBrackets(checklist.ListTitle)}. {CurrentItemText()}");
                break;

            case AppCommand.ResetTicks:
                checklist.ResetAll();
                _announcer.Say("Alle Haken zurückgesetzt.");
                break;

            case AppCommand.ReadItem:
                SayCurrentItem();
                break;

            case AppCommand.ReadHelp:
                SayHelp();
                break;

            case AppCommand.ReadPhase:
                _announcer.Say($"Flugphase {_viewModel.Phase}.");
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

            // Confirmation is spoken only if the command has actually put the checklist into an
            // emergency procedure. Otherwise nothing is said.
            case AppCommand.ShowEmergency:
                _viewModel.Checklist.NotfallCommand.Execute(null);
                if (_viewModel.Checklist.ImNotverfahren) _announcer.Say($"Notverfahren: {WithoutBrackets(_viewModel.Checklist.ListTitle)}");
                break;

            // SetzenMeldung is read after the command has run, so the voice reports the message
            // that this command has just produced. The same order holds for the radio, transponder
            // and station cases below.
            case AppCommand.SetAltimeter:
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

            // When no OverlayManager was supplied, nothing happens and nothing is said, but
            // Executed still fires below. The same holds for Lernen, EditOverlays and the two Show
            // actions.
            case AppCommand.ToggleOverlays:
                if (Overlays is not null)
                {
                    Overlays.Umschalten();
                    // Aktiv is read after Umschalten, so the message describes the new state.
                    _announcer.Say(Overlays.Aktiv
                        ? "Overlays an. Sie liegen nur über dem Simulator, wenn er im randlosen Fenstermodus läuft."
                        : "Overlays aus.");
                }
                break;

            case AppCommand.ToggleControlLearning:
                if (Lernen is not null)
                {
                    _announcer.Say(Lernen.Umschalten()
                        ? "Lernmodus an. Drücke die Tasten am Joystick einzeln, ich sage dir, was sie im Flugzeug tun. Die Joystick-Fernbedienung ist so lange aus."
                        : "Lernmodus aus.");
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
                    _announcer.Say(Overlays.Bearbeiten
                        ? "Overlays lassen sich jetzt verschieben."
                        : "Overlays festgesetzt.");
                }
                break;
        }

        // This runs for every command that reaches the switch, including those that did nothing
        // because an optional dependency was null.
        Executed?.Invoke(Label(command));
    }

    public event Action<string>? Executed;

    /// <summary>
    /// Builds the sentence for the selected item. Label "Hauptschalter (S. 3)" with Action "AN"
    /// gives "Hauptschalter: AN."; with an empty Action it gives "Hauptschalter.". With no
    /// selection it gives a fixed notice.
    /// </summary>
    private string CurrentItemText()
    {
        ChecklistItemViewModel? item = _viewModel.Checklist.SelectedItem;
        if (item is null)
        {
            return "Kein Punkt gewählt.";
        }

        string text = $"{WithoutBrackets(item.Label)}";
        return item.Action.Length > 0 ? $"{text}: {item.Action}." : $"{text}.";
    }

    /// <summary>
    /// The title carries its page reference in brackets — correct on screen,
    /// but the voice would read out "Page 43a/3". The bracket stays visible
    /// while it is not spoken.
    /// </summary>
    private static string WithoutBrackets(string text)
    {
        // Removes every parenthesised group together with the whitespace before it, then trims.
        // "Vor dem Start (43a/3)" becomes "Vor dem Start".
        return Regex.Replace(text, @"\s*\([^)]*\)", string.Empty).Trim();
    }

    private void SayCurrentItem()
    {
        _announcer.Say(CurrentItemText());
    }

    private void SayHelp()
    {
        // Both a missing selection and an item without help end in the same "no explanation"
        // message.
        ItemHelp? help = _viewModel.Checklist.SelectedItem?.Help;
        if (help is null)
        {
            _announcer.Say("Zu diesem Punkt ist keine Erklärung hinterlegt.");
            return;
        }

        // Empty help fields become empty strings and are filtered out before the join, so only the
        // fields that exist are spoken, separated by single spaces.
        string[] parts =
        [
            help.SwitchName.Length > 0 ? $"Schalter: {help.SwitchName}." : string.Empty,
            help.Location.Length > 0 ? $"Er sitzt: {help.Location}" : string.Empty,
            help.Operation.Length > 0 ? $"So bedienst du ihn: {help.Operation}" : string.Empty
        ];

        _announcer.Say(string.Join(' ', parts.Where(part => part.Length > 0)));
    }

    private void SayRadio()
    {
        // "—" and an empty string both count as "no value"; SayAltimeter and SayCallsign use the
        // same test.
        if (_viewModel.RadioAdvice is "—" or "")
        {
            _announcer.Say("Für diese Flugphase liegt kein Frequenzvorschlag vor.");
            return;
        }

        string advice = $"Vorschlag: {Announcer.SpellNumbers(_viewModel.RadioAdvice)}.";

        // The current COM1 frequency is added only when one is shown, so the suggestion can still
        // be spoken on its own.
        if (_viewModel.Com1 is not ("—" or ""))
        {
            advice += $" Auf COM eins steht {Announcer.SpellNumbers(_viewModel.Com1)}.";
        }

        _announcer.Say(advice);
    }

    private void SayAltimeter()
    {
        if (_viewModel.Qnh is "—" or "")
        {
            _announcer.Say("Kein QNH verfügbar.");
            return;
        }

        // Only Qnh is checked for a placeholder. AltimeterSet goes through Digits unchecked, so a
        // "—" there yields an empty string.
        _announcer.Say(
            $"QNH {Announcer.SpellNumbers(Digits(_viewModel.Qnh))} Hektopascal. " +
            $"Eingestellt ist {Announcer.SpellNumbers(Digits(_viewModel.AltimeterSet))}.");
    }

    private void SayCallsign()
    {
        if (_viewModel.Callsign is "—" or "")
        {
            _announcer.Say("Im Sim ist kein Kennzeichen gesetzt.");
            return;
        }

        // The callsign is spelled twice: once in full and once in the shortened form that
        // Phonetics.Short returns.
        _announcer.Say(
            $"Dein Rufzeichen: {Phonetics.Spell(_viewModel.Callsign)}. " +
            $"Abgekürzt {Phonetics.Spell(Phonetics.Short(_viewModel.Callsign))}.");
    }

    private void SayNumbers()
    {
        _announcer.Say(
            $"Höhe {Speakable(_viewModel.Altitude)}. " +
            $"Fahrt {Speakable(_viewModel.Airspeed)}. " +
            $"Kurs {Speakable(_viewModel.Heading)}.");
    }

    /// <summary>
    /// Keeps digits and commas only. "1013 hPa" becomes "1013" and "29,92 inHg" becomes "29,92", so
    /// the unit and spaces are not passed to SpellNumbers.
    /// </summary>
    private static string Digits(string text)
    {
        return new string(text.Where(c => char.IsDigit(c) || c == ',').ToArray());
    }

    /// <summary>
    /// Values as they appear on the display are fine to read;
    /// units and degree signs are spelled out.
    /// </summary>
    private static string Speakable(string text)
    {
        // The order of replacements matters. Dots go first, so "3.500 ft" becomes "3500 Fuß".
        // "ft/min" is replaced before "ft", otherwise "500 ft/min" would turn into "500 Fuß/min".
        // "270°" becomes "270 Grad".
        return text
            .Replace(".", string.Empty)
            .Replace("ft/min", "Fuß pro Minute")
            .Replace("ft", "Fuß")
            .Replace("kt", "Knoten")
            .Replace("°", " Grad")
            .Replace("U/min", "Umdrehungen");
    }

    /// <summary>
    /// Returns the short German label sent with Executed. Any enum value without its own arm falls
    /// back to its enum name.
    /// </summary>
    private static string Label(AppCommand command)
    {
        return command switch
        {
            AppCommand.TickAndAdvance => "abgehakt",
            AppCommand.NextItem => "nächster Punkt",
            AppCommand.PreviousItem => "vorheriger Punkt",
            AppCommand.NextList => "nächste Liste",
            AppCommand.PreviousList => "vorherige Liste",
            AppCommand.ResetTicks => "Haken zurückgesetzt",
            AppCommand.ReadItem => "Punkt vorgelesen",
            AppCommand.ReadHelp => "Erklärung vorgelesen",
            AppCommand.ReadPhase => "Flugphase",
            AppCommand.ReadRadio => "Funk",
            AppCommand.ReadAltimeter => "QNH",
            AppCommand.ReadCallsign => "Rufzeichen",
            AppCommand.ReadNumbers => "Flugwerte",
            AppCommand.ShowOverview => "Übersicht",
            AppCommand.ShowCourse => "Kurskarte",
            AppCommand.ShowRoute => "Flugroute",
            AppCommand.CloseMap => "Karte zu",
            AppCommand.Silence => "still",
            AppCommand.ShowEmergency => "Notverfahren",
            AppCommand.SetAltimeter => "Höhenmesser gestellt",
            AppCommand.SetRadio => "Frequenz gesetzt",
            AppCommand.SetTransponder => "Transponder gesetzt",
            AppCommand.SetRadioAtis => "Bandansage",
            AppCommand.SetRadioGround => "Rollkontrolle",
            AppCommand.SetRadioTower => "Turm",
            AppCommand.ToggleOverlays => "Overlays",
            AppCommand.EditOverlays => "Overlays verschieben",
            AppCommand.ToggleControlLearning => "Lernmodus",
            AppCommand.ShowControls => "Steuerungsblatt",
            AppCommand.ShowCockpit => "Schema-Cockpit",
            _ => command.ToString()
        };
    }
}

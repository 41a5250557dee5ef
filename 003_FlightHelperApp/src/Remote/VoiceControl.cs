/*
 * Listens on the default microphone for a fixed set of spoken commands and passes each accepted
 * one to the handler given to Start. Start picks a recognizer and builds two grammars from the
 * same phrase list, one that needs the wake word in front and one without it, and fills the
 * phrase-to-command table that both use. The wake grammar is always active. A 60 ms timer polls
 * the keyboard and enables the direct grammar only while Ctrl+Alt+Space is held. Low-confidence
 * results, unknown phrases and rejections are only reported through Heard, and Dispose stops the
 * timer before the engine.
 */
using System.Globalization;
using System.Speech.Recognition;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using FlightHelper.Core.Sprachen;

namespace FlightHelper.App.Remote;

/// <summary>
/// Spracheingabe. Erkennt eine Handvoll Kommandos — kein Freitext, kein Internet, keine
/// zweite Software. Windows bringt den Erkenner mit (SAPI), genau wie die Sprachausgabe.
///
/// Bevorzugt wird der Erkenner, der die aktuelle Sprache spricht; sonst der erste installierte.
/// Ein Kommando gilt mit vorangestelltem Weckwort oder, solange Strg+Alt+Leertaste gehalten
/// werden, auch ohne. Unsichere Erkennungen lösen nichts aus, sie werden nur gemeldet.
/// </summary>
public sealed class VoiceControl : IDisposable
{
    /// <summary>
    /// Win32 virtual-key codes polled by IsDown; VkMenu is the Alt key.
    /// </summary>
    private const int VkSpace = 0x20;
    private const int VkControl = 0x11;
    private const int VkMenu = 0x12;
    [DllImport("user32.dll")] private static extern short GetAsyncKeyState(int vKey);

    /// <summary>
    /// BuildGrammar fills this for both grammars, so each phrase is written twice with the same
    /// command. If one phrase were listed under two commands, the later entry would win. The lookup
    /// ignores case, so recognizer output that differs only in case still matches.
    /// </summary>
    private readonly Dictionary<string, AppCommand> _byPhrase = new(StringComparer.OrdinalIgnoreCase);
    private SpeechRecognitionEngine? _engine;
    private Grammar? _wakeGrammar;
    private Grammar? _directGrammar;
    /// <summary>
    /// The timer is created with the object, so it ticks on the dispatcher of the thread that
    /// constructed VoiceControl. A press or release is noticed within one 60 ms tick.
    /// </summary>
    private readonly DispatcherTimer _pushToTalkWatch = new() { Interval = TimeSpan.FromMilliseconds(60) };
    private Action<AppCommand>? _handler;
    /// <summary>
    /// Holds the key state from the last poll. WatchTalkKey compares against it, so the grammar and
    /// the event change only on a press or release, not on every tick.
    /// </summary>
    private bool _talkKeyDown;

    /// <summary>Das Weckwort in der aktuellen Sprache.</summary>
    public static string WakeWord => Sprache.IstEnglisch ? "Helper" : "Helfer";

    /// <summary>
    /// Set when Start finds no recognizer or catches an exception; it stays empty on success.
    /// </summary>
    public string Problem { get; private set; } = string.Empty;
    public string RecognizerName { get; private set; } = string.Empty;
    /// <summary>
    /// Results below this share (0.4 = 40 %) are shown but not acted on.
    /// </summary>
    public double MinimumConfidence { get; set; } = 0.4;
    public double LastConfidence { get; private set; }

    /// <summary>
    /// Passes the text to show and whether a command was carried out (true) or only heard (false).
    /// </summary>
    public event Action<string, bool>? Heard;
    /// <summary>Die Oberfläche zeigt, ob die Sprechtaste gerade gehalten wird.</summary>
    public event Action<bool>? TalkKeyChanged;

    /// <summary>Die Kommandos in der aktuellen Sprache.</summary>
    public static IReadOnlyList<(AppCommand Command, string[] Phrases)> Vocabulary =>
        Sprache.IstEnglisch ? Englisch : Deutsch;

    /// <summary>
    /// Each phrase maps to one command. BuildGrammar flattens the list into one Choices set, so the
    /// grammar accepts exactly these phrases and nothing longer or shorter.
    /// </summary>
    private static readonly IReadOnlyList<(AppCommand, string[])> Deutsch =
    [
        (AppCommand.TickAndAdvance, new[] { "abhaken", "erledigt", "gemacht", "check" }),
        (AppCommand.NextItem,       new[] { "weiter", "nächster Punkt", "nächste" }),
        (AppCommand.PreviousItem,   new[] { "zurück", "vorheriger Punkt" }),
        (AppCommand.NextList,       new[] { "nächste Liste" }),
        (AppCommand.PreviousList,   new[] { "vorherige Liste" }),
        (AppCommand.ReadItem,       new[] { "vorlesen", "was ist dran", "wo sind wir" }),
        (AppCommand.ReadHelp,       new[] { "erklärung", "erkläre", "hilfe", "wo ist der Schalter" }),
        (AppCommand.ReadPhase,      new[] { "Flugphase", "Phase" }),
        (AppCommand.ReadRadio,      new[] { "Funk", "Frequenz", "welche Frequenz" }),
        (AppCommand.ReadAltimeter,  new[] { "Höhenmesser", "QNH", "Luftdruck" }),
        (AppCommand.ReadCallsign,   new[] { "Rufzeichen", "Kennzeichen", "wie heiße ich" }),
        (AppCommand.ReadNumbers,    new[] { "Flugwerte", "Werte", "Höhe und Fahrt" }),
        (AppCommand.ShowOverview,   new[] { "Übersicht", "Übersichtskarte" }),
        (AppCommand.ShowCourse,     new[] { "Kurskarte" }),
        (AppCommand.ShowRoute,      new[] { "Flugroute", "Route" }),
        (AppCommand.CloseMap,       new[] { "Karte zu", "Karte schließen" }),
        (AppCommand.ResetTicks,     new[] { "Haken zurücksetzen" }),
        (AppCommand.Silence,        new[] { "still", "Ruhe", "aufhören" }),
        (AppCommand.ShowEmergency,  new[] { "Notfall", "Notverfahren", "Notcheckliste" }),
        (AppCommand.SetAltimeter,   new[] { "QNH setzen", "Höhenmesser setzen", "Höhenmesser stellen" }),
        (AppCommand.SetRadio,       new[] { "Frequenz setzen", "Funk setzen", "Frequenz einstellen" }),
        (AppCommand.SetTransponder,  new[] { "Transponder setzen", "Transponder stellen", "Squawk setzen" }),
        (AppCommand.SetRadioAtis,    new[] { "ATIS", "Bandansage", "ATIS setzen", "Wetter abhören" }),
        (AppCommand.SetRadioGround,  new[] { "Rollkontrolle", "Boden", "Rollkontrolle setzen" }),
        (AppCommand.SetRadioTower,   new[] { "Turm", "Tower", "Turm setzen" }),
        (AppCommand.ShowControls,    new[] { "Belegung", "Steuerung", "Steuerungsblatt" }),
        (AppCommand.ToggleControlLearning, new[] { "Lernmodus", "Steuerung lernen" }),
        // Den eigenen Schalter zeigen, nicht erklären.
        (AppCommand.ShowCockpit,           new[] { "Cockpit", "Schaltertafel" }),
    ];

    private static readonly IReadOnlyList<(AppCommand, string[])> Englisch =
    [
        (AppCommand.TickAndAdvance, new[] { "check", "checked", "done", "complete" }),
        (AppCommand.NextItem,       new[] { "next", "next item", "skip" }),
        (AppCommand.PreviousItem,   new[] { "back", "previous", "previous item" }),
        (AppCommand.NextList,       new[] { "next list", "next checklist" }),
        (AppCommand.PreviousList,   new[] { "previous list", "previous checklist" }),
        (AppCommand.ReadItem,       new[] { "read", "read item", "where are we" }),
        (AppCommand.ReadHelp,       new[] { "explain", "explanation", "help", "where is the switch" }),
        (AppCommand.ReadPhase,      new[] { "flight phase", "phase" }),
        (AppCommand.ReadRadio,      new[] { "radio", "frequency", "which frequency" }),
        (AppCommand.ReadAltimeter,  new[] { "altimeter", "QNH", "pressure" }),
        (AppCommand.ReadCallsign,   new[] { "callsign", "registration", "who am I" }),
        (AppCommand.ReadNumbers,    new[] { "flight data", "numbers", "altitude and speed" }),
        (AppCommand.ShowOverview,   new[] { "overview", "overview map" }),
        (AppCommand.ShowCourse,     new[] { "course map" }),
        (AppCommand.ShowRoute,      new[] { "flight plan", "route" }),
        (AppCommand.CloseMap,       new[] { "close map", "map off" }),
        (AppCommand.ResetTicks,     new[] { "reset checks" }),
        (AppCommand.Silence,        new[] { "silence", "quiet", "stop talking" }),
        (AppCommand.ShowEmergency,  new[] { "emergency", "emergency procedures", "emergency checklist" }),
        (AppCommand.SetAltimeter,   new[] { "set QNH", "set altimeter", "set the altimeter" }),
        (AppCommand.SetRadio,       new[] { "set frequency", "set radio", "tune frequency" }),
        (AppCommand.SetTransponder,  new[] { "set transponder", "set squawk" }),
        (AppCommand.SetRadioAtis,    new[] { "ATIS", "set ATIS", "get weather" }),
        (AppCommand.SetRadioGround,  new[] { "ground", "set ground" }),
        (AppCommand.SetRadioTower,   new[] { "tower", "set tower" }),
        (AppCommand.ShowControls,    new[] { "controls", "my controls", "controls sheet" }),
        (AppCommand.ToggleControlLearning, new[] { "learn mode", "learn controls" }),
        (AppCommand.ShowCockpit,           new[] { "cockpit", "switch panel" }),
    ];

    public bool IsRunning { get; private set; }

    /// <summary>
    /// Stores the handler first and then sets up the engine. Any failure leaves IsRunning false and
    /// puts the reason in Problem instead of throwing.
    /// </summary>
    public void Start(Action<AppCommand> handler)
    {
        _handler = handler;
        try
        {
            // Compares each recognizer's two-letter language code with Sprache.Aktuell and falls
            // back to the first installed recognizer. In that case the phrases still come from the
            // current language.
            var recognizer = SpeechRecognitionEngine.InstalledRecognizers()
                                 .FirstOrDefault(r => r.Culture.TwoLetterISOLanguageName == Sprache.Aktuell)
                             ?? SpeechRecognitionEngine.InstalledRecognizers().FirstOrDefault();
            if (recognizer is null)
            {
                Problem = Sprache.T("Es ist kein Spracherkenner installiert.");
                return;
            }
            RecognizerName = recognizer.Description;

            _engine = new SpeechRecognitionEngine(recognizer);
            // Both grammars use the chosen recognizer's culture. The direct grammar starts
            // disabled, so only wake-word sentences count until the talk keys are held.
            _engine.LoadGrammar(_wakeGrammar = BuildGrammar(recognizer.Culture, true));
            _engine.LoadGrammar(_directGrammar = BuildGrammar(recognizer.Culture, false));
            _directGrammar.Enabled = false;
            _engine.SpeechRecognized += OnRecognized;
            _engine.SpeechRecognitionRejected += OnRejected;
            _engine.SetInputToDefaultAudioDevice();
            // Multiple: nach jeder Erkennung weiter zuhören.
            _engine.RecognizeAsync(RecognizeMode.Multiple);
            // Sprechtaste abfragen: solange Strg+Alt+Leertaste gehalten werden, gilt die Grammatik ohne Weckwort.
            _pushToTalkWatch.Tick += WatchTalkKey;
            // Polling starts only after the engine is listening, so enabling the direct grammar
            // always has a running engine behind it.
            _pushToTalkWatch.Start();
            IsRunning = true;
        }
        catch (Exception ex)
        {
            Problem = ex.Message;
            IsRunning = false;
        }
    }

    /// <summary>
    /// Returns one grammar per call and, as a side effect, refills _byPhrase from the current
    /// Vocabulary.
    /// </summary>
    private Grammar BuildGrammar(CultureInfo culture, bool withWakeWord)
    {
        var commands = new Choices();
        foreach (var (command, phrases) in Vocabulary)
        {
            foreach (var phrase in phrases)
            {
                commands.Add(phrase);
                _byPhrase[phrase] = command;
            }
        }

        var builder = new GrammarBuilder { Culture = culture };
        // With the wake word, both words must come in one utterance, e.g. "Helfer weiter"; a lone
        // "weiter" matches only the direct grammar.
        if (withWakeWord) builder.Append(WakeWord); // Weckwort + Kommando in einem Satz
        builder.Append(commands);

        return new Grammar(builder) { Name = withWakeWord ? "Weckwort" : "Direkt" };
    }

    /// <summary>
    /// Runs on every timer tick. All three keys must be down at once, and releasing any one of them
    /// disables the direct grammar again.
    /// </summary>
    private void WatchTalkKey(object? sender, EventArgs e)
    {
        var down = IsDown(VkControl) && IsDown(VkMenu) && IsDown(VkSpace);
        if (down == _talkKeyDown) return;
        _talkKeyDown = down;
        if (_directGrammar is not null) _directGrammar.Enabled = down;
        TalkKeyChanged?.Invoke(down);
    }

    /// <summary>
    /// The high bit of GetAsyncKeyState's result is set while the key is down at the moment of the
    /// call.
    /// </summary>
    private static bool IsDown(int key) => (GetAsyncKeyState(key) & 0x8000) != 0;

    /// <summary>
    /// Handles results from either grammar in three steps: the confidence check, then stripping the
    /// wake word, then the phrase lookup. Only a phrase found in the table reaches the handler.
    /// </summary>
    private void OnRecognized(object? sender, SpeechRecognizedEventArgs e)
    {
        var result = e.Result.Text;
        LastConfidence = e.Result.Confidence;
        // Example: confidence 0.35 against the default 0.4 is reported as about 35 % with 40 %
        // needed, and no command runs.
        if (e.Result.Confidence < MinimumConfidence)
        {
            // Zu unsicher → nicht handeln, nur zeigen, was verstanden wurde.
            Heard?.Invoke(Sprache.T("{0} — nur {1:P0} sicher, nötig sind {2:P0}",
                result, e.Result.Confidence, MinimumConfidence), false);
            return;
        }

        // Steht das Weckwort vorn, wird es abgeschnitten; der Rest ist das Kommando.
        var phrase = result.StartsWith(WakeWord, StringComparison.OrdinalIgnoreCase)
            ? result[WakeWord.Length..].Trim(' ', ',')
            : result;

        // A miss is still reported, with false, so the user sees what was heard.
        if (!_byPhrase.TryGetValue(phrase, out var command))
        {
            Heard?.Invoke(result, false);
            return;
        }
        Heard?.Invoke(result, true);
        _handler?.Invoke(command);
    }

    // Abgelehnt: nur zeigen, was ungefähr verstanden wurde.
    private void OnRejected(object? sender, SpeechRecognitionRejectedEventArgs e)
    {
        // The result may be null or blank, and then nothing is reported.
        var recognized = e.Result?.Text;
        if (!string.IsNullOrWhiteSpace(recognized))
            Heard?.Invoke(Sprache.T("{0} (nicht sicher genug)", recognized), false);
    }

    /// <summary>
    /// Stops and unhooks the timer before touching the engine, so no tick toggles a grammar on a
    /// disposed engine. Errors while stopping are caught, and the finally block clears the engine
    /// and IsRunning even after the early return.
    /// </summary>
    public void Dispose()
    {
        _pushToTalkWatch.Stop();
        _pushToTalkWatch.Tick -= WatchTalkKey;
        try
        {
            if (_engine is null) return;
            _engine.RecognizeAsyncCancel();
            _engine.SpeechRecognized -= OnRecognized;
            _engine.SpeechRecognitionRejected -= OnRejected;
            _engine.Dispose();
        }
        catch (Exception) { /* sauber stoppen */ }
        finally { _engine = null; IsRunning = false; }
    }
}

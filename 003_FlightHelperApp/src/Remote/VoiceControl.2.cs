using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Speech.Recognition;

namespace FlightHelper.App.Remote;

/// <summary>
/// Voice control through the Windows speech recognizer.
///
/// Every phrase is spelled out as a complete alternative in one grammar —
/// if a phrase is not in the list, it is not recognized, and that is by
/// design: this device is switched on in the middle of a procedure and must
/// never react to something it did not expect. Phrases are matched again on
/// the result, so the behaviour does not come out of the engine's fuzzing.
/// </summary>
public sealed class VoiceControl : IDisposable
{
    public string Problem { get; private set; } = string.Empty;

    public string RecognizerName { get; private set; } = string.Empty;

    public bool IsRunning { get; private set; }

    /// <summary>
    /// Engine confidence below this value is ignored.
    /// The microphone picks up cockpit sound carelessly; a wrong action
    /// is worse than no action, so the threshold is on the safe side.
    /// </summary>
    public double MinimumConfidence { get; set; } = 0.40;

    /// <summary>
    /// Every phrase heard, and whether it was acted upon — rejected or
    /// unknown phrases are reported back to the pilot as well.
    /// </summary>
    public event Action<string, bool>? Heard;

    /// <summary>Push-to-talk pressed or released — shown, so the pilot can see it works.</summary>
    public event Action<bool>? TalkKeyChanged;

    /// <summary>
    /// The activation phrase, spoken before a command: "Helfer, erledigt".
    /// Without it, commands are only taken while the talk key
    /// (Ctrl+Alt+Space) is held.
    /// </summary>
    public const string WakeWord = "Helfer";

    private SpeechRecognitionEngine? _engine;
    private Grammar? _wakeGrammar;
    private Grammar? _directGrammar;
    private Action<AppCommand>? _handler;
    private readonly DispatcherTimer _pushToTalkWatch = new()
    {
        Interval = TimeSpan.FromMilliseconds(60)
    };
    private bool _talkKeyDown;

    private readonly Dictionary<string, AppCommand> _byPhrase =
        new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Every phrase the device understands; the grammars are built from this list.
    /// </summary>
    public static IReadOnlyList<(AppCommand Command, string[] Phrases)> Vocabulary { get; } =
    [
        (AppCommand.TickAndAdvance, ["abhaken", "erledigt", "gemacht", "check"]),
        (AppCommand.NextItem, ["weiter", "nächster Punkt", "nächste"]),
        (AppCommand.PreviousItem, ["zurück", "vorheriger Punkt"]),
        (AppCommand.NextList, ["nächste Liste"]),
        (AppCommand.PreviousList, ["vorherige Liste"]),
        (AppCommand.ReadItem, ["vorlesen", "was ist dran", "wo sind wir"]),
        (AppCommand.ReadHelp, ["erklärung", "erkläre", "hilfe", "wo ist der Schalter"]),
        (AppCommand.ReadPhase, ["Flugphase", "Phase"]),
        (AppCommand.ReadRadio, ["Funk", "Frequenz", "welche Frequenz"]),
        (AppCommand.ReadAltimeter, ["Höhenmesser", "QNH", "Luftdruck"]),
        (AppCommand.ReadCallsign, ["Rufzeichen", "Kennzeichen", "wie heiße ich"]),
        (AppCommand.ReadNumbers, ["Flugwerte", "Werte", "Höhe und Fahrt"]),
        (AppCommand.ShowOverview, ["Übersicht", "Übersichtskarte"]),
        (AppCommand.ShowCourse, ["Kurskarte"]),
        (AppCommand.ShowRoute, ["Flugroute", "Route"]),
        (AppCommand.CloseMap, ["Karte zu", "Karte schließen"]),
        (AppCommand.ResetTicks, ["Haken zurücksetzen"]),
        (AppCommand.Silence, ["still", "Ruhe", "aufhören"]),
        (AppCommand.ShowEmergency, ["Notfall", "Notverfahren", "Notcheckliste"]),
        (AppCommand.SetAltimeter, ["QNH setzen", "Höhenmesser setzen", "Höhenmesser stellen"]),
        (AppCommand.SetRadio, ["Frequenz setzen", "Funk setzen", "Frequenz einstellen"]),
        (AppCommand.SetTransponder, ["Transponder setzen", "Transponder stellen", "Squawk setzen"]),
        (AppCommand.SetRadioAtis, ["ATIS", "Bandansage", "ATIS setzen", "Wetter abhören"]),
        (AppCommand.SetRadioGround, ["Rollkontrolle", "Boden", "Rollkontrolle setzen"]),
        (AppCommand.SetRadioTower, ["Turm", "Tower", "Turm setzen"]),
        (AppCommand.ShowControls, ["Belegung", "Steuerung", "Steuerungsblatt"]),
        (AppCommand.ToggleControlLearning, ["Lernmodus", "Steuerung lernen"]),
        (AppCommand.ShowCockpit, ["Cockpit", "Schaltertafel"])
    ];

    public void Start(Action<AppCommand> handler)
    {
        _handler = handler;

        try
        {
            // The recognizer is chosen by language, not by what happens to be selected.
            RecognizerInfo? recognizer = SpeechRecognitionEngine.InstalledRecognizers()
                .FirstOrDefault(r => r.Culture.TwoLetterISOLanguageName == "de")
                ?? SpeechRecognitionEngine.InstalledRecognizers().FirstOrDefault();

            if (recognizer is null)
            {
                Problem = "Es ist kein Spracherkenner installiert.";
                return;
            }

            RecognizerName = recognizer.Description;

            _engine = new SpeechRecognitionEngine(recognizer);
            _engine.LoadGrammar(_wakeGrammar = BuildGrammar(recognizer.Culture, withWakeWord: true));
            _engine.LoadGrammar(_directGrammar = BuildGrammar(recognizer.Culture, withWakeWord: false));
            _directGrammar.Enabled = false;

            _engine.SpeechRecognized += OnRecognized;
            _engine.SpeechRecognitionRejected += OnRejected;

            _engine.SetInputToDefaultAudioDevice();
            _engine.RecognizeAsync(RecognizeMode.Multiple);

            _pushToTalkWatch.Tick += WatchTalkKey;
            _pushToTalkWatch.Start();

            IsRunning = true;
        }
        catch (Exception exception)
        {
            Problem = exception.Message;
            IsRunning = false;
        }
    }

    private Grammar BuildGrammar(System.Globalization.CultureInfo culture, bool withWakeWord)
    {
        Choices commands = new();

        foreach ((AppCommand command, string[] phrases) in Vocabulary)
        {
            foreach (string phrase in phrases)
            {
                commands.Add(phrase);
                _byPhrase[phrase] = command;
            }
        }

        GrammarBuilder builder = new() { Culture = culture };

        if (withWakeWord)
        {
            builder.Append(WakeWord);
        }

        builder.Append(commands);

        return new Grammar(builder)
        {
            Name = withWakeWord ? "Weckwort" : "Direkt",
        };
    }

    private void WatchTalkKey(object? sender, EventArgs e)
    {
        bool down = IsDown(VkControl) && IsDown(VkMenu) && IsDown(VkSpace);
        if (down == _talkKeyDown)
        {
            return;
        }

        _talkKeyDown = down;

        if (_directGrammar is not null)
        {
            _directGrammar.Enabled = down;
        }

        TalkKeyChanged?.Invoke(down);
    }

    private static bool IsDown(int key) => (GetAsyncKeyState(key) & 0x8000) != 0;

    [DllImport("user32.dll")]
    private static extern short GetAsyncKeyState(int vKey);

    private const int VkSpace = 0x20;
    private const int VkControl = 0x11;
    private const int VkMenu = 0x12;
    public double LastConfidence { get; private set; }

    private void OnRecognized(object? sender, SpeechRecognizedEventArgs e)
    {
        string text = e.Result.Text;
        LastConfidence = e.Result.Confidence;

        if (e.Result.Confidence < MinimumConfidence)
        {
            Heard?.Invoke($"{text} — nur {e.Result.Confidence:P0} sicher, nötig sind {MinimumConfidence:P0}", false);
            return;
        }

        string phrase = text.StartsWith(WakeWord, StringComparison.OrdinalIgnoreCase)
            ? text[WakeWord.Length..].Trim(' ', ',')
            : text;

        if (!_byPhrase.TryGetValue(phrase, out AppCommand command))
        {
            Heard?.Invoke(text, false);
            return;
        }

        Heard?.Invoke(text, true);
        _handler?.Invoke(command);
    }

    private void OnRejected(object? sender, SpeechRecognitionRejectedEventArgs e)
    {
        string? text = e.Result?.Text;
        if (!string.IsNullOrWhiteSpace(text))
        {
            Heard?.Invoke(text + " (nicht sicher genug)", false);
        }
    }

    public void Dispose()
    {
        _pushToTalkWatch.Stop();
        _pushToTalkWatch.Tick -= WatchTalkKey;

        try
        {
            if (_engine is null)
            {
                return;
            }

            _engine.RecognizeAsyncCancel();
            _engine.SpeechRecognized -= OnRecognized;
            _engine.SpeechRecognitionRejected -= OnRejected;
            _engine.Dispose();
        }
        catch (Exception)
        {
            // On shutdown nothing in the recognizer is reachable any more.
        }
        finally
        {
            _engine = null;
            IsRunning = false;
        }
    }
}

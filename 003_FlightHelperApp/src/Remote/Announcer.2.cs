namespace FlightHelper.App.Remote;

using System.IO;
using System.Linq;
using System.Media;
using System.Runtime.InteropServices.WindowsRuntime;
using FlightHelper.Core.Speech;
using global::Windows.Media.SpeechSynthesis;

/// <summary>
/// Spricht über eine der verfügbaren Stimmen.
///
/// Die Stimmen werden in dieser Reihenfolge gesammelt:
/// <list type="number">
/// <item>Piper-Stimmen;</item>
/// <item>deutsche Windows-Stimmen, natürlich klingende zuerst;</item>
/// <item>deutsche <c>System.Speech</c>-SAPI-Stimmen.</item>
/// </list>
/// </summary>
public sealed class Announcer : IDisposable
{
    private readonly SpeechSynthesizer _winRt;
    private readonly System.Speech.Synthesis.SpeechSynthesizer _sapi;
    private readonly SoundPlayer _player = new();
    private CancellationTokenSource? _running;
    private VoiceOption? _selected;

    /// <summary>Warum eine Stimmenquelle nicht nutzbar ist, falls dabei ein Fehler auftrat.</summary>
    public string Problem { get; private set; } = string.Empty;
    /// <summary>Schaltet die Ansagen ab oder an.</summary>
    public bool Enabled { get; set; } = true;

    /// <summary>
    /// Alle gefundenen Stimmen mit ihrer Bezeichnung, Piper zuerst.
    /// Über die Bezeichnung wird die bevorzugte Stimme wiedergefunden.
    /// </summary>
    public IReadOnlyList<VoiceOption> Voices { get; }
    /// <summary>
    /// Sammelt die Stimmen und wählt die mit der Bezeichnung <paramref name="bevorzugt"/>,
    /// sonst die erste gefundene.
    /// </summary>
    public Announcer(string? bevorzugt = null)
    {
        var gefunden = new List<VoiceOption>();

        foreach (var model in PiperVoice.Models)
            gefunden.Add(new VoiceOption(VoiceKind.Piper, "Piper · " + PiperVoice.DisplayName(model), model, null));

        try
        {
            _winRt = new SpeechSynthesizer();
            foreach (var voice in SpeechSynthesizer.AllVoices
                                                   .Where(v => v.Language.StartsWith("de", StringComparison.OrdinalIgnoreCase))
                                                   .OrderByDescending(IsNaturalVoice))
            {
                var natuerlich = IsNaturalVoice(voice) ? " (natürlich)" : string.Empty;
                gefunden.Add(new VoiceOption(VoiceKind.Windows, "Windows · " + voice.DisplayName + natuerlich, null, voice));
            }
        }
        catch (Exception ex) { Problem = ex.Message; }

        try
        {
            _sapi = new System.Speech.Synthesis.SpeechSynthesizer();
            _sapi.SetOutputToDefaultAudioDevice();
            foreach (var voice in _sapi.GetInstalledVoices().Where(v => v.Enabled &&
                     v.VoiceInfo.Culture.TwoLetterISOLanguageName == "de"))
                gefunden.Add(new VoiceOption(VoiceKind.Sapi, "SAPI · " + voice.VoiceInfo.Name, null, voice.VoiceInfo.Name));
        }
        catch (Exception ex) { Problem = ex.Message; }

        Voices = gefunden;
        _selected = gefunden.FirstOrDefault(s => s.Display == bevorzugt) ?? gefunden.FirstOrDefault();
        IsAvailable = _selected is not null;
    }

    private static bool IsNaturalVoice(VoiceInformation voice) => voice.DisplayName.Contains("Natural", StringComparison.OrdinalIgnoreCase) ||
                               voice.Id.Contains("Natural", StringComparison.OrdinalIgnoreCase);

    public VoiceOption? Selected
    {
        get => _selected;
        // Nur wenn sich die Wahl ändert, wird die noch laufende Ansage abgebrochen.
        set { if (value is not null && !ReferenceEquals(value, _selected)) { _selected = value; Stop(); } }
    }

    /// <summary>Ob eine Stimme gewählt werden konnte.</summary>
    public bool IsAvailable { get; }

    public string VoiceName => _selected?.Display ?? "keine";

    public void Say(string text)
    {
        if (!IsAvailable || !Enabled || string.IsNullOrWhiteSpace(text)) return;

        Stop();
        var stimme = _selected!;
        if (IstDeutsch(stimme))
            text = Aussprache.FuerDeutscheStimme(text);

        var ausgang = (_running = new CancellationTokenSource()).Token;

        switch (stimme.Kind)
        {
            case VoiceKind.Piper:
                _ = SayWithPiper(stimme.ModelPath!, text, ausgang);
                break;
            case VoiceKind.Windows:
                _ = SayWithWindowsVoice((VoiceInformation)stimme.Handle!, text, ausgang);
                break;
            case VoiceKind.Sapi:
                try
                {
                    _sapi.SelectVoice((string)stimme.Handle!);
                    _sapi.SpeakAsync(text);
                }
                catch (Exception) { /* Ansage ist Komfort, kein Zwang */ }
                break;
        }
    }

    /// <summary>
    /// Ob die Stimme deutsch spricht; nur dann wird der Text über <see cref="Aussprache"/> angepasst.
    /// </summary>
    private static bool IstDeutsch(VoiceOption stimme) => stimme.Kind switch
    {
        VoiceKind.Piper => Path.GetFileName(stimme.ModelPath ?? string.Empty)
                               .StartsWith("de", StringComparison.OrdinalIgnoreCase),
        VoiceKind.Windows => ((VoiceInformation)stimme.Handle!).Language
                               .StartsWith("de", StringComparison.OrdinalIgnoreCase),
        _ => true
    };

    /// <summary>
    /// Spricht mit einer Piper-Stimme, sofern die Ansage nicht inzwischen abgebrochen wurde.
    /// </summary>
    private async Task SayWithPiper(string modell, string text, CancellationToken token)
    {
        var wav = await PiperVoice.SynthesizeAsync(modell, text, token);
        if (wav is null || token.IsCancellationRequested) return;
        Play(wav);
    }

    private async Task SayWithWindowsVoice(VoiceInformation stimme, string text, CancellationToken token)
    {
        try
        {
            _winRt.Voice = stimme;
            using var stream = await _winRt.SynthesizeTextToStreamAsync(text);
            if (token.IsCancellationRequested) return;
            var wav = new MemoryStream();
            await stream.AsStreamForRead().CopyToAsync(wav, token);
            wav.Position = 0;
            if (!token.IsCancellationRequested) Play(wav);
        }
        catch (Exception) { /* Ansage ist Komfort, kein Zwang */ }
    }

    private void Play(MemoryStream wav)
    {
        try
        {
            _player.Stream = wav;          // SoundPlayer behält den Strom bis Dispose
            _player.Play();                // asynchron, eine Ansage zugleich
        }
        catch (Exception) { /* Ansage ist Komfort, kein Zwang */ }
    }

    /// <summary>Bricht die laufende Ansage ab.</summary>
    public void Stop()
    {
        try
        {
            _running?.Cancel();
            _player.Stop();
            _sapi?.SpeakAsyncCancelAll();
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Schreibt jede Ziffer einzeln als Wort aus, Komma und Punkt als "Komma";
    /// Leerzeichen entfallen, andere Zeichen bleiben stehen.
    /// </summary>
    public static string SpellNumbers(string text)
    {
        var ziffern = new[] { "null", "eins", "zwo", "drei", "vier", "fünf", "sechs", "sieben", "acht", "neun" };
        var ergebnis = new List<string>();
        foreach (var zeichen in text)
        {
            if (zeichen is >= '0' and <= '9')
                ergebnis.Add(ziffern[zeichen - '0']);
            else if (zeichen is ',' or '.')
                ergebnis.Add("Komma");
            else if (zeichen is ' ')
                continue;
            else
                ergebnis.Add(zeichen.ToString());
        }
        return string.Join(' ', ergebnis);
    }

    public void Dispose()
    {
        Stop();
        try
        {
            _running?.Dispose();
            _player.Dispose();
            _winRt?.Dispose();
            _sapi?.Dispose();
        }
        catch (Exception) { }
    }
}

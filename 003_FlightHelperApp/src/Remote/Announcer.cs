/*
 * Builds one list of selectable voices from three engines (bundled Piper models, WinRT voices and
 * installed SAPI voices), filters it to the interface language, and speaks text with the selected
 * voice. Every Say first calls Stop, which cancels the shared token source, stops the single
 * SoundPlayer and cancels SAPI output, so only the newest utterance is heard. Piper and WinRT text
 * is synthesised asynchronously into a WAV MemoryStream and reaches the shared player only if its
 * token is still uncancelled. SAPI speaks straight to the default audio device, and SpellNumbers
 * is a stateless helper that turns digits into words.
 */
using FlightHelper.Core.Speech;
using FlightHelper.Core.Sprachen;
using Windows.Media.SpeechSynthesis;
using sapi = System.Speech.Synthesis;
using System.IO;
using System.Media;

namespace FlightHelper.App.Remote;

/// <summary>
/// Announces texts aloud – Piper (ships with the app), Windows' built-in voices (natural
/// voices on Windows 11) or any SAPI voice installed on the device. Speech is interruptible:
/// a new call cancels the previous one.
/// </summary>
public sealed class Announcer : IDisposable
{
    /// <summary>
    /// Holds the message of an engine that failed to start. A later failure overwrites an earlier
    /// one, and a failing engine only leaves its voices out of the list rather than aborting
    /// construction.
    /// </summary>
    public string Problem { get; private set; } = string.Empty;
    public bool Enabled { get; set; } = true;

    /// <summary>
    /// bevorzugt is compared with VoiceOption.Display, so a stored display string reselects the
    /// same voice. When it is null or matches nothing, the first voice in list order is used:
    /// Piper, then Windows, then SAPI.
    /// </summary>
    public Announcer(string? bevorzugt = null)
    {
        var stimmen = new List<VoiceOption>();
        var sprache = Sprache.Aktuell;

        // Piper voices come first. With an English interface only English models are offered,
        // so readouts don't switch to German out of nowhere.
        foreach (var modell in PiperVoice.Models.Where(m => !Sprache.IstEnglisch
            || Path.GetFileName(m).StartsWith("en", StringComparison.OrdinalIgnoreCase)))
            stimmen.Add(new VoiceOption(VoiceKind.Piper, "Piper · " + PiperVoice.DisplayName(modell), modell, null));

        // Windows' own voices (UWP)…
        try
        {
            _winRt = new SpeechSynthesizer();
            // Natural voices are sorted ahead of the others within the Windows group, so they are
            // listed before the older Windows voices.
            foreach (var voice in SpeechSynthesizer.AllVoices.Where(v =>
                        v.Language.StartsWith(sprache, StringComparison.OrdinalIgnoreCase))
                        .OrderByDescending(IsNaturalVoice))
            {
                var natural = IsNaturalVoice(voice) ? " " + Sprache.T("(natürlich)") : string.Empty;
                stimmen.Add(new VoiceOption(VoiceKind.Windows, "Windows · " + voice.DisplayName + natural, null, voice));
            }
        }
        catch (Exception ex) { Problem = ex.Message; }

        // …and any classic SAPI voice installed on the device.
        try
        {
            _sapi = new sapi.SpeechSynthesizer();
            _sapi.SetOutputToDefaultAudioDevice();
            foreach (var voice in _sapi.GetInstalledVoices().Where(v =>
                        v.Enabled && v.VoiceInfo.Culture.TwoLetterISOLanguageName == sprache))
                stimmen.Add(new VoiceOption(VoiceKind.Sapi, "SAPI · " + voice.VoiceInfo.Name, null, voice.VoiceInfo.Name));
        }
        catch (Exception ex) { Problem = ex.Message; }

        Voices = stimmen;
        _selected = stimmen.FirstOrDefault(s => s.Display == bevorzugt) ?? stimmen.FirstOrDefault();
        // Fixed at construction: if no engine yielded a voice, Say always returns without doing
        // anything.
        IsAvailable = _selected != null;
    }

    /// <summary>
    /// Counts a voice as natural when "Natural" appears in either its display name or its id,
    /// ignoring case.
    /// </summary>
    private static bool IsNaturalVoice(VoiceInformation voice) =>
        voice.DisplayName.Contains("Natural", StringComparison.OrdinalIgnoreCase)
        || voice.Id.Contains("Natural", StringComparison.OrdinalIgnoreCase);

    private readonly SpeechSynthesizer _winRt;
    private readonly sapi.SpeechSynthesizer _sapi;
    private readonly SoundPlayer _player = new();
    /// <summary>
    /// One source per utterance. Say replaces it only after Stop has cancelled the old one, so a
    /// still-pending Piper or Windows task keeps the cancelled token and drops its audio.
    /// </summary>
    private CancellationTokenSource? _running;
    private VoiceOption? _selected;

    /// <summary>All voices found – the settings page offers them as a list.</summary>
    public IReadOnlyList<VoiceOption> Voices { get; }

    /// <summary>The currently selected voice. Setting one cancels whatever was being said so
    /// the change is heard right away.</summary>
    public VoiceOption? Selected
    {
        get => _selected;
        // A null value or the already selected instance is ignored (reference comparison), so
        // re-assigning the current voice does not cut off speech in progress.
        set { if (value == null || ReferenceEquals(value, _selected)) return; _selected = value; Stop(); }
    }

    public bool IsAvailable { get; }

    public string VoiceName => _selected?.Display ?? Sprache.T("keine");

    /// <summary>Starts speaking (interrupting anything still being spoken).</summary>
    public void Say(string text)
    {
        if (!IsAvailable || !Enabled || string.IsNullOrWhiteSpace(text)) return;
        // Stop must run before the new token source is created, so that the previous utterance's
        // token is the one cancelled.
        Stop();
        var stimme = _selected!;
        // Phonetic numbers, spelled out in the active sim language: a German voice (Piper or
        // Windows) can't pronounce letters dictated with English names.
        if (IstDeutsch(stimme)) text = Aussprache.FuerDeutscheStimme(text);

        _running = new CancellationTokenSource();
        var token = _running.Token;

        switch (stimme.Kind)
        {
            case VoiceKind.Piper:
                // The task is discarded: Say returns at once, and the task's own token checks
                // decide whether its audio still plays.
                _ = SayWithPiper(stimme.ModelPath!, text, token);
                break;
            case VoiceKind.Windows:
                // One shared synthesiser for every call.
                _ = SayWithWindowsVoice((VoiceInformation)stimme.Handle!, text, token);
                break;
            case VoiceKind.Sapi:
                // SAPI speaks on its own and never sees the token; Stop reaches it through
                // SpeakAsyncCancelAll instead.
                try { _sapi.SelectVoice((string)stimme.Handle!); _sapi.SpeakAsync(text); } catch (Exception) { }
                break;
        }
    }

    /// <summary>Ist die gewaehlte Stimme deutsch? Dann werden Buchstabierwoerter phonetisch ausgeschrieben.</summary>
    private static bool IstDeutsch(VoiceOption stimme) => stimme.Kind switch
    {
        VoiceKind.Piper => Path.GetFileName(stimme.ModelPath ?? string.Empty).StartsWith("de", StringComparison.OrdinalIgnoreCase),
        VoiceKind.Windows => ((VoiceInformation)stimme.Handle!).Language.StartsWith("de", StringComparison.OrdinalIgnoreCase),
        _ => !Sprache.IstEnglisch, // SAPI: the device language is assumed to be the UI's
    };

    /// <summary>
    /// Synthesises with Piper off the UI thread and plays the result. Skips utterances that
    /// were cancelled while synthesising (e.g. when a new call preempted this one).
    /// </summary>
    private async Task SayWithPiper(string modell, string text, CancellationToken token)
    {
        var wav = await PiperVoice.SynthesizeAsync(modell, text, token);
        // A null result or a cancellation during synthesis ends the call silently, so a superseded
        // utterance never reaches the player.
        if (wav == null || token.IsCancellationRequested) return;
        Play(wav);
    }

    /// <summary>
    /// Speaks with a built-in Windows voice: synthesise to a WAV stream, copy it locally and
    /// hand it to the one shared SoundPlayer.
    /// </summary>
    private async Task SayWithWindowsVoice(VoiceInformation stimme, string text, CancellationToken token)
    {
        try
        {
            // The voice is assigned on every call, so the one shared synthesiser serves whichever
            // Windows voice is currently selected.
            _winRt.Voice = stimme;
            using var stream = await _winRt.SynthesizeTextToStreamAsync(text);   // stays on the UI thread (STA)
            // Checked after the await because synthesis can outlast a newer Say.
            if (token.IsCancellationRequested) return;

            var kopie = new MemoryStream();
            // The local copy outlives the native stream that the using disposes. The token lets
            // Stop abort the copy, which then throws into the catch below.
            await stream.AsStreamForRead().CopyToAsync(kopie, token);            // copy before the native stream is released
            kopie.Position = 0;
            if (!token.IsCancellationRequested) Play(kopie);
        }
        catch (Exception) { /* cancelled or the stream went away – the next call takes over */ }
    }

    private void Play(MemoryStream wav)
    {
        // Assigning Stream replaces any earlier WAV; SoundPlayer.Play returns immediately and
        // plays in the background, so one player means one utterance at a time.
        try { _player.Stream = wav; _player.Play(); }
        catch (Exception) { /* audio device busy / gone – next call tries again */ }
    }

    /// <summary>Stops everything that's being spoken.</summary>
    public void Stop()
    {
        try
        {
            // The token is cancelled first, so pending synthesis tasks discard their audio, and
            // only then is current playback stopped.
            _running?.Cancel();
            _player.Stop();
            _sapi?.SpeakAsyncCancelAll();
        }
        catch (Exception) { /* ignored */ }
    }

    /// <summary>
    /// Turns digits into words so they are read individually: "121.500" → "one two one decimal five
    /// zero zero".
    /// </summary>
    public static string SpellNumbers(string text)
    {
        // Example (German interface): "118,75" becomes "eins eins acht Komma sieben fünf", with
        // each digit indexing this array and the comma mapped to komma.
        string[] einzelziffern = Sprache.IstEnglisch
            ? new[] { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "niner" }
            : new[] { "null", "eins", "zwo", "drei", "vier", "fünf", "sechs", "sieben", "acht", "neun" };
        string komma = Sprache.IstEnglisch ? "decimal" : "Komma";
        var worte = new List<string>();
        foreach (char zeichen in text)
        {
            // Spaces are dropped instead of becoming words, so "1 2" and "12" both give "one two".
            // Any other character, letters included, passes through as its own word.
            if (zeichen == ' ') continue;
            worte.Add(zeichen switch
            {
                >= '0' and <= '9' => einzelziffern[zeichen - '0'],
                '.' or ',' => komma,
                _ => zeichen.ToString()
            });
        }
        return string.Join(' ', worte);
    }

    public void Dispose()
    {
        // Stop runs first so no pending task plays into a player that is about to be disposed.
        Stop();
        // Disposing is best effort: a synthesiser whose audio device is already gone can throw
        // while releasing native resources.
        try { _running?.Dispose(); _player.Dispose(); _winRt?.Dispose(); _sapi?.Dispose(); }
        catch (Exception) { /* ignored */ }
    }
}

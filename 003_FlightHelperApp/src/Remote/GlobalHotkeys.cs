/*
 * Registers system-wide Win32 hotkeys against a WPF window's handle and routes the resulting
 * WM_HOTKEY messages to a command handler supplied by the caller. The bindings are the factory
 * list with the user's changed entries from the settings laid over it, each given a display string
 * in the interface language. Attach must run first, once the window has a handle: it stores the
 * handler, hooks the window procedure and registers everything, and until then the other
 * registration calls do nothing. Ids are numbered in list order and mapped to commands in _byId,
 * which WndProc, unregistering and RegisteredCount all read; failed combinations are collected for
 * Problems.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using FlightHelper.Core.Sprachen;

namespace FlightHelper.App.Remote;

/// <summary>
/// System-wide keyboard shortcuts (Win32 RegisterHotKey). Pressing a shortcut while the
/// flight sim is in the foreground runs its command – no need to switch to this
/// window first.
/// </summary>
public sealed record HotkeyBinding(AppCommand Command, uint Modifiers, uint VirtualKey, string Display);

public sealed class GlobalHotkeys : IDisposable
{
    /// <summary>
    /// Maps each successfully registered id to its command. Failed ids are never added, so WndProc
    /// ignores them and Abmelden does not try to unregister them.
    /// </summary>
    private readonly Dictionary<int, AppCommand> _byId = new();
    /// <summary>
    /// Display names of the bindings that failed in the latest Anmelden; cleared at the start of
    /// every run.
    /// </summary>
    private readonly List<string> _problems = new();
    private HwndSource? _source;
    private Action<AppCommand>? _handler;

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

    /// <summary>
    /// WM_HOTKEY, posted to the registering window when a hotkey is pressed, with the registration
    /// id in wParam.
    /// </summary>
    private const int WmHotkey = 0x0312;
    private const uint ModAlt = 0x0001, ModControl = 0x0002, ModShift = 0x0004;
    /// <summary>
    /// MOD_NOREPEAT, added to every registration so that holding a combination down fires its
    /// command once instead of repeating.
    /// </summary>
    private const uint ModNoRepeat = 0x4000;

    /// <summary>
    /// Factory bindings with German display strings; Defaults rebuilds these strings for an English
    /// interface. Several letters are used twice and are told apart only by Shift, for example R
    /// for ReadCallsign and ResetTicks.
    /// </summary>
    private static readonly IReadOnlyList<HotkeyBinding> Werk = new[]
    {
        new HotkeyBinding(AppCommand.TickAndAdvance,  ModControl | ModAlt, (uint)KeyInterop.VirtualKeyFromKey(Key.A), "Strg + Alt + A"),
        new HotkeyBinding(AppCommand.NextItem,        ModControl | ModAlt, (uint)KeyInterop.VirtualKeyFromKey(Key.W), "Strg + Alt + W"),
        new HotkeyBinding(AppCommand.PreviousItem,    ModControl | ModAlt, (uint)KeyInterop.VirtualKeyFromKey(Key.Q), "Strg + Alt + Q"),
        new HotkeyBinding(AppCommand.NextList,        ModControl | ModAlt, (uint)KeyInterop.VirtualKeyFromKey(Key.S), "Strg + Alt + S"),
        new HotkeyBinding(AppCommand.PreviousList,    ModControl | ModAlt, (uint)KeyInterop.VirtualKeyFromKey(Key.Y), "Strg + Alt + Y"),
        new HotkeyBinding(AppCommand.ReadItem,        ModControl | ModAlt, (uint)KeyInterop.VirtualKeyFromKey(Key.V), "Strg + Alt + V"),
        new HotkeyBinding(AppCommand.ReadHelp,        ModControl | ModAlt, (uint)KeyInterop.VirtualKeyFromKey(Key.E), "Strg + Alt + E"),
        new HotkeyBinding(AppCommand.ReadRadio,       ModControl | ModAlt, (uint)KeyInterop.VirtualKeyFromKey(Key.F), "Strg + Alt + F"),
        new HotkeyBinding(AppCommand.ReadAltimeter,   ModControl | ModAlt, (uint)KeyInterop.VirtualKeyFromKey(Key.D), "Strg + Alt + D"),
        new HotkeyBinding(AppCommand.ReadCallsign,    ModControl | ModAlt, (uint)KeyInterop.VirtualKeyFromKey(Key.R), "Strg + Alt + R"),
        new HotkeyBinding(AppCommand.ReadNumbers,     ModControl | ModAlt, (uint)KeyInterop.VirtualKeyFromKey(Key.G), "Strg + Alt + G"),
        new HotkeyBinding(AppCommand.ReadPhase,       ModControl | ModAlt, (uint)KeyInterop.VirtualKeyFromKey(Key.P), "Strg + Alt + P"),
        new HotkeyBinding(AppCommand.ShowOverview,    ModControl | ModAlt, (uint)KeyInterop.VirtualKeyFromKey(Key.D1), "Strg + Alt + 1"),
        new HotkeyBinding(AppCommand.ShowCourse,      ModControl | ModAlt, (uint)KeyInterop.VirtualKeyFromKey(Key.D2), "Strg + Alt + 2"),
        new HotkeyBinding(AppCommand.ShowRoute,       ModControl | ModAlt, (uint)KeyInterop.VirtualKeyFromKey(Key.D3), "Strg + Alt + 3"),
        new HotkeyBinding(AppCommand.CloseMap,        ModControl | ModAlt, (uint)KeyInterop.VirtualKeyFromKey(Key.D0), "Strg + Alt + 0"),
        new HotkeyBinding(AppCommand.ResetTicks,      ModControl | ModAlt | ModShift, (uint)KeyInterop.VirtualKeyFromKey(Key.R), "Strg + Alt + Umschalt + R"),
        new HotkeyBinding(AppCommand.Silence,         ModControl | ModAlt, (uint)KeyInterop.VirtualKeyFromKey(Key.X), "Strg + Alt + X"),
        new HotkeyBinding(AppCommand.ShowEmergency,   ModControl | ModAlt, (uint)KeyInterop.VirtualKeyFromKey(Key.N), "Strg + Alt + N"),
        new HotkeyBinding(AppCommand.SetAltimeter,    ModControl | ModAlt | ModShift, (uint)KeyInterop.VirtualKeyFromKey(Key.D), "Strg + Alt + Umschalt + D"),
        new HotkeyBinding(AppCommand.SetRadio,        ModControl | ModAlt | ModShift, (uint)KeyInterop.VirtualKeyFromKey(Key.F), "Strg + Alt + Umschalt + F"),
        new HotkeyBinding(AppCommand.SetTransponder, ModControl | ModAlt | ModShift, (uint)KeyInterop.VirtualKeyFromKey(Key.T), "Strg + Alt + Umschalt + T"),
        new HotkeyBinding(AppCommand.SetRadioAtis,    ModControl | ModAlt | ModShift, (uint)KeyInterop.VirtualKeyFromKey(Key.A), "Strg + Alt + Umschalt + A"),
        new HotkeyBinding(AppCommand.SetRadioGround,  ModControl | ModAlt | ModShift, (uint)KeyInterop.VirtualKeyFromKey(Key.B), "Strg + Alt + Umschalt + B"),
        new HotkeyBinding(AppCommand.SetRadioTower,   ModControl | ModAlt | ModShift, (uint)KeyInterop.VirtualKeyFromKey(Key.W), "Strg + Alt + Umschalt + W"),
        new HotkeyBinding(AppCommand.ToggleOverlays,  ModControl | ModAlt, (uint)KeyInterop.VirtualKeyFromKey(Key.O), "Strg + Alt + O"),
        new HotkeyBinding(AppCommand.EditOverlays, ModControl | ModAlt | ModShift, (uint)KeyInterop.VirtualKeyFromKey(Key.O), "Strg + Alt + Umschalt + O"),
        new HotkeyBinding(AppCommand.ShowControls, ModControl | ModAlt, (uint)KeyInterop.VirtualKeyFromKey(Key.B), "Strg + Alt + B"),
        new HotkeyBinding(AppCommand.ToggleControlLearning, ModControl | ModAlt, (uint)KeyInterop.VirtualKeyFromKey(Key.L), "Strg + Alt + L"),
        new HotkeyBinding(AppCommand.ShowCockpit,     ModControl | ModAlt, (uint)KeyInterop.VirtualKeyFromKey(Key.C), "Strg + Alt + C"),
    };

    /// <summary>Die Vorgaben; in der englischen Oberflaeche stehen die Tasten-Namen
    /// ("Ctrl + Alt + A") – die Tastenkuerzel selbst bleiben Buchstabentasten wie im Werk.</summary>
    public static IReadOnlyList<HotkeyBinding> Defaults => Sprache.IstEnglisch
        ? Werk.Select(b => b with { Display = Anzeige(b.Modifiers, b.VirtualKey) }).ToList()
        : Werk;

    /// <summary>Die Vorgaben, mit der <b>vom Nutzer geaenderten</b> Tastenbelegung.</summary>
    public static IReadOnlyList<HotkeyBinding> Belegung(IReadOnlyList<FlightHelper.App.Settings.Tastenbelegung> eigene)
    {
        // The result keeps one entry per factory binding, in factory order. User entries for
        // commands not in the factory list are ignored.
        var ergebnis = new List<HotkeyBinding>();
        foreach (var werk in Defaults)
        {
            // If the settings hold several entries for one command, only the first one counts.
            var eigenes = eigene.FirstOrDefault(e => e.Befehl == werk.Command);
            // The command stays the same while the keys and display string come from the user's
            // entry. The display string is regenerated rather than stored, so it follows the
            // current interface language.
            ergebnis.Add(eigenes == null
                ? werk
                : werk with
                {
                    Modifiers = eigenes.Zusatztasten,
                    VirtualKey = eigenes.Taste,
                    Display = Anzeige(eigenes.Zusatztasten, eigenes.Taste),
                });
        }
        return ergebnis;
    }

    /// <summary>Sprechende Bezeichnung einer Tastenkombination, in der Oberflaechensprache.</summary>
    public static string Anzeige(uint zusatztasten, uint virtuelleTaste)
    {
        // Example: if the core formatter returns "Strg + Alt + Umschalt + F", an English interface
        // gives "Ctrl + Alt + Shift + F". Only whole parts equal to those words are replaced.
        var anzeige = FlightHelper.Core.Input.Tastenkuerzel.Anzeige(zusatztasten, virtuelleTaste);
        if (!Sprache.IstEnglisch) return anzeige;
        return string.Join(" + ", anzeige.Split(" + ").Select(teil => teil switch
        {
            "Strg" => "Ctrl",
            "Umschalt" => "Shift",
            _ => teil,
        }));
    }

    /// <summary>Die Belegung besteht in der des Nutzers.</summary>
    public static IReadOnlyList<HotkeyBinding> Belegung() => Belegung(App.Settings.Tastenkuerzel);

    /// <summary>Registers the shortcuts on the window's message loop. <paramref name="handler"/>
    /// runs on the UI thread when one is pressed.</summary>
    public void Attach(Window window, Action<AppCommand> handler)
    {
        // The handler is stored even if the next steps find no source; in that case nothing is
        // registered.
        _handler = handler;
        var helper = new WindowInteropHelper(window);
        // Null when the window has no WPF HwndSource yet. _source then stays null and every later
        // Anmelden, Abmelden and Dispose returns early.
        _source = HwndSource.FromHwnd(helper.Handle);
        if (_source == null) return;

        // The hook is added before registering, so a press arriving right after registration is
        // already seen.
        _source.AddHook(WndProc);
        Anmelden();
    }

    /// <summary>Die Kombinationen neu anmelden, wenn der Nutzer sie geaendert hat.</summary>
    public void NeuAnmelden()
    {
        // Unregistering first frees the ids, which Anmelden numbers from 1 again, and the
        // combinations, which the system would otherwise report as already taken.
        Abmelden();
        Anmelden();
    }

    /// <summary>Gibt die Tastenkombinationen frei, damit der Nutzer sie einspielen kann
    /// (Einstellungen → Steuerung → Tastenkuerzel). Solange sie gebunden sind, faengt das
    /// Betriebssystem, nicht das Fenster, die Taste ab.</summary>
    public void Pausieren() => Abmelden();

    /// <summary>Meldet die Kombinationen nach einer Aufnahme wieder an.</summary>
    public void Fortsetzen() => Anmelden();

    private void Anmelden()
    {
        if (_source == null) return;
        _problems.Clear();
        // The id counts every binding, failed ones included, so each binding's id is always its
        // 1-based position in the list.
        var id = 0;
        // The user's settings are reread on every registration, so changed bindings take effect at
        // the next Anmelden.
        foreach (var binding in Belegung())
        {
            id++;
            if (RegisterHotKey(_source.Handle, id, binding.Modifiers | ModNoRepeat, binding.VirtualKey))
                _byId[id] = binding.Command;
            else
                _problems.Add(binding.Display);
        }
    }

    private void Abmelden()
    {
        if (_source == null) return;
        // Only ids that registered successfully are released, since failed ones were never put in
        // _byId.
        foreach (var id in _byId.Keys) UnregisterHotKey(_source.Handle, id);
        _byId.Clear();
    }

    private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        // wParam carries the registration id. A WM_HOTKEY whose id is not in _byId is left
        // unhandled and passes on.
        if (msg == WmHotkey && _byId.TryGetValue(wParam.ToInt32(), out var command))
        {
            _handler?.Invoke(command);
            handled = true;
        }
        // Always returns zero; setting handled is what tells WPF the message was consumed.
        return IntPtr.Zero;
    }

    /// <summary>Binding names that the operating system already claims for itself.</summary>
    public IReadOnlyList<string> Problems => _problems;

    /// <summary>Number of shortcuts that were registered successfully.</summary>
    public int RegisteredCount => _byId.Count;

    public void Dispose()
    {
        // Without a successful Attach there is nothing to release. Clearing _source at the end
        // turns a second Dispose into a no-op.
        if (_source == null) return;
        Abmelden();
        _source.RemoveHook(WndProc);
        _source = null;
    }
}

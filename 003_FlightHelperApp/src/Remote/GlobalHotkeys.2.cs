/*
 * Registers system-wide keyboard shortcuts on a WPF window's native handle and turns the resulting
 * WM_HOTKEY messages into AppCommand callbacks. Attach hooks the window's message procedure and
 * registers the current binding list, which is the default table with user overrides from the
 * settings swapped in per command. Each successful registration gets a sequential id stored in
 * _byId, which WndProc uses to find the command, while failures are collected by display text in
 * Problems. Unregistering walks _byId, so re-registering, pausing and disposing rely on that map
 * matching what Windows holds, and every step is a no-op until Attach has found a window source.
 */
namespace FlightHelper.App.Remote;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using FlightHelper.App.Settings;
using FlightHelper.Core.Input;

/// <summary>
/// Ein Tastenkürzel: Befehl, Zusatztasten, Taste und der Anzeigetext dazu.
/// </summary>
public sealed record HotkeyBinding(AppCommand Command, uint Modifiers, uint VirtualKey, string Display);

/// <summary>Globale Tastenkürzel, funktionieren auch wenn die App nicht im Vordergrund ist.</summary>
public sealed class GlobalHotkeys : IDisposable
{
    private const int WmHotkey = 0x0312;
    /// <summary>
    /// Modifier flags are combined with OR in the bindings, e.g. Control | Alt gives 0x0003.
    /// </summary>
    private const uint ModAlt = 0x0001, ModControl = 0x0002, ModShift = 0x0004;
    /// <summary>
    /// Added to every registration so that holding the keys down does not fire the command
    /// repeatedly.
    /// </summary>
    private const uint ModNoRepeat = 0x4000;

    private HwndSource? _source;
    private Action<AppCommand>? _handler;
    /// <summary>
    /// Holds only ids whose registration succeeded; its count is RegisteredCount and its keys are
    /// what gets unregistered.
    /// </summary>
    private readonly Dictionary<int, AppCommand> _byId = new();
    /// <summary>
    /// Display texts of bindings Windows refused, for example because another program already holds
    /// that combination.
    /// </summary>
    private readonly List<string> _problems = new();

    /// <summary>Die Werkbelegung aller Kürzel.</summary>
    public static readonly IReadOnlyList<HotkeyBinding> Defaults =
    [
        new(AppCommand.TickAndAdvance, ModControl | ModAlt, 'A', "Strg + Alt + A"),
        new(AppCommand.NextItem, ModControl | ModAlt, 'W', "Strg + Alt + W"),
        new(AppCommand.PreviousItem, ModControl | ModAlt, 'Q', "Strg + Alt + Q"),
        new(AppCommand.NextList, ModControl | ModAlt, 'S', "Strg + Alt + S"),
        new(AppCommand.PreviousList, ModControl | ModAlt, 'Y', "Strg + Alt + Y"),
        new(AppCommand.ReadItem, ModControl | ModAlt, 'V', "Strg + Alt + V"),
        new(AppCommand.ReadHelp, ModControl | ModAlt, 'E', "Strg + Alt + E"),
        new(AppCommand.ReadRadio, ModControl | ModAlt, 'F', "Strg + Alt + F"),
        new(AppCommand.ReadAltimeter, ModControl | ModAlt, 'D', "Strg + Alt + D"),
        new(AppCommand.ReadCallsign, ModControl | ModAlt, 'R', "Strg + Alt + R"),
        new(AppCommand.ReadNumbers, ModControl | ModAlt, 'G', "Strg + Alt + G"),
        new(AppCommand.ReadPhase, ModControl | ModAlt, 'P', "Strg + Alt + P"),
        new(AppCommand.ShowOverview, ModControl | ModAlt, '1', "Strg + Alt + 1"),
        new(AppCommand.ShowCourse, ModControl | ModAlt, '2', "Strg + Alt + 2"),
        new(AppCommand.ShowRoute, ModControl | ModAlt, '3', "Strg + Alt + 3"),
        new(AppCommand.CloseMap, ModControl | ModAlt, '0', "Strg + Alt + 0"),
        new(AppCommand.ResetTicks, ModControl | ModAlt | ModShift, 'R', "Strg + Alt + Umschalt + R"),
        new(AppCommand.Silence, ModControl | ModAlt, 'X', "Strg + Alt + X"),
        new(AppCommand.ShowEmergency, ModControl | ModAlt, 'N', "Strg + Alt + N"),
        new(AppCommand.SetAltimeter, ModControl | ModAlt | ModShift, 'D', "Strg + Alt + Umschalt + D"),
        new(AppCommand.SetRadio, ModControl | ModAlt | ModShift, 'F', "Strg + Alt + Umschalt + F"),
        new(AppCommand.SetTransponder, ModControl | ModAlt | ModShift, 'T', "Strg + Alt + Umschalt + T"),
        new(AppCommand.SetRadioAtis, ModControl | ModAlt | ModShift, 'A', "Strg + Alt + Umschalt + A"),
        new(AppCommand.SetRadioGround, ModControl | ModAlt | ModShift, 'B', "Strg + Alt + Umschalt + B"),
        new(AppCommand.SetRadioTower, ModControl | ModAlt | ModShift, 'W', "Strg + Alt + Umschalt + W"),
        new(AppCommand.ToggleOverlays, ModControl | ModAlt, 'O', "Strg + Alt + O"),
        new(AppCommand.EditOverlays, ModControl | ModAlt | ModShift, 'O', "Strg + Alt + Umschalt + O"),
        new(AppCommand.ShowControls, ModControl | ModAlt, 'B', "Strg + Alt + B"),
        new(AppCommand.ToggleControlLearning, ModControl | ModAlt, 'L', "Strg + Alt + L"),
        new(AppCommand.ShowCockpit, ModControl | ModAlt, 'C', "Strg + Alt + C"),
    ];

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool RegisterHotKey(nint hWnd, int id, uint fsModifiers, uint vk);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool UnregisterHotKey(nint hWnd, int id);
    
    public IReadOnlyList<string> Problems => _problems;
    /// <summary>Wie viele der festgelegten Kürzel eingetragen sind; ohne Registrierung sind keine eingetragen.</summary>
    public int RegisteredCount => _byId.Count;

    /// <summary>
    /// Die Werkbelegung, wobei jedes Kürzel mit eigener Belegung durch diese ersetzt wird;
    /// der Anzeigetext folgt dem eigenen Kürzel.
    /// </summary>
    public static IReadOnlyList<HotkeyBinding> Belegung(IReadOnlyList<Tastenbelegung> eigene) =>
        [.. Defaults
            .Select(werk =>
            {
                // Only the first override for a command is used, and overrides for commands
                // missing from Defaults are dropped because only Defaults is iterated.
                var Überschreiben = eigene.FirstOrDefault(e => e.Befehl == werk.Command);
                // The with copy keeps Command and the list order, so ids assigned during
                // registration still follow the default table's order.
                return Überschreiben is null
                    ? werk
                    : werk with
                    {
                        Modifiers = Überschreiben.Zusatztasten,
                        VirtualKey = Überschreiben.Taste,
                        Display = Tastenkuerzel.Anzeige(Überschreiben.Zusatztasten, Überschreiben.Taste)
                    };
            })];

    /// <summary>Die Belegung mit den eigenen Kürzeln aus den Einstellungen.</summary>
    public static IReadOnlyList<HotkeyBinding> Belegung() => Belegung(App.Settings.Tastenkuerzel);

    /// <summary>Registriert die Tastenkürzel, sobald der Fenster-Handle vorliegt.</summary>
    public void Attach(Window window, Action<AppCommand> handler)
    {
        _handler = handler;
        var helper = new WindowInteropHelper(window);
        // If the window has no source yet, nothing is hooked or registered and every later call
        // stays a no-op.
        _source = HwndSource.FromHwnd(helper.Handle);
        if (_source is null) return;
        _source.AddHook(WndProc);
        Anmelden();
    }

    /// <summary>
    /// Meldet alle Kürzel ab und mit der aktuellen Belegung neu an.
    /// </summary>
    public void NeuAnmelden()
    {
        // Unregistering first frees ids 1..n so the new registration can reuse them.
        Abmelden();
        Anmelden();
    }

    /// <summary>Meldet alle Kürzel vorübergehend ab.</summary>
    public void Pausieren() => Abmelden();

    /// <summary>Meldet die Kürzel mit der aktuellen Belegung wieder an.</summary>
    public void Fortsetzen() => Anmelden();

    private void Anmelden()
    {
        if (_source is null) return;
        // Cleared on each run so Problems only reflects the latest attempt.
        _problems.Clear();
        // Ids start at 1 and follow the list position, e.g. TickAndAdvance gets 1 and ShowCockpit
        // gets 30; a failed entry still consumes its id, leaving a gap.
        var Folge = 0;
        // Reads the settings each time, so changed shortcuts take effect on the next registration.
        foreach (var binding in Belegung())
        {
            Folge++;
            // Characters such as 'A' (0x41) serve directly as virtual-key codes, since uppercase
            // letters and digits share their ASCII values.
            if (RegisterHotKey(_source.Handle, Folge, binding.Modifiers | ModNoRepeat, binding.VirtualKey))
                _byId[Folge] = binding.Command;
            else
                _problems.Add(binding.Display);
        }
    }

    private void Abmelden()
    {
        if (_source is null) return;
        foreach (var id in _byId.Keys) UnregisterHotKey(_source.Handle, id);
        _byId.Clear();
    }

    private nint WndProc(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
    {
        // Other messages return 0 without setting handled, so WPF keeps processing them.
        if (msg != WmHotkey) return 0;
        // For WM_HOTKEY, wParam carries the id passed to RegisterHotKey; ids no longer in the map
        // are ignored.
        if (_byId.TryGetValue(wParam.ToInt32(), out var command))
        {
            _handler?.Invoke(command);
            handled = true;
        }
        return 0;
    }

    public void Dispose()
    {
        // Calling Dispose before Attach or a second time does nothing.
        if (_source is null) return;
        Abmelden();
        // Removing the same method group works because delegates compare by target and method.
        _source.RemoveHook(WndProc);
        _source = null;
    }
}

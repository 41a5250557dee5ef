/*
 * Watches every winmm joystick on a background thread and raises Gedrueckt for each newly pressed
 * button or newly chosen hat direction. Start scans for devices synchronously, then starts a loop
 * that reads every listed device about every 25 ms. Each device's last button mask and hat
 * direction are stored under its WindowsId, so only changes are reported. The loop rescans the
 * device list every 2 s, and at once after any failed read. Dispose cancels the shared token,
 * which ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Linq;
using FlightHelper.Core.Input;
using FlightHelper.Core.Sprachen;

namespace FlightHelper.App.Remote;

/// Fragt Joystickgeräte über die "winmm"-Schnittstelle ab und meldet neu gedrückte
/// Knöpfe und Hutrichtungen mit einer anzeigbaren Bezeichnung "am Joystick".
public sealed class JoystickInput : IDisposable
{
    /// <summary>
    /// Poll interval for reading the devices. Suchtakt is the longest time between two device scans
    /// when no read has failed.
    /// </summary>
    private static readonly TimeSpan Takt = TimeSpan.FromMilliseconds(25);
    private static readonly TimeSpan Suchtakt = TimeSpan.FromSeconds(2);
    /// <summary>
    /// Last known state per WindowsId. Suchen and Abfragen change it, and after Start only the
    /// polling thread calls either of them.
    /// </summary>
    private readonly Dictionary<int, Zustand> _zustaende = [];
    private Thread? _faden;
    private readonly CancellationTokenSource _stopp = new();

    /// <summary>
    /// Suchen replaces this with a new list instead of changing the old one, so a reader on another
    /// thread sees either the old list or the new one.
    /// </summary>
    public IReadOnlyList<Joystickgeraet> Geraete { get; private set; } = [];
    /// <summary>
    /// Raised from the background polling thread, so handlers run on that thread and not on the UI
    /// thread.
    /// </summary>
    public event Action<Joystickdruck>? Gedrueckt;
    public bool TasteEinlernen { get; set; }
    public bool IsRunning => _faden is not null;

    public void Start()
    {
        // A second Start while the thread exists does nothing.
        if (_faden is not null) return;
        // The first scan runs on the caller's thread, so Geraete is already filled when Start
        // returns.
        Suchen();
        _faden = new Thread(Schleife) { IsBackground = true, Name = "Joystick", Priority = ThreadPriority.BelowNormal };
        _faden.Start();
    }

    private void Schleife()
    {
        var letzteSuche = DateTime.UtcNow;
        while (!_stopp.IsCancellationRequested)
        {
            var fehler = false;
            foreach (var geraet in Geraete)
                if (!Abfragen(geraet)) fehler = true;

            // One failed read forces a rescan on this pass instead of waiting out the 2 s
            // interval.
            if (fehler || DateTime.UtcNow - letzteSuche > Suchtakt)
            {
                Suchen();
                letzteSuche = DateTime.UtcNow;
            }
            // WaitOne returns true once the token is cancelled, so the loop ends without polling
            // again.
            if (_stopp.Token.WaitHandle.WaitOne(Takt)) return;
        }
    }

    private bool Abfragen(Joystickgeraet geraet)
    {
        // dwSize tells winmm how large a structure it was given. The flags request only button and
        // POV data.
        var info = new JOYINFOEX
        {
            dwSize = (uint)Marshal.SizeOf<JOYINFOEX>(),
            dwFlags = JoyReturnButtons | JoyReturnPov
        };
        if (joyGetPosEx((uint)geraet.WindowsId, ref info) != JoyErrNoError) return false;
        // The first successful read of a device only stores a baseline, so buttons already held
        // when the device appears are not reported.
        if (!_zustaende.TryGetValue(geraet.WindowsId, out var zustand))
        {
            _zustaende[geraet.WindowsId] = new Zustand { Knoepfe = info.dwButtons, Hut = Joystickauswertung.Hut(info.dwPOV) };
            return true;
        }

        // Each button number yielded for the old and new masks becomes a text such as "Knopf 3".
        foreach (var nummer in Joystickauswertung.NeuGedrueckt(zustand.Knoepfe, info.dwButtons))
            Melden(geraet, $"Knopf {nummer}");

        var hut = Joystickauswertung.Hut(info.dwPOV);
        // The hat is reported only when it changes to a real direction, so holding it or releasing
        // it to centre reports nothing.
        if (hut != Hutrichtung.Keine && hut != zustand.Hut)
            Melden(geraet, Joystickauswertung.Klartext(hut));

        zustand.Knoepfe = info.dwButtons;
        zustand.Hut = hut;
        return true;
    }

    /// <summary>
    /// The Kennung joins the device code and the key text, for example "0001-00FF:Knopf 3".
    /// </summary>
    private void Melden(Joystickgeraet geraet, string taste)
        => Gedrueckt?.Invoke(new Joystickdruck($"{geraet.Kennung}:{taste}", geraet.Name, taste));

    private void Suchen()
    {
        var gefunden = new List<Joystickgeraet>();
        var anzahl = (int)joyGetNumDevs();
        for (var i = 0; i < anzahl; i++)
        {
            var caps = default(JOYCAPS);
            // Ids whose capabilities cannot be read, or that report no buttons, are skipped.
            if (joyGetDevCaps((nuint)i, ref caps, (uint)Marshal.SizeOf<JOYCAPS>()) != JoyErrNoError || caps.wNumButtons == 0) continue;
            var info = new JOYINFOEX
            {
                dwSize = (uint)Marshal.SizeOf<JOYINFOEX>(),
                dwFlags = JoyReturnButtons
            };
            // Only ids whose position can be read right now go into the list.
            if (joyGetPosEx((uint)i, ref info) != JoyErrNoError) continue;
            // The code is the vendor and product id in four-digit hex, for example wMid 1 and wPid
            // 255 give "0001-00FF".
            gefunden.Add(new Joystickgeraet(i, $"{caps.wMid:X4}-{caps.wPid:X4}", Klarname(caps),
                (int)caps.wNumButtons, (caps.wCaps & JoyCapsHasPov) != 0));
        }

        // States of ids that were not found are dropped, so a device that comes back starts with a
        // fresh baseline. ToList takes a copy of the keys first because the dictionary cannot be
        // changed while it is being enumerated.
        foreach (var id in _zustaende.Keys.Where(id => gefunden.All(g => g.WindowsId != id)).ToList())
            _zustaende.Remove(id);
        Geraete = gefunden;
    }

    private static string Klarname(JOYCAPS caps)
    {
        var kennung = $"VID_{caps.wMid:X4}&PID_{caps.wPid:X4}";
        try
        {
            // The user hive is tried first, then the machine hive. Any exception from the registry
            // falls through to the product name.
            using var schluessel = Microsoft.Win32.Registry.CurrentUser
                .OpenSubKey($@"System\CurrentControlSet\Control\MediaProperties\PrivateProperties\Joystick\OEM\{kennung}")
                ?? Microsoft.Win32.Registry.LocalMachine
                .OpenSubKey($@"System\CurrentControlSet\Control\MediaProperties\PrivateProperties\Joystick\OEM\{kennung}");
            if (schluessel?.GetValue("OEMName") is string lokal && lokal.Trim().Length > 0)
                return lokal.Trim();
        }
        catch { }

        var name = caps.szPname?.Trim() ?? string.Empty;
        // szPname is used unless it is empty or a generic driver name. Otherwise the translated
        // fallback shows the hex ids.
        return name.Length > 0 && !IstTreibername(name) ? name : Sprache.T("Gerät {0:X4}-{1:X4}", caps.wMid, caps.wPid);
    }

    private static bool IstTreibername(string name)
        => name.Contains("joysticktreiber", StringComparison.OrdinalIgnoreCase)
        || name.Contains("joystick driver", StringComparison.OrdinalIgnoreCase);

    private sealed class Zustand
    {
        public uint Knoepfe;
        public Hutrichtung Hut;
    }

    [DllImport("winmm.dll")]
    private static extern uint joyGetNumDevs();

    [DllImport("winmm.dll", EntryPoint = "joyGetDevCapsW", CharSet = CharSet.Unicode)]
    private static extern uint joyGetDevCaps(nuint uJoyID, ref JOYCAPS pjc, uint cbjc);

    [DllImport("winmm.dll")]
    private static extern uint joyGetPosEx(uint uJoyID, ref JOYINFOEX pji);

    private const uint JoyReturnButtons = 0x00000080;
    private const uint JoyReturnPov = 0x00000040;
    private const uint JoyCapsHasPov = 0x00000010;
    private const uint JoyErrNoError = 0;

    /// <summary>
    /// Field order and sizes must match the native JOYCAPSW layout, and the Unicode char set
    /// matches the W entry point.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct JOYCAPS
    {
        public ushort wMid;
        public ushort wPid;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szPname;
        public uint wXmin, wXmax, wYmin, wYmax, wZmin, wZmax;
        public uint wNumButtons;
        public uint wPeriodMin, wPeriodMax;
        public uint wRmin, wRmax, wUmin, wUmax, wVmin, wVmax;
        public uint wCaps;
        public uint wMaxAxes;
        public uint wNumAxes;
        public uint wMaxButtons;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szRegKey;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szOEMVxD;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct JOYINFOEX
    {
        public uint dwSize;
        public uint dwFlags;
        public uint dwXpos, dwYpos, dwZpos, dwRpos, dwUpos, dwVpos;
        public uint dwButtons;
        public uint dwButtonNumber;
        public uint dwPOV;
        public uint dwReserved1, dwReserved2;
    }

    /// <summary>
    /// Join waits up to 1 s, and the token source is disposed only if the thread has ended, because
    /// a loop still running would still use it. Clearing _faden makes IsRunning false.
    /// </summary>
    public void Dispose()
    {
        _stopp.Cancel();
        if (_faden?.Join(TimeSpan.FromSeconds(1)) == true)
            _stopp.Dispose();
        _faden = null;
    }
}

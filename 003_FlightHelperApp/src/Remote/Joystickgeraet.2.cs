/*
 * Polls the joysticks that the winmm API reports, on a background thread, and raises Gedrueckt for
 * each new button press or hat movement. Start scans the devices once before the thread begins, so
 * Geraete is already filled for the first poll. Each pass compares the current button mask and hat
 * direction with the state stored per device id in _zustaende. It rescans when a poll fails or
 * every two seconds. Dispose cancels the shared token, which ends the loop.
 */
using System.Runtime.InteropServices;
using FlightHelper.Core.Input;
using Microsoft.Win32;

namespace FlightHelper.App.Remote;

/// <summary>
/// Kennung joins the device id and the key text, e.g. device 0001-0002 and button 3 give
/// "0001-0002:Knopf 3", while Klartext reads "Knopf 3 am &lt;device name&gt;".
/// </summary>
public sealed record Joystickdruck(string Kennung, string Geraet, string Taste)
{
    public string Klartext => $"{Taste} am {Geraet}";
}

public sealed class JoystickInput : IDisposable
{
    /// <summary>
    /// The two JoyReturn flags go into JOYINFOEX.dwFlags to request buttons and POV; JoyCapsHasPov
    /// is tested against JOYCAPS.wCaps.
    /// </summary>
    private const uint JoyReturnButtons = 0x80;
    private const uint JoyReturnPov = 0x40;
    private const uint JoyCapsHasPov = 0x10;
    private const uint JoyErrNoError = 0;

    /// <summary>
    /// Suchen replaces this list as a whole; the polling loop always walks the list assigned last.
    /// </summary>
    public IReadOnlyList<Joystickgeraet> Geraete { get; private set; } = Array.Empty<Joystickgeraet>();
    public event Action<Joystickdruck>? Gedrueckt;
    public bool TasteEinlernen { get; set; }

    /// <summary>
    /// Holds the last seen buttons and hat per WindowsId; Suchen drops the entries of devices that
    /// are no longer found.
    /// </summary>
    private readonly Dictionary<int, Zustand> _zustaende = new();
    private readonly CancellationTokenSource _stopp = new();
    private Thread? _faden;
    private static readonly TimeSpan Takt = TimeSpan.FromMilliseconds(25);
    private static readonly TimeSpan Suchtakt = TimeSpan.FromSeconds(2);

    public bool IsRunning => _faden is not null;

    public void Start()
    {
        // A second Start is a no-op while the thread exists.
        if (_faden is not null) return;
        Suchen();

        _faden = new Thread(Schleife)
        {
            IsBackground = true,
            Name = "Joystick",
            Priority = ThreadPriority.BelowNormal,
        };
        _faden.Start();
    }

    private void Schleife()
    {
        var letzteSuche = DateTime.UtcNow;

        while (!_stopp.IsCancellationRequested)
        {
            // Set when any single device fails, which forces a rescan on this pass.
            var alleFehlgeschlagen = false;
            foreach (var geraet in Geraete)
            {
                if (!Abfragen(geraet)) alleFehlgeschlagen = true;
            }

            // Geräte kommen und gehen, ohne dass ein Ereignis es meldet.
            if (alleFehlgeschlagen || DateTime.UtcNow - letzteSuche > Suchtakt)
            {
                Suchen();
                letzteSuche = DateTime.UtcNow;
            }

            // WaitOne returns true as soon as cancellation is signalled, so the loop ends at once
            // instead of sleeping out the 25 ms.
            if (_stopp.Token.WaitHandle.WaitOne(Takt)) return;
        }
    }

    private bool Abfragen(Joystickgeraet geraet)
    {
        // dwSize must hold the struct size for the call to accept it.
        var info = new JOYINFOEX
        {
            dwSize = (uint)Marshal.SizeOf<JOYINFOEX>(),
            dwFlags = JoyReturnButtons | JoyReturnPov,
        };

        // A false result counts as a failure and triggers a rescan in Schleife.
        if (joyGetPosEx((uint)geraet.WindowsId, ref info) != JoyErrNoError) return false;

        if (!_zustaende.TryGetValue(geraet.WindowsId, out var frueher))
        {
            // Gedrückt bei Eintritt gilt nicht – sonst „lernt“ jedes Gerät beim Start.
            _zustaende[geraet.WindowsId] = new Zustand
            {
                Knoepfe = info.dwButtons,
                Hut = Joystickauswertung.Hut(info.dwPOV),
            };
            return true;
        }

        foreach (var knopf in Joystickauswertung.NeuGedrueckt(frueher.Knoepfe, info.dwButtons))
        {
            Melden(geraet, $"Knopf {knopf}");
        }

        var hut = Joystickauswertung.Hut(info.dwPOV);
        // The hat is reported only on a move to a non-centre direction that differs from the last
        // one: Mitte→Oben reports, Oben→Oben and Oben→Mitte do not.
        if (hut != Hutrichtung.Mitte && hut != frueher.Hut)
        {
            Melden(geraet, Joystickauswertung.Klartext(hut));
        }

        // Zustand is a class, so these assignments update the stored dictionary entry in place.
        frueher.Knoepfe = info.dwButtons;
        frueher.Hut = hut;
        return true;
    }

    private void Melden(Joystickgeraet geraet, string taste)
    {
        // Handlers run on the joystick thread, not on the UI thread.
        Gedrueckt?.Invoke(new Joystickdruck(
            Kennung: $"{geraet.Kennung}:{taste}",
            Geraet: geraet.Name,
            Taste: taste));
    }

    private void Suchen()
    {
        var gefunden = new List<Joystickgeraet>();
        var anzahl = joyGetNumDevs();

        for (var id = 0; id < anzahl; id++)
        {
            var caps = default(JOYCAPS);
            // Ids whose capability query fails are skipped, as are devices without buttons.
            if (joyGetDevCaps((nuint)id, ref caps, (uint)Marshal.SizeOf<JOYCAPS>()) != JoyErrNoError) continue;
            if (caps.wNumButtons == 0) continue;

            // Nur Geräte, die tatsächlich antworten.
            var info = new JOYINFOEX { dwSize = (uint)Marshal.SizeOf<JOYINFOEX>(), dwFlags = JoyReturnButtons };
            if (joyGetPosEx((uint)id, ref info) != JoyErrNoError) continue;

            gefunden.Add(new Joystickgeraet(
                WindowsId: id,
                Kennung: $"{caps.wMid:X4}-{caps.wPid:X4}",
                Name: Klarname(caps),
                AnzahlKnoepfe: (int)caps.wNumButtons,
                HatHutschalter: (caps.wCaps & JoyCapsHasPov) != 0));
        }

        // Zustände veralteter Geräte entlassen.
        foreach (var id in _zustaende.Keys.Where(id => gefunden.All(g => g.WindowsId != id)).ToList())
        {
            _zustaende.Remove(id);
        }

        Geraete = gefunden;
    }

    // Der hinterlegte OEM-Name des Geräts statt eines allgemeinen Treibernamens –
    // gelesen aus dem Registry-Schlüssel des Geräts.
    private static string Klarname(JOYCAPS caps)
    {
        var oem = $"VID_{caps.wMid:X4}&PID_{caps.wPid:X4}";

        try
        {
            // The current user's key is tried first, then the machine-wide one.
            using var schluessel = Registry.CurrentUser.OpenSubKey(
                    @"System\CurrentControlSet\Control\MediaProperties\PrivateProperties\Joystick\OEM\" + oem)
                ?? Registry.LocalMachine.OpenSubKey(
                    @"System\CurrentControlSet\Control\MediaProperties\PrivateProperties\Joystick\OEM\" + oem);

            if (schluessel?.GetValue("OEMName") is string wert && wert.Trim().Length > 0)
            {
                return wert.Trim();
            }
        }
        catch (Exception)
        {
            // Kein Lesezugriff oder kein Schlüssel – dann der Gerätename.
        }

        // The fallback uses szPname unless it is empty or a generic driver name; otherwise the
        // result is "Gerät 0001-00FF" for the ids above.
        var name = caps.szPname?.Trim() ?? string.Empty;
        return name.Length > 0 && !IstTreibername(name)
            ? name
            : $"Gerät {caps.wMid:X4}-{caps.wPid:X4}";
    }

    private static bool IstTreibername(string name)
        => name.Contains("joysticktreiber", StringComparison.OrdinalIgnoreCase)
           || name.Contains("joystick driver", StringComparison.OrdinalIgnoreCase);

    public void Dispose()
    {
        _stopp.Cancel();
        // The token source is disposed only if the thread ended within one second, so a thread
        // still running never touches a disposed token.
        if (_faden?.Join(TimeSpan.FromSeconds(1)) == true) _stopp.Dispose();
        _faden = null;
    }

    private sealed class Zustand
    {
        public uint Knoepfe;
        public Hutrichtung Hut;
    }

    // ---------------------------------------------------------------
    // Win32
    // ---------------------------------------------------------------

    [DllImport("winmm.dll")]
    private static extern uint joyGetNumDevs();

    /// <summary>
    /// The wide-character entry point matches CharSet.Unicode on JOYCAPS, so the strings marshal as
    /// UTF-16.
    /// </summary>
    [DllImport("winmm.dll", EntryPoint = "joyGetDevCapsW", CharSet = CharSet.Unicode)]
    private static extern uint joyGetDevCaps(nuint uJoyID, ref JOYCAPS pjc, uint cbjc);

    [DllImport("winmm.dll")]
    private static extern uint joyGetPosEx(uint uJoyID, ref JOYINFOEX pji);

    /// <summary>
    /// Field order and sizes must match the native JOYCAPSW layout, including the fixed 32- and
    /// 260-character buffers.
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
        public uint wMaxAxes, wNumAxes, wMaxButtons;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szRegKey;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szOEMVxD;
    }

    private struct JOYINFOEX
    {
        public uint dwSize, dwFlags;
        public uint dwXpos, dwYpos, dwZpos, dwRpos, dwUpos, dwVpos;
        public uint dwButtons, dwButtonNumber, dwPOV, dwReserved1, dwReserved2;
    }
}

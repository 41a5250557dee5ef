/*
 * Lists the connected screens through user32. EnumDisplayMonitors calls the lambda once per
 * monitor. The lambda reads bounds, work area, device name and primary flag with GetMonitorInfo,
 * then appends an entry numbered from 1 in enumeration order.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FlightHelper.App.Windows;

/// <summary>
/// Die eingesteckten Bildschirme, der Hauptbildschirm ist dabei gekennzeichnet.
/// </summary>
internal static class MonitorList
{
    private delegate bool MonitorEnumProc(nint monitor, nint hdc, ref NativeWindowPlacement.Rect rect, nint data);

    [DllImport("user32.dll")]
    private static extern bool EnumDisplayMonitors(nint hdc, nint clip, MonitorEnumProc callback, nint data);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern bool GetMonitorInfo(nint monitor, ref MonitorInfoEx info);

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct MonitorInfoEx
    {
        public int Size;
        public NativeWindowPlacement.Rect Monitor;
        public NativeWindowPlacement.Rect WorkArea;
        public uint Flags;
        /// <summary>
        /// DeviceName is marshalled as a fixed inline buffer of 32 characters, matching the
        /// extended info layout.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string DeviceName;
    }

    private const int MonitorInfoPrimary = 0x00000001;

    public static IReadOnlyList<MonitorEntry> All()
    {
        var result = new List<MonitorEntry>();
        EnumDisplayMonitors(nint.Zero, nint.Zero, (nint monitor, nint _, ref NativeWindowPlacement.Rect _, nint _) =>
        {
            // Size must hold the marshalled struct size before the call, so the extended form
            // including DeviceName gets filled.
            var info = new MonitorInfoEx { Size = Marshal.SizeOf<MonitorInfoEx>() };
            if (GetMonitorInfo(monitor, ref info))
            {
                // Number is the current count plus one. If a monitor's info call fails it gets no
                // entry, and the numbers stay gap-free.
                result.Add(new MonitorEntry(
                    result.Count + 1,
                    info.DeviceName,
                    info.Monitor,
                    info.WorkArea,
                    (info.Flags & MonitorInfoPrimary) != 0));
            }
            // Returning true keeps the enumeration going to the next monitor.
            return true;
        }, nint.Zero);
        return result;
    }
}

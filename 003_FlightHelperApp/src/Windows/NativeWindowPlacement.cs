/*
 * Wraps the Win32 GetWindowPlacement and SetWindowPlacement calls with structs that mirror the
 * native POINT, RECT and WINDOWPLACEMENT layouts. Get returns the current placement, or null if
 * the call fails. Set builds a fresh placement from a normal-state rectangle and a show command.
 */
using System.Runtime.InteropServices;

namespace FlightHelper.App.Windows;

// Lesen und Setzen der Fensterlage in Windows-Koordinaten über
// GetWindowPlacement/SetWindowPlacement; SetWindowPlacement geht als ein
// einziger Systemruf durch.
internal static class NativeWindowPlacement
{
    public struct Point
    {
        public int X;
        public int Y;
    }

    public struct Rect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        /// <summary>
        /// Width and Height are derived from the edges: Left 100 and Right 500 give a Width of 400.
        /// </summary>
        public int Width => Right - Left;
        public int Height => Bottom - Top;
    }

    /// <summary>
    /// Fields are marshalled in declaration order, so reordering them would break the native
    /// layout.
    /// </summary>
    public struct WindowPlacement
    {
        public int Length;
        public int Flags;
        public int ShowCmd;
        public Point MinPosition;
        public Point MaxPosition;
        public Rect NormalPosition;
    }

    /// <summary>
    /// These values match the Win32 SW_SHOWNORMAL, SW_SHOWMINIMIZED and SW_SHOWMAXIMIZED show
    /// commands.
    /// </summary>
    public const int SwShowNormal = 1;
    public const int SwShowMinimized = 2;
    public const int SwShowMaximized = 3;

    [DllImport("user32.dll", EntryPoint = "GetWindowPlacement", SetLastError = true)]
    private static extern bool GetWindowPlacement(nint hWnd, ref WindowPlacement placement);

    [DllImport("user32.dll", EntryPoint = "SetWindowPlacement", SetLastError = true)]
    private static extern bool SetWindowPlacement(nint hWnd, ref WindowPlacement placement);

    public static WindowPlacement? Get(nint handle)
    {
        // Marshal.SizeOf statt sizeof(): kommt ohne unsafe aus; die Größe
        // ist fest (44 Bytes).
        var placement = new WindowPlacement
        {
            Length = Marshal.SizeOf<WindowPlacement>()
        };

        // A false result from the native call becomes null, so callers never see a half-filled
        // placement.
        return GetWindowPlacement(handle, ref placement) ? placement : null;
    }

    public static void Set(nint handle, Rect normalPosition, int showCmd)
    {
        var placement = new WindowPlacement
        {
            Length = Marshal.SizeOf<WindowPlacement>(),
            Flags = 0,
            ShowCmd = showCmd == SwShowMinimized ? SwShowNormal : showCmd,
            NormalPosition = normalPosition
        };

        SetWindowPlacement(handle, ref placement);
    }
}

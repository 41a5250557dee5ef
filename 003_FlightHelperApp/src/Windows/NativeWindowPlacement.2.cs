/*
 * Wraps the user32 window placement calls. They describe a window by its normal, restored
 * rectangle in screen pixels plus a show state. Get returns null when the call fails. Set writes a
 * rectangle and show command back, never restoring a window as minimized.
 */
using System.Runtime.InteropServices;

namespace FlightHelper.App.Windows;

/// <summary>
/// Die Fensterlage, die Windows kennt: wo das Fenster im normalen Zustand steht.
/// </summary>
internal static class NativeWindowPlacement
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Rect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
        /// <summary>
        /// Width and Height are plain differences of the edges: Left 100 and Right 500 give Width
        /// 400.
        /// </summary>
        public int Width => Right - Left;
        public int Height => Bottom - Top;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Point
    {
        public int X;
        public int Y;
    }

    [StructLayout(LayoutKind.Sequential)]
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
    /// Values for ShowCmd. Set turns SwShowMinimized into SwShowNormal, while normal and maximized
    /// pass through unchanged.
    /// </summary>
    public const int SwShowNormal = 1;
    public const int SwShowMinimized = 2;
    public const int SwShowMaximized = 3;

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool GetWindowPlacement(nint hWnd, ref WindowPlacement placement);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool SetWindowPlacement(nint hWnd, ref WindowPlacement placement);

    public static WindowPlacement? Get(nint handle)
    {
        // Length must hold the marshalled struct size before the call; the API fills the remaining
        // fields.
        var placement = new WindowPlacement { Length = Marshal.SizeOf<WindowPlacement>() };
        return GetWindowPlacement(handle, ref placement) ? placement : null;
    }

    public static void Set(nint handle, Rect normalPosition, int showCmd)
    {
        // Flags 0 and an unset MinPosition and MaxPosition leave only the normal rectangle and
        // show state to be applied.
        var placement = new WindowPlacement
        {
            Length = Marshal.SizeOf<WindowPlacement>(),
            Flags = 0,
            // Ein Overlay, das mit dem Programm startet, ist nie gleich minimiert.
            ShowCmd = showCmd == SwShowMinimized ? SwShowNormal : showCmd,
            NormalPosition = normalPosition,
        };
        SetWindowPlacement(handle, ref placement);
    }
}

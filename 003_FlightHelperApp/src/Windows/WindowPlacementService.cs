/*
 * Saves and restores the main window's placement through its native handle and the AppSettings
 * object. Restore puts the window centred on the monitor named in StartMonitorDevice when that
 * monitor is found. Otherwise it reapplies the rectangle and ShowCmd that Store last captured.
 * Both methods do nothing while the window has no native handle yet, so they only work once the
 * window's handle exists.
 */
using System.Windows;
using System.Windows.Interop;
using FlightHelper.App.Settings;

namespace FlightHelper.App.Windows;

public sealed class WindowPlacementService
{
    private readonly Window _window;
    private readonly AppSettings _settings;

    private const int DefaultWidth = 1320;
    private const int DefaultHeight = 760;

    public WindowPlacementService(Window window, AppSettings settings)
    {
        _window = window;
        _settings = settings;
    }

    private nint Handle => new WindowInteropHelper(_window).Handle;

    public void Restore()
    {
        var handle = Handle;
        // WindowInteropHelper reports zero until the native window is created.
        if (handle == 0) return;

        // Gewünschter Monitor zuerst, sonst die gespeicherte Platzierung.
        var monitor = _settings.StartMonitorDevice == null
            ? null
            : MonitorList.All().FirstOrDefault(m => m.DeviceName == _settings.StartMonitorDevice);

        // A configured monitor that is no longer attached is not matched, and the saved placement
        // is used instead.
        if (monitor != null)
        {
            PlaceOnMonitor(handle, monitor);
            return;
        }

        var placement = _settings.Window;
        // Rejects a missing placement or one narrower than 200 or lower than 150, leaving the
        // window where it starts.
        if (placement == null || placement.Width < 200 || placement.Height < 150) return;

        NativeWindowPlacement.Set(
            handle,
            new NativeWindowPlacement.Rect
            {
                Left = placement.Left,
                Top = placement.Top,
                Right = placement.Right,
                Bottom = placement.Bottom
            },
            placement.ShowCmd);
    }

    public void Store()
    {
        var handle = Handle;
        if (handle == 0) return;

        var placement = NativeWindowPlacement.Get(handle);
        if (placement == null) return;

        // Stores NormalPosition together with ShowCmd, so Restore can reapply both.
        var rect = placement.Value.NormalPosition;
        _settings.Window = new WindowPlacementSetting
        {
            Left = rect.Left,
            Top = rect.Top,
            Right = rect.Right,
            Bottom = rect.Bottom,
            ShowCmd = placement.Value.ShowCmd
        };
    }

    private void PlaceOnMonitor(nint handle, MonitorEntry monitor)
    {
        var area = monitor.WorkArea;

        // The saved size is reused only above 200 by 150, else 1320 by 760, and either is capped
        // to the work area.
        var width = Math.Min(_settings.Window?.Width is > 200 ? _settings.Window.Width : DefaultWidth, area.Width);
        var height = Math.Min(_settings.Window?.Height is > 150 ? _settings.Window.Height : DefaultHeight, area.Height);

        // Zentriert auf dem Zielmonitor.
        var left = area.Left + ((area.Width - width) / 2);
        // Example: a 1920 by 1040 work area at 0,0 with no saved size gives 1320 by 760 at left
        // 300, top 140.
        var top = area.Top + ((area.Height - height) / 2);

        var placement = new NativeWindowPlacement.Rect
        {
            Left = left,
            Top = top,
            Right = left + width,
            Bottom = top + height
        };

        // A saved ShowCmd of 3 is passed on; any other value, including no saved placement,
        // becomes 1.
        NativeWindowPlacement.Set(handle, placement, _settings.Window?.ShowCmd == NativeWindowPlacement.SwShowMaximized ? NativeWindowPlacement.SwShowMaximized : NativeWindowPlacement.SwShowNormal);
    }
}

/*
 * One connected screen as the selection shows it. For the primary screen, Display gives for
 * example "Monitor 1 · 1920×1080 (Haupt)".
 */
namespace FlightHelper.App.Windows;

/// <summary>Ein eingesteckter Bildschirm, wie ihn die Auswahl zeigt.</summary>
internal sealed record MonitorEntry(
    int Number,
    string DeviceName,
    NativeWindowPlacement.Rect Bounds,
    NativeWindowPlacement.Rect WorkArea,
    bool IsPrimary)
{
    public string Display =>
        $"Monitor {Number} · {Bounds.Width}×{Bounds.Height}{(IsPrimary ? " (Haupt)" : string.Empty)}";
}

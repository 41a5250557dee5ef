/*
 * Lists the choices for the start monitor: first "Letzte Position" with no device name, then one
 * entry for each monitor from MonitorList. The selection starts from the device saved in the
 * settings and falls back to the first entry when that monitor is no longer listed. Changing the
 * selection writes the device name straight into the shared settings object and updates the hint.
 */
using System.Collections.ObjectModel;
using FlightHelper.App.Settings;
using FlightHelper.App.Windows;
using FlightHelper.Core.Sprachen;

namespace FlightHelper.App.ViewModels;

public sealed record MonitorOption(string Text, string? DeviceName)
{
    /// <summary>
    /// The box shows Text when it displays the option directly.
    /// </summary>
    public override string ToString() => Text;
}

public sealed class DisplaySettingsViewModel : ObservableObject
{
    private readonly AppSettings _settings;
    private MonitorOption _selected;

    /// <summary>Auf welchem Monitor das Hauptfenster erscheint.</summary>
    public ObservableCollection<MonitorOption> Options { get; } = new();

    public DisplaySettingsViewModel(AppSettings settings)
    {
        _settings = settings;

        Options.Add(new MonitorOption(Sprache.T("Letzte Position"), null));
        foreach (var monitor in MonitorList.All())
            Options.Add(new MonitorOption(monitor.Display, monitor.DeviceName));

        // A null saved device matches "Letzte Position". An unplugged monitor's name matches
        // nothing, so it falls back to that same first entry.
        _selected = Options.FirstOrDefault(o => o.DeviceName == settings.StartMonitorDevice) ?? Options[0];
    }

    public MonitorOption Selected
    {
        get => _selected;
        set
        {
            // Null is ignored, so _selected is never null and Hint can read it without checks.
            if (value is null || !Set(ref _selected, value)) return;

            _settings.StartMonitorDevice = value.DeviceName;
            Raise(nameof(Hint));
        }
    }

    /// <summary>
    /// A null device means the last window position is used, so the hint says when that position is
    /// saved.
    /// </summary>
    public string Hint => _selected.DeviceName is null
        ? Sprache.T("Fenstergröße und -position werden beim Beenden gespeichert.")
        : Sprache.T("Wirkt beim nächsten Start.");
}

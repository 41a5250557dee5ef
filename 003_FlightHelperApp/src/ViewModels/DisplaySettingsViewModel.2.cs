using System.Collections.ObjectModel;
using System.Linq;
using FlightHelper.App.Settings;
using FlightHelper.App.Windows;

namespace FlightHelper.App.ViewModels;

/// <summary>Ein Eintrag der Monitorauswahl; ohne Gerätenamen gilt die
/// letzte Position.</summary>
public sealed record MonitorOption(string Text, string? DeviceName)
{
    public override string ToString() => Text;
}

/// <summary>
/// Die Anzeige-Einstellungen. Der erste Eintrag steht für die letzte
/// Position; ein gespeichertes Gerät, das nicht gefunden wird, fällt
/// auf ihn zurück.
/// </summary>
public sealed class DisplaySettingsViewModel : ObservableObject
{
    private readonly AppSettings _settings;
    
    private MonitorOption _selected;

    public ObservableCollection<MonitorOption> Options { get; } = [];

    public DisplaySettingsViewModel(AppSettings settings)
    {
        _settings = settings;
        
        Options.Add(new MonitorOption("Letzte Position", null));
        foreach (var m in MonitorList.All())
            Options.Add(new MonitorOption(m.Display, m.DeviceName));

        _selected = Options.FirstOrDefault(o => o.DeviceName == settings.StartMonitorDevice) ?? Options[0];
    }

    public MonitorOption Selected
    {
        get => _selected;
        set
        {
            if (value is null || !Set(ref _selected, value)) return;
            _settings.StartMonitorDevice = value.DeviceName;
            Raise(nameof(Hint));
        }
    }

    public string Hint => _selected.DeviceName is null
        ? "Fenstergröße und -position werden beim Beenden gespeichert."
        : "Wirkt beim nächsten Start.";
}

using System.Windows.Controls;

namespace FlightHelper.App.Controls;

/// <summary>
/// Die Hauptanzeige: Windanzeiger, Steigrate, Höhe, Groundspeed und
/// Mach-Zahl.
/// </summary>
public partial class Flugwerte : UserControl
{
    public Flugwerte()
    {
        InitializeComponent();
    }
}

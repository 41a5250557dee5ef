using System.Windows.Controls;

namespace FlightHelper.App.Controls;

/// <summary>
/// Die Grundwerte in Gruppen, die Werte kommen aus dem Datenkontext. Sie
/// zeigt, sie rechnet nicht selbst. Über den Knopf in der Kopfzeile lassen
/// sich mehr Zeilen zeigen.
/// </summary>
public partial class Grundwerte : UserControl
{
    public Grundwerte()
    {
        InitializeComponent();
    }
}

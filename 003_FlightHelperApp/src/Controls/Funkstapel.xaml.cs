using System.Windows.Controls;

namespace FlightHelper.App.Controls;

/// <summary>
/// Der Funkstapel für die Hauptleiste: COM1 und ADF1 im großen Zifferfeld,
/// COM2 und ADF2 daneben im kleinen.
/// </summary>
public partial class Funkstapel : UserControl
{
    public Funkstapel()
    {
        InitializeComponent();
    }
}

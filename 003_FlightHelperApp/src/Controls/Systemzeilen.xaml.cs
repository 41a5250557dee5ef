/*
 * Code-behind that only loads the layout defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace FlightHelper.App.Controls;

public partial class Systemzeilen : UserControl
{
    public Systemzeilen()
    {
        InitializeComponent();
    }
}

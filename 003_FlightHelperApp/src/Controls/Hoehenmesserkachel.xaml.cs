using System.Windows.Controls;

namespace FlightHelper.App.Controls;

/// <summary>
/// Die Höhenmesserkachel mit der Höhe in Fuß und Metern und dem QNH.
/// </summary>
public partial class Hoehenmesserkachel : UserControl
{
    public Hoehenmesserkachel()
    {
        InitializeComponent();
    }
}

/*
 * Modal colour dialog. The constructor fills the picker with the start colour and labels what the
 * colour is for. The caller reads Hex after ShowDialog returns true.
 */
using System.Windows;

namespace FlightHelper.App.Windows;

public partial class Farbwahlfenster : Window
{
    /// <param name="wofuer">Name der Farbe, der gewählt wird, gerne in ihrer Sprache: "Hintergrund", "Schrift", ...</param>
    public Farbwahlfenster(string startfarbe, string wofuer)
    {
        InitializeComponent();
        Wofuer.Text = wofuer;
        Waehler.Setzen(startfarbe, alsBisher: true);
    }

    public string Hex => Waehler.Hex;

    /// <summary>
    /// Setting DialogResult on a window opened with ShowDialog closes it and returns that value.
    /// </summary>
    private void Uebernehmen_Click(object sender, RoutedEventArgs e) => DialogResult = true;
    private void Abbrechen_Click(object sender, RoutedEventArgs e) => DialogResult = false;
}

using System.Windows;
using System.Windows.Media;
using FlightHelper.Core.Darstellung;

namespace FlightHelper.App.Darstellung;

/// <summary>
/// Legt das gewählte Farbschema auf die Pinsel der gesamten Anwendung.
/// </summary>
public static class Farbwerk
{
    /// <summary>
    /// Tauscht die Pinsel aus und zeichnet danach alles neu.
    /// </summary>
    /// <remarks>
    /// Die <see cref="System.Windows.Media.Brush"/>-Objekte werden nicht verändert, sondern
    /// gleichen Namens durch neue ersetzt. Danach wird jedes Fenster der Anwendung zur
    /// Neuzeichnung aufgefordert.
    /// </remarks>
    public static void Anwenden(Farbschema schema)
    {
        var ressourcen = Application.Current?.Resources;
        if (ressourcen is null)
        {
            return;
        }

        Setzen(ressourcen, "BgBrush", schema.Grund);
        Setzen(ressourcen, "TileBrush", schema.Kachel);
        Setzen(ressourcen, "RaisedBrush", schema.Erhoben);
        Setzen(ressourcen, "LineBrush", schema.Linie);
        Setzen(ressourcen, "TextBrush", schema.Schrift);
        Setzen(ressourcen, "MutedBrush", schema.Leise);
        Setzen(ressourcen, "AccentBrush", schema.Signal);
        Setzen(ressourcen, "WarnBrush", schema.Warnung);
        Setzen(ressourcen, "AlertBrush", schema.Gefahr);
        Setzen(ressourcen, "InfoBrush", schema.Gestellt);
        Setzen(ressourcen, "AccentInkBrush", Hell(schema.Signal) ? "#08130D" : "#FFFFFF");
        Setzen(ressourcen, "ButtonBrush", schema.Erhoben);

        NeuZeichnenAnstossen();
    }

    /// <summary>
    /// Zwingt jedes Fenster zum Neuzeichnen.
    /// </summary>
    private static void NeuZeichnenAnstossen()
    {
        if (Application.Current is null)
        {
            return;
        }

        foreach (Window fenster in Application.Current.Windows)
        {
            Invalidieren(fenster);
        }
    }

    private static void Invalidieren(DependencyObject knoten)
    {
        if (knoten is UIElement element)
        {
            element.InvalidateVisual();
        }

        var anzahl = VisualTreeHelper.GetChildrenCount(knoten);
        for (var index = 0; index < anzahl; index++)
        {
            Invalidieren(VisualTreeHelper.GetChild(knoten, index));
        }
    }

    private static void Setzen(ResourceDictionary ressourcen, string schluessel, string farbe)
    {
        if (!Farbschema.Gueltig(farbe))
        {
            return;
        }

        var pinsel = new SolidColorBrush((Color)ColorConverter.ConvertFromString(farbe));
        pinsel.Freeze();
        ressourcen[schluessel] = pinsel;
    }

    /// <summary>Hell genug, um dunklen Text darauf zu setzen.</summary>
    private static bool Hell(string farbe)
    {
        if (!Farbschema.Gueltig(farbe))
        {
            return false;
        }

        var farbe2 = (Color)ColorConverter.ConvertFromString(farbe);
        var leuchte = 0.299 * farbe2.R + 0.587 * farbe2.G + 0.114 * farbe2.B;
        return leuchte > 150.0;
    }
}

/*
 * Applies a colour scheme by replacing named brushes in the application resources and then
 * invalidating every visual in every open window. Each colour is checked first, and an invalid one
 * leaves the previous brush in place. The ink colour on the accent comes from the accent's
 * weighted brightness. Example: #336699 gives 0.299·51 + 0.587·102 + 0.114·153 ≈ 92.6, which is
 * not above 150, so text on it is white. An invalid accent also counts as dark.
 */
using System.Windows;
using System.Windows.Media;

using FlightHelper.Core.Darstellung;

namespace FlightHelper.App.Darstellung;

/// <summary>
/// Legt das Farbschema über die App: Die Pinsel in den Anwendungsressourcen werden ersetzt,
/// danach werden alle Fenster neu gezeichnet.
/// </summary>
public static class Farbwerk
{
    public static void Anwenden(Farbschema schema)
    {
        var ressourcen = Application.Current?.Resources;
        if (ressourcen is null) return;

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

        // Schrift auf der Signalfarbe: dunkel auf hellem, weiß auf dunklem Grund.
        Setzen(ressourcen, "AccentInkBrush", Hell(schema.Signal) ? "#08130D" : "#FFFFFF");
        // Buttons reuse the raised colour rather than having a colour of their own.
        Setzen(ressourcen, "ButtonBrush", schema.Erhoben);

        NeuZeichnenAnstossen();
    }

    /// <summary>
    /// Alle Fenster samt sichtbarer Kinder neu zeichnen lassen, damit die ersetzten Pinsel
    /// sofort zu sehen sind.
    /// </summary>
    private static void NeuZeichnenAnstossen()
    {
        var anwendung = Application.Current;
        if (anwendung is null) return;
        foreach (Window w in anwendung.Windows) Invalidieren(w);
    }

    /// <summary>
    /// Walks the whole visual tree depth-first and invalidates each UIElement, so the replaced
    /// brushes show up at once.
    /// </summary>
    private static void Invalidieren(DependencyObject knoten)
    {
        if (knoten is UIElement element) element.InvalidateVisual();
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(knoten); i++)
            Invalidieren(VisualTreeHelper.GetChild(knoten, i));
    }

    private static void Setzen(ResourceDictionary ressourcen, string schluessel, string farbe)
    {
        if (!Farbschema.Gueltig(farbe)) return;
        var pinsel = new SolidColorBrush((Color)ColorConverter.ConvertFromString(farbe)!);
        // A frozen brush cannot change and can be shared by all elements and across threads.
        pinsel.Freeze();
        ressourcen[schluessel] = pinsel;
    }

    /// <summary>Heller Hintergrund verlangt dunkle Schrift.</summary>
    private static bool Hell(string farbe) =>
        Farbschema.Gueltig(farbe)
        && ((Color)ColorConverter.ConvertFromString(farbe)!) is var c
        && 0.299 * c.R + 0.587 * c.G + 0.114 * c.B > 150;
}

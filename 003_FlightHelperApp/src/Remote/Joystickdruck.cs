/*
 * A single reported press: Kennung identifies it, and Taste and Geraet make up the shown text,
 * such as "Knopf 3 am" plus the device name.
 */
using FlightHelper.Core.Sprachen;
using System;

namespace FlightHelper.App.Remote;

/// <summary>Ein Druck auf einen Knopf oder Hut an einem Joystick.</summary>
public sealed record Joystickdruck(string Kennung, string Geraet, string Taste)
{
    public string Klartext => Sprache.T("{0} am {1}", TasteAnzeige(Taste), Geraet);

    public static string TasteAnzeige(string taste)
    {
        // The German key texts pass through unchanged. In English mode the known texts are
        // translated, for example "Knopf 12" becomes T("Knopf {0}", "12").
        if (!Sprache.IstEnglisch) return taste;
        return taste switch
        {
            "Hut oben" => Sprache.T("Hut oben"),
            "Hut rechts" => Sprache.T("Hut rechts"),
            "Hut unten" => Sprache.T("Hut unten"),
            "Hut links" => Sprache.T("Hut links"),
            _ when taste.StartsWith("Knopf ", StringComparison.Ordinal) => Sprache.T("Knopf {0}", taste[6..]),
            _ => taste
        };
    }
}

/*
 * OverlayArt gives each kind of content a movable overlay window can show one member. They run
 * from checklist and radio call through speeds, descent, approach chart and landing aid to wind
 * rose, engine, fuel and switch panel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FlightHelper.App.Controls;
using FlightHelper.App.ViewModels;
using FlightHelper.Core.Flight;
using FlightHelper.Core.Nav;
using FlightHelper.Core.Sprachen;
using Colors = System.Windows.Media.Colors;
using FontFamily = System.Windows.Media.FontFamily;

namespace FlightHelper.App.Windows;

/// <summary>
/// Was ein verschiebbares Fenster anzeigt: Checkliste, Funkspruch, Funk mit QNH, Streifen,
/// Geschwindigkeiten, Sinkflug, Anflugkarte, Landehilfe, Windrose, Triebwerk, Kraftstoff, Schalterfeld.
/// </summary>
public enum OverlayArt
{
    Checkliste,
    Funkspruch,
    FunkUndQnh,
    Streifen,
    Geschwindigkeiten,
    Sinkflug,
    Anflugkarte,
    Landehilfe,
    Windrose,
    Triebwerk,
    Kraftstoff,
    Schalterfeld
}

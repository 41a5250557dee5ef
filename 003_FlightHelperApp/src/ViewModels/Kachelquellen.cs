using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using FlightHelper.Core.Ansichten;
using FlightHelper.Core.Flight;

namespace FlightHelper.App.ViewModels;

/// <summary>
/// Was in eine Kachel gelegt wird: woher die Zahl kommt, was sie bedeutet, welche
/// Farbe sie bekommt und was bei einem Klick passiert.
/// </summary>
/// <param name="Wert">Die Zahl selbst.</param>
/// <param name="Hinweis">Was die Zahl bedeutet.</param>
/// <param name="Farbe">Falls der Flugzustand die Zahl farbig macht</param>
/// <param name="Umbruch">Ob der Wert umgebrochen werden darf — nur der Funkspruch</param>
/// <param name="Befehl">Was bei einem Klick auf die Zahl passiert — nur die
/// Gerätezahlen der Funk- und Landehilfekachel</param>
/// <param name="BefehlText">Beschriftung dieses Knopfes</param>
/// <param name="BefehlTipp">Wozu der Knopf taugt (Tooltip)</param>
/// <param name="Klein">Ob die Zahl etwas kleiner als sonst steht — die Landehilfe-
/// und die Pistenkachel.</param>
public sealed record Kachelquelle(
    Func<MainViewModel, string> Wert,
    Func<MainViewModel, string>? Hinweis = null,
    Func<MainViewModel, Brush?>? Farbe = null,
    bool Umbruch = false,
    Func<MainViewModel, ICommand?>? Befehl = null,
    string BefehlText = "",
    string BefehlTipp = "",
    bool Klein = false);

/// <summary>Was in welcher Kachel steht — pro Kachelart eine Quelle.</summary>
public static class Kachelquellen
{
    /// <summary>Ob die Kachel eine Karte ist, wie es die Kachelliste festlegt.</summary>
    public static bool IstKarte(Kachelart art) => Kachelliste.IstKarte(art);

    public static IReadOnlyDictionary<Kachelart, Kachelquelle> Alle { get; } =
        new Dictionary<Kachelart, Kachelquelle>
        {
            // Kacheln, die ihren Inhalt selbst zeichnen, haben keine Zahl.
            [Kachelart.Windanzeige] = new(_ => string.Empty),
            [Kachelart.Funkanzeige] = new(_ => string.Empty),
            [Kachelart.Landeanzeige] = new(_ => string.Empty),
            [Kachelart.Pistenanzeige] = new(_ => string.Empty),
            [Kachelart.Landekarte] = new(_ => string.Empty),

            [Kachelart.Fluggeschwindigkeitsanzeige] = new(
                _ => string.Empty),
            [Kachelart.Wendezeigeranzeige] = new(
                _ => string.Empty),
            [Kachelart.Rauhensarg] = new(
                _ => string.Empty),

            [Kachelart.Hoehenmesseranzeige] = new(
                v => v.AltimeterSet,
                v => v.AltimeterNote),

            // Der Klick legt die gemeldete Frequenz auf COM 1 Standby.
            [Kachelart.Funkkontrolleranzeige] = new(
                v => v.RadioAdvice,
                v => v.RadioAdviceNote,
                Befehl: v => v.FunkSetzenCommand,
                BefehlText: "Auf Standby",
                BefehlTipp: "Frequenz auf COM 1 Standby legen (Strg + Alt + Umschalt + F)"),

            [Kachelart.Gerateanzeige] = new(
                v => v.Com1,
                v => v.Com1Note),

            [Kachelart.Geraetemeldungsanzeige] = new(
                v => v.Funkspruch,
                v => v.FunkspruchHinweis,
                Umbruch: true),

            [Kachelart.Rufzeichenanzeige] = new(
                v => v.Callsign,
                v => v.CallsignNote),

            [Kachelart.Triebwerkanzeige] = new(_ => string.Empty),

            // Der Klick legt die Frequenz auf NAV 1 Standby.
            [Kachelart.Navigatoranzeige] = new(
                v => v.Landehilfe,
                v => v.LandehilfeNote,
                Befehl: v => v.NavSetzenCommand,
                BefehlText: "Auf NAV 1",
                BefehlTipp: "Frequenz auf NAV 1 Standby legen — aktiv schalten machst du am Gerät",
                Klein: true),

            [Kachelart.Pistenkachel] = new(
                v => v.Pisteninfo,
                v => v.PisteninfoNote,
                Klein: true)
        };
}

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
            [Kachelart.Windrose] = new(_ => string.Empty),
            [Kachelart.Klappen] = new(_ => string.Empty),
            [Kachelart.Kraftstoff] = new(_ => string.Empty),
            [Kachelart.Schalterfeld] = new(_ => string.Empty),
            [Kachelart.Anflugkarte] = new(_ => string.Empty),

            [Kachelart.Grundwerte] = new(
                _ => string.Empty),
            [Kachelart.Autopilot] = new(
                _ => string.Empty),
            [Kachelart.Musterspeeds] = new(
                _ => string.Empty),

            [Kachelart.Hoehenmesser] = new(
                v => v.AltimeterSet,
                v => v.AltimeterNote),

            // Der Klick legt die gemeldete Frequenz auf COM 1 Standby.
            [Kachelart.Funkvorschlag] = new(
                v => v.RadioAdvice,
                v => v.RadioAdviceNote,
                Befehl: v => v.FunkSetzenCommand,
                BefehlText: "Auf Standby",
                BefehlTipp: "Frequenz auf COM 1 Standby legen (Strg + Alt + Umschalt + F)"),

            [Kachelart.Com1] = new(
                v => v.Com1,
                v => v.Com1Note),

            [Kachelart.Funkspruch] = new(
                v => v.Funkspruch,
                v => v.FunkspruchHinweis,
                Umbruch: true),

            [Kachelart.Rufzeichen] = new(
                v => v.Callsign,
                v => v.CallsignNote),

            [Kachelart.Triebwerk] = new(_ => string.Empty),

            // Der Klick legt die Frequenz auf NAV 1 Standby.
            [Kachelart.Landehilfe] = new(
                v => v.Landehilfe,
                v => v.LandehilfeNote,
                Befehl: v => v.NavSetzenCommand,
                BefehlText: "Auf NAV 1",
                BefehlTipp: "Frequenz auf NAV 1 Standby legen — aktiv schalten machst du am Gerät",
                Klein: true),

            [Kachelart.Pisteninfo] = new(
                v => v.Pisteninfo,
                v => v.PisteninfoNote,
                Klein: true)
        };
}

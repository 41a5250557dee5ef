/*
 * Describes the four layouts offered for the tile screen and keeps fixed lists of tile kinds
 * grouped by role. The kind lists overlap: Schalterfeld and Autopilot sit in both Bedienen and
 * Systeme, and Rufzeichen sits in Bedienen, Nachschlagen and Funk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static FlightHelper.Core.Sprachen.Sprache;

namespace FlightHelper.Core.Ansichten;

/// <summary>Wie die Kacheln geschachtelt werden.</summary>
public static class Kachelordnung
{
    /// <summary>
    /// Computed on every read, so each read builds a new list and passes every hint through T
    /// again. The entries follow the declaration order of Anordnung.
    /// </summary>
    public static IReadOnlyList<(Anordnung Anordnung, string Name, string Hinweis)> Alle =>
    [
        (Anordnung.Aufgabenbloecke, "Aufgabenblöcke",
            T("Nach Aufgabe geordnet: Fliegen, Triebwerk und Systeme, Einstellungen im Cockpit.")),
        (Anordnung.Instrumentenbrett, "Instrumentenbrett",
            T("Reihenfolge wie im Cockpit: Instrumente oben, darunter Systeme, dann der Funkstapel.")),
        (Anordnung.Lesezonen, "Lesezonen",
            T("Nach Dringlichkeit: was jetzt gilt, darunter was man einmal nachschlägt.")),
        (Anordnung.AblesenBedienen, "Ablesen und Bedienen",
            T("Zwei Spalten: links, was gemessen wird, rechts, was du selbst stellst.")),
    ];

    /// <summary>
    /// Keeps the order of kacheln and drops the kinds the predicate rejects; a breite of 0 means
    /// the group takes the remaining width. Example: Systeme filtered by Bereich(k) ==
    /// Kachelbereich.Systeme keeps all four kinds, since each is catalogued in that area.
    /// </summary>
    private static Kachelgruppe Gruppe(string titel, IEnumerable<Kachelart> kacheln,
        Func<Kachelart, bool> gehoertDazu, double breite = 0)
        => new(titel, [.. kacheln.Where(gehoertDazu)], breite);

    // Die Bereiche sind die Kachelliste selbst — die kennt deren Bereich je Kachel.
    private static Kachelbereich Bereich(Kachelart art) => Kachelliste.Info(art).Bereich;

    private static readonly Kachelart[] Bedienen =
    [
        Kachelart.Schalterfeld, Kachelart.Autopilot, Kachelart.Hoehenmesser,
        Kachelart.Funkvorschlag, Kachelart.Com1, Kachelart.Funkspruch, Kachelart.Rufzeichen,
    ];

    private static readonly Kachelart[] Nachschlagen =
    [
        Kachelart.Rufzeichen,
    ];

    private static readonly Kachelart[] Instrumente =
    [
        Kachelart.Grundwerte, Kachelart.Windrose, Kachelart.Klappen,
    ];

    private static readonly Kachelart[] Systeme =
    [
        Kachelart.Triebwerk, Kachelart.Kraftstoff, Kachelart.Schalterfeld, Kachelart.Autopilot,
    ];

    private static readonly Kachelart[] Funk =
    [
        Kachelart.Hoehenmesser, Kachelart.Funkvorschlag, Kachelart.Com1,
        Kachelart.Funkspruch, Kachelart.Rufzeichen,
    ];
}

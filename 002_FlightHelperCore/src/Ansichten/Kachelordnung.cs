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
    /// Die Gruppen einer Anordnung aus den sichtbaren Kacheln. Die Navigation bleibt draußen, sie
    /// steht mit Karten und Landeblock gesondert; jede andere sichtbare Kachel steht in genau einer
    /// Gruppe, leere Gruppen entfallen. Das Instrumentenbrett reiht wie im Cockpit: erst die Kacheln
    /// aus Instrumente, Systeme und Funk in deren Folge, dann die übrigen des Bereichs.
    /// </summary>
    public static IReadOnlyList<Kachelgruppe> Gruppen(Anordnung anordnung, List<Kachelart> sichtbar)
    {
        List<Kachelart> kacheln = [.. sichtbar.Where(k => Bereich(k) != Kachelbereich.Navigation)];
        Kachelgruppe Reihe(string titel, Kachelart[] folge, Kachelbereich bereich)
            => Gruppe(titel, folge.Union(kacheln), k => kacheln.Contains(k) && Bereich(k) == bereich);

        Kachelgruppe[] gruppen = anordnung switch
        {
            Anordnung.Instrumentenbrett =>
            [
                Reihe(T("INSTRUMENTE"), Instrumente, Kachelbereich.Fliegen),
                Reihe(T("SYSTEME"), Systeme, Kachelbereich.Systeme),
                Reihe(T("FUNKSTAPEL"), Funk, Kachelbereich.Cockpit),
            ],
            Anordnung.Lesezonen =>
            [
                Gruppe(T("WAS JETZT GILT"), kacheln, k => !Nachschlagen.Contains(k)),
                Gruppe(T("ZUM NACHSCHLAGEN"), kacheln, Nachschlagen.Contains),
            ],
            Anordnung.AblesenBedienen =>
            [
                Gruppe(T("ABLESEN"), kacheln, k => !Bedienen.Contains(k), Kachelinfo.Spalte2),
                Gruppe(T("BEDIENEN"), kacheln, Bedienen.Contains, Kachelinfo.Spalte2),
            ],
            _ =>
            [
                Gruppe(T("FLIEGEN"), kacheln, k => Bereich(k) == Kachelbereich.Fliegen),
                Gruppe(T("TRIEBWERK UND SYSTEME"), kacheln, k => Bereich(k) == Kachelbereich.Systeme),
                Gruppe(T("EINSTELLUNGEN IM COCKPIT"), kacheln, k => Bereich(k) == Kachelbereich.Cockpit),
            ],
        };
        return [.. gruppen.Where(g => g.Kacheln.Count > 0)];
    }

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

/*
 * Holds one fixed catalogue of tile entries in Alle and derives two lookups from it when the type
 * is first used: NachArt maps each kind to its entry, and Plaetze maps each kind to its index in
 * Alle. Info, Kennt and Werksplatz read those lookups, and ImBereich filters Alle lazily, keeping
 * catalogue order. The landing block and the map kinds are separate fixed sets beside the
 * catalogue. Because every lookup comes from Alle, adding or moving an entry there changes names,
 * areas and default positions at once.
 */
using System.Collections.Generic;
using System.Linq;

namespace FlightHelper.Core.Ansichten;

/// <summary>Welche Kacheln es gibt und wo sie hingehören.</summary>
public static class Kachelliste
{
    /// <summary>
    /// True for exactly three map kinds; Anflugkarte is not among them and belongs to Landeblock
    /// instead.
    /// </summary>
    public static bool IstKarte(Kachelart art)
        => art is Kachelart.Uebersichtskarte or Kachelart.Kurskarte or Kachelart.Streckenkarte;

    /// <summary>
    /// Linear search over the three entries of Landeblock, so any other kind, including one without
    /// a catalogue entry, gives false.
    /// </summary>
    public static bool ImLandeblock(Kachelart art)
        => Landeblock.Contains(art);

    /// <summary>
    /// Only kinds listed in Alle are known. Info indexes the dictionary directly and throws
    /// KeyNotFoundException for any other kind, such as Hoehe or Fahrt, so a caller holding an
    /// arbitrary Kachelart checks here first.
    /// </summary>
    public static bool Kennt(Kachelart art) => NachArt.ContainsKey(art);

    /// <summary>Name und Werkswerte einer Kachel.</summary>
    public static Kachelinfo Info(Kachelart art) => NachArt[art];

    /// <summary>Die Kacheln eines Bereichs.</summary>
    public static IEnumerable<Kachelinfo> ImBereich(Kachelbereich bereich)
        => Alle.Where(k => k.Bereich == bereich);

    // Wo eine Kachel im Unsortiert liegt — was nirgends steht, fällt ans Ende.
    public static int Werksplatz(Kachelart art)
        => Plaetze.TryGetValue(art, out var p) ? p : int.MaxValue;

    /// <summary>
    /// The three landing tiles in a fixed order; they also appear in Alle, where they take places
    /// 16 to 18.
    /// </summary>
    public static IReadOnlyList<Kachelart> Landeblock { get; } =
    [
        Kachelart.Anflugkarte, Kachelart.Landehilfe, Kachelart.Pisteninfo,
    ];

    /// <summary>
    /// Entry order is the default order that Werksplatz reports, e.g. Grundwerte 0, Triebwerk 4,
    /// Pisteninfo 18. Each kind may appear only once, because ToDictionary below throws on a
    /// duplicate key and the whole type would then fail to initialise. The number after the
    /// description is the tile width.
    /// </summary>
    public static IReadOnlyList<Kachelinfo> Alle { get; } =
    [
        new(Kachelart.Grundwerte, Kachelbereich.Fliegen, "HÖHE, FAHRT, STEUERKURS",
            "Die Werte, auf die man ständig schaut: die Höhe als Rundinstrument, mit der "
            + "Steigrate als Band daneben und der Meterzahl im Gerät — dazu Fahrt in Knoten "
            + "und km/h und der Steuerkurs.", Kachelinfo.Spalte2),
        new(Kachelart.Windrose, Kachelbereich.Fliegen, "WIND UND TRIMMUNG",
            "Rundinstrument: woher der Wind bezogen auf deine Nase kommt, mit der Geschwindigkeit "
            + "als Zahl in der Mitte. Am Rand die drei Trimmachsen als Bänder — Quer oben, Seite "
            + "unten, das Höhenruder senkrecht rechts.", Kachelinfo.Spalte1),
        new(Kachelart.Klappen, Kachelbereich.Fliegen, "KLAPPEN",
            "Senkrechte Skala mit genau so vielen Rasten, wie dieses Muster hat — „Stufe 2“ sagt "
            + "wenig, solange man nicht weiß, wie viele es gibt.", Kachelinfo.Spalte1),
        new(Kachelart.Musterspeeds, Kachelbereich.Fliegen, "GESCHWINDIGKEITEN, SINKFLUG, GLEITWEITE",
            "Drei Zeilen: Abheben, Steigen, Anflug — die Zahlen des geladenen Flugzeugs statt der "
            + "Angabe „laut Handbuch“. Darunter, ab wo und mit welcher Rate gesunken werden muss, "
            + "um auf Platzrundenhöhe anzukommen. Und zuletzt, wie weit es bei stillem Triebwerk "
            + "noch reicht und welcher Platz dann erreichbar wäre.", Kachelinfo.Spalte2),

        new(Kachelart.Triebwerk, Kachelbereich.Systeme, "TRIEBWERK",
            "Rundinstrument: Drehzahl mit grünem, gelbem und rotem Bogen — bei Turbine und Turboprop "
            + "stattdessen die Fanstufe N1. Am Verstellpropeller kommt im äußeren Kranz ein zweiter "
            + "Zeiger für den Ladedruck dazu — im Instrument kurz „MP“, im Cockpit steht „MAN PRESS“ "
            + "daran: Der Gashebel stellt damit die Leistung, der Propellerhebel die Drehzahl. Innen "
            + "zeigt ein Ring die Stellung des Propellerhebels.", Kachelinfo.Spalte1),
        new(Kachelart.Kraftstoff, Kachelbereich.Systeme, "KRAFTSTOFF",
            "Tankuhr von E bis F, darunter der Verbrauch und wie lange und wie weit es damit noch "
            + "reicht. Ohne Angabe des Simulators zur Tankgröße bleibt die Skala leer.", Kachelinfo.Spalte1),
        new(Kachelart.Schalterfeld, Kachelbereich.Systeme, "SCHALTER UND LAMPEN",
            "Alles, was nur an oder aus ist, als Leuchtfelder wie im Cockpit: Batterie, Avionik, "
            + "Lichter, Kraftstoffpumpe, Pitotheizung, Parkbremse und Fahrwerk. Dunkel heißt aus.", Kachelinfo.Spalte2),
        new(Kachelart.Autopilot, Kachelbereich.Systeme, "AUTOPILOT, GEWICHT, VEREISUNG",
            "Drei Zeilen: ob der Autopilot läuft und worauf er eingestellt ist, das Abfluggewicht "
            + "gegen das Höchstgewicht und die Warnung vor Vereisung.", Kachelinfo.Spalte2),

        new(Kachelart.Hoehenmesser, Kachelbereich.Cockpit, "HÖHENMESSER UND QNH",
            "Worauf der Höhenmesser steht, worauf er stehen sollte und wie weit die Anzeige "
            + "danebenliegt — mit Knopf zum Setzen.", Kachelinfo.Spalte2),
        new(Kachelart.Funkvorschlag, Kachelbereich.Cockpit, "FUNK — VORSCHLAG",
            "Welche Station jetzt dran ist, mit Knopf zum Legen auf COM 1 Standby.", Kachelinfo.Spalte2),
        new(Kachelart.Com1, Kachelbereich.Cockpit, "FUNKGERÄTE",
            "COM 1, COM 2 und der Transponder untereinander wie im Instrumentenbrett — mit Knopf "
            + "für den Standardcode 7000.", Kachelinfo.Spalte2),
        new(Kachelart.Funkspruch, Kachelbereich.Cockpit, "FUNKSPRUCH — SO SAGST DU ES",
            "Der Wortlaut zum Vorlesen — der Simulator gibt nur nummerierte Menüpunkte aus.", Kachelinfo.Spalte2),
        new(Kachelart.Rufzeichen, Kachelbereich.Cockpit, "RUFZEICHEN (KENNZEICHEN)",
            "Wie das eigene Flugzeug im Funk heißt, ausgeschrieben nach dem Buchstabieralphabet.", Kachelinfo.Spalte2),

        new(Kachelart.Uebersichtskarte, Kachelbereich.Navigation, "ÜBERSICHT",
            "Karte der näheren Umgebung mit den Plätzen ringsum.", 220, Ziehbar: false),
        new(Kachelart.Kurskarte, Kachelbereich.Navigation, "KURSKARTE",
            "Kursrose mit Sollkurs, Peilung und Wind.", 220, Ziehbar: false),
        new(Kachelart.Streckenkarte, Kachelbereich.Navigation, "FLUGROUTE",
            "Die ganze Strecke aus dem Flugplan, dazu die Wegpunkte als Text.", 320, Ziehbar: false),
        new(Kachelart.Anflugkarte, Kachelbereich.Navigation, "LANDEANFLUG",
            "Welche Piste, wie du sie anfliegst und welche Höhe wo stehen soll.", 320, Ziehbar: false),
        new(Kachelart.Landehilfe, Kachelbereich.Navigation, "LANDEHILFE (ILS)",
            "Die Frequenz für das Navigationsgerät, Anflugkurs und Gleitwinkel der gewählten Piste — "
            + "das, was zählt, wenn du die Bahn nicht siehst.", 280, Ziehbar: false, Oben: true),
        new(Kachelart.Pisteninfo, Kachelbereich.Navigation, "PISTE — MASSE UND AUSSTATTUNG",
            "Länge, Breite, Landerichtung, Platzrundenhöhe und Befeuerung der gewählten Piste.", 280, Ziehbar: false, Oben: true),
    ];

    /// <summary>
    /// Static initialisers run in text order, so this lookup must stay below Alle; placed above it,
    /// Alle would still be null here and type initialisation would fail.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<Kachelart, Kachelinfo> NachArt =
        Alle.ToDictionary(k => k.Art);

    /// <summary>
    /// Pairs each entry with its index in Alle, so Werksplatz(Kurskarte) yields 14, while kinds
    /// without an entry fall back to int.MaxValue and sort last.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<Kachelart, int> Plaetze =
        Alle.Select((k, i) => (k.Art, i)).ToDictionary(p => p.Art, p => p.i);
}

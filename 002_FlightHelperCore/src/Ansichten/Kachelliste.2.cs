/*
 * Holds the catalogue of tiles: kind, area, title text, purpose, pixel width, whether it can be
 * dragged, and whether it sits at the top. Alle is the single source, in a fixed order. Two
 * dictionaries are built from it once, one keyed by tile kind and one giving each kind's position.
 * Lookups, area filters and the default ordering (Werksplatz) all read that one list. Kachelgruppe
 * ties a frame title to several tile kinds and an optional width.
 */
namespace FlightHelper.Core.Ansichten;

/// <summary>
/// Erklärung einer Kachel: der Rahmentitel als Klartext und ein bis zwei Sätze dazu, wofür
/// sie im Flug zu gebrauchen ist. Die Breite ist in Pixeln gedacht und rechnet mit
/// <see cref="Spaltenbreite"/> je Spalte.
/// </summary>
public sealed record Kachelinfo(Kachelart Art, Kachelbereich Bereich, string Klartext, string Zweck,
    double Breite, bool Ziehbar = true, bool Oben = false)
{
    /// <summary>
    /// Base pixel width of one column; tiles with multi-column widths are sized from it.
    /// </summary>
    public const double Spaltenbreite = 230;
    /// <summary>
    /// Gap in pixels between neighbouring columns, counted once for each boundary a tile spans.
    /// </summary>
    public const double Spaltenabstand = 12;

    // Die Ansichten rechnen in bis zu drei Spaltenbreiten, mit dem Abstand dazwischen.
    public const double Spalte1 = Spaltenbreite;
    /// <summary>
    /// Two columns plus one gap: 230 * 2 + 12 = 472 pixels.
    /// </summary>
    public const double Spalte2 = Spalte1 * 2 + Spaltenabstand;
    /// <summary>
    /// Three columns plus two gaps: 230 * 3 + 12 * 2 = 714 pixels. This matches Spalte2 extended by
    /// one more column and gap.
    /// </summary>
    public const double Spalte3 = Spaltenbreite * 3 + Spaltenabstand * 2;
}

/// <summary>
/// Alle Kacheln mit ihrer Erklärung.
/// </summary>
public static class Kachelliste
{
    /// <summary>Ob die Kachel eine Karte ist (Übersicht, Kurs, Route).</summary>
    public static bool IstKarte(Kachelart art) => art is Kachelart.Uebersichtskarte or Kachelart.Kurskarte
        or Kachelart.Streckenkarte;

    /// <summary>Die Kacheln des Landeblocks.</summary>
    public static IReadOnlyList<Kachelart> Landeblock { get; } =
    [
        Kachelart.Anflugkarte, Kachelart.Landehilfe, Kachelart.Pisteninfo,
    ];

    /// <summary>
    /// A linear search over the three Landeblock kinds; only Anflugkarte, Landehilfe and Pisteninfo
    /// return true.
    /// </summary>
    public static bool ImLandeblock(Kachelart art) => Landeblock.Contains(art);

    /// <summary>
    /// The order here sets each tile's Werksplatz and the order of tiles in the "Alles" view:
    /// Grundwerte is 0 and Pisteninfo is 18. Each Kachelart may appear only once, because the
    /// dictionaries below are built with ToDictionary. Navigation tiles use fixed pixel widths
    /// (220, 280, 320) instead of column multiples and pass Ziehbar: false. Landehilfe and
    /// Pisteninfo also set Oben.
    /// </summary>
    public static IReadOnlyList<Kachelinfo> Alle { get; } =
    [
        new(Kachelart.Grundwerte, Kachelbereich.Fliegen,
            "HÖHE, FAHRT, STEUERKURS",
            "Die Werte, auf die man ständig schaut: die Höhe als Rundinstrument, mit der "
            + "Steigrate als Band daneben und der Meterzahl im Gerät — dazu Fahrt in Knoten und "
            + "km/h und der Steuerkurs.",
            Kachelinfo.Spalte2),
        new(Kachelart.Windrose, Kachelbereich.Fliegen,
            "WIND UND TRIMMUNG",
            "Rundinstrument: woher der Wind bezogen auf deine Nase kommt, mit der Geschwindigkeit "
            + "als Zahl in der Mitte. Am Rand die drei Trimmachsen als Bänder — Quer oben, Seite "
            + "unten, das Höhenruder senkrecht rechts.",
            Kachelinfo.Spalte1),
        new(Kachelart.Klappen, Kachelbereich.Fliegen,
            "KLAPPEN",
            "Senkrechte Skala mit genau so vielen Rasten, wie dieses Muster hat — „Stufe 2“ sagt "
            + "wenig, solange man nicht weiß, wie viele es gibt.",
            Kachelinfo.Spalte1),
        new(Kachelart.Musterspeeds, Kachelbereich.Fliegen,
            "GESCHWINDIGKEITEN, SINKFLUG, GLEITWEITE",
            "Drei Zeilen: Abheben, Steigen, Anflug — die Zahlen des geladenen Flugzeugs statt der "
            + "Angabe „laut Handbuch“. Darunter, ab wo und mit welcher Rate gesunken werden muss, "
            + "um auf Platzrundenhöhe anzukommen. Und zuletzt, wie weit es bei stillem Triebwerk "
            + "noch reicht und welcher Platz dann erreichbar wäre.",
            Kachelinfo.Spalte2),

        new(Kachelart.Triebwerk, Kachelbereich.Systeme,
            "TRIEBWERK",
            "Rundinstrument: Drehzahl mit grünem, gelbem und rotem Bogen — bei Turbine und "
            + "Turboprop stattdessen die Fanstufe N1. Am Verstellpropeller kommt im äußeren Kranz "
            + "ein zweiter Zeiger für den Ladedruck dazu — im Instrument kurz „MP“, im Cockpit "
            + "steht „MAN PRESS“ daran: Der Gashebel stellt damit die Leistung, der Propellerhebel "
            + "die Drehzahl. Innen zeigt ein Ring die Stellung des Propellerhebels.",
            Kachelinfo.Spalte1),
        new(Kachelart.Kraftstoff, Kachelbereich.Systeme,
            "KRAFTSTOFF",
            "Tankuhr von E bis F, darunter der Verbrauch und wie lange und wie weit es damit "
            + "noch reicht. Ohne Angabe des Simulators zur Tankgröße bleibt die Skala leer.",
            Kachelinfo.Spalte1),
        new(Kachelart.Schalterfeld, Kachelbereich.Systeme,
            "SCHALTER UND LAMPEN",
            "Alles, was nur an oder aus ist, als Leuchtfelder wie im Cockpit: Batterie, Avionik, "
            + "Lichter, Kraftstoffpumpe, Pitotheizung, Parkbremse und Fahrwerk. Dunkel heißt aus.",
            Kachelinfo.Spalte2),
        new(Kachelart.Autopilot, Kachelbereich.Systeme,
            "AUTOPILOT, GEWICHT, VEREISUNG",
            "Drei Zeilen: ob der Autopilot läuft und worauf er eingestellt ist, das Abfluggewicht "
            + "gegen das Höchstgewicht und die Warnung vor Vereisung.",
            Kachelinfo.Spalte2),

        new(Kachelart.Hoehenmesser, Kachelbereich.Cockpit,
            "HÖHENMESSER UND QNH",
            "Worauf der Höhenmesser steht, worauf er stehen sollte und wie weit die Anzeige "
            + "danebenliegt — mit Knopf zum Setzen.",
            Kachelinfo.Spalte2),
        new(Kachelart.Funkvorschlag, Kachelbereich.Cockpit,
            "FUNK — VORSCHLAG",
            "Welche Station jetzt dran ist, mit Knopf zum Legen auf COM 1 Standby.",
            Kachelinfo.Spalte2),
        new(Kachelart.Com1, Kachelbereich.Cockpit,
            "FUNKGERÄTE",
            "COM 1, COM 2 und der Transponder untereinander wie im Instrumentenbrett — mit Knopf "
            + "für den Standardcode 7000.",
            Kachelinfo.Spalte2),
        new(Kachelart.Funkspruch, Kachelbereich.Cockpit,
            "FUNKSPRUCH — SO SAGST DU ES",
            "Der Wortlaut zum Vorlesen — der Simulator gibt nur nummerierte Menüpunkte aus.",
            Kachelinfo.Spalte2),
        new(Kachelart.Rufzeichen, Kachelbereich.Cockpit,
            "RUFZEICHEN (KENNZEICHEN)",
            "Wie das eigene Flugzeug im Funk heißt, ausgeschrieben nach dem Buchstabieralphabet.",
            Kachelinfo.Spalte2),

        new(Kachelart.Uebersichtskarte, Kachelbereich.Navigation,
            "ÜBERSICHT",
            "Karte der näheren Umgebung mit den Plätzen ringsum.",
            220, Ziehbar: false),
        new(Kachelart.Kurskarte, Kachelbereich.Navigation,
            "KURSKARTE",
            "Kursrose mit Sollkurs, Peilung und Wind.",
            220, Ziehbar: false),
        new(Kachelart.Streckenkarte, Kachelbereich.Navigation,
            "FLUGROUTE",
            "Die ganze Strecke aus dem Flugplan, dazu die Wegpunkte als Text.",
            320, Ziehbar: false),
        new(Kachelart.Anflugkarte, Kachelbereich.Navigation,
            "LANDEANFLUG",
            "Welche Piste, wie du sie anfliegst und welche Höhe wo stehen soll.",
            320, Ziehbar: false),
        new(Kachelart.Landehilfe, Kachelbereich.Navigation,
            "LANDEHILFE (ILS)",
            "Die Frequenz für das Navigationsgerät, Anflugkurs und Gleitwinkel der gewählten "
            + "Piste — das, was zählt, wenn du die Bahn nicht siehst.",
            280, Ziehbar: false, Oben: true),
        new(Kachelart.Pisteninfo, Kachelbereich.Navigation,
            "PISTE — MASSE UND AUSSTATTUNG",
            "Länge, Breite, Landerichtung, Platzrundenhöhe und Befeuerung der gewählten Piste.",
            280, Ziehbar: false, Oben: true),
    ];

    /// <summary>
    /// Static initializers run in the order they are written, so this must stay below Alle; above
    /// it, Alle would still be null. If a kind appeared twice in Alle, ToDictionary would throw
    /// when the class is first used. Plaetze below pairs each kind with its index from Select.
    /// </summary>
    private static readonly Dictionary<Kachelart, Kachelinfo> NachArt =
        Alle.ToDictionary(k => k.Art);

    /// <summary>Der Platz einer Kachel in derselben Liste.</summary>
    private static readonly Dictionary<Kachelart, int> Plaetze =
        Alle.Select((k, i) => (k.Art, i)).ToDictionary(p => p.Art, p => p.i);

    /// <summary>
    /// Checks whether a kind has an entry; call this before Info when the kind might not be listed.
    /// </summary>
    public static bool Kennt(Kachelart art) => NachArt.ContainsKey(art);

    /// <summary>
    /// Plain indexer lookup, which throws KeyNotFoundException for a kind that is not in Alle.
    /// </summary>
    public static Kachelinfo Info(Kachelart art) => NachArt[art];

    /// <summary>Die Kacheln eines Bereichs.</summary>
    public static IEnumerable<Kachelinfo> ImBereich(Kachelbereich bereich) =>
        Alle.Where(k => k.Bereich == bereich);

    /// <summary>Der Platz der Kachel in der Liste; unbekannte Kacheln kommen ganz hinten.</summary>
    public static int Werksplatz(Kachelart art) =>
        Plaetze.TryGetValue(art, out var platz) ? platz : int.MaxValue;
}

/// <summary>Ein Rahmen mit mehreren Kacheln.</summary>
public sealed record Kachelgruppe(string Titel, IReadOnlyList<Kachelart> Kacheln,
    double Breite = 0);

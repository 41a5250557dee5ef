using FlightHelper.Core.Model;

namespace FlightHelper.Core.Nav;

/// <summary>
/// Anflugplan: welche Piste, welche Abschnitte man in welcher Höhe fliegt,
/// ob man noch eine Schleife braucht, um die Höhe abzubauen.
/// </summary>
public sealed record Anflugbein(
    Beinart Art,
    string Name,
    /// <summary>Kurspunkt, an dem das Bein beginnt (NM, normiert).</summary>
    Kartenpunkt Von,
    Kartenpunkt Nach,
    double SollhoeheFuss,
    /// <summary>true, wenn es noch VOR dem Runway-Fenster geflogen wird (Schleife, Überflug).</summary>
    bool Vorbereitung = false)
{
    /// <summary>Länge des Beins in nm.</summary>
    public double LaengeNm
        => new Kartenpunkt(Nach.OstNm - Von.OstNm, Nach.NordNm - Von.NordNm).AbstandNm;
}

public sealed record Anflugplan(
    string Piste,
    double LanderichtungWahr,
    /// <summary>Schwelle (Aufsetzpunkt) in nm.</summary>
    Kartenpunkt Schwelle,
    Kartenpunkt Pistenende,
    IReadOnlyList<Anflugbein> Beine,
    /// <summary>0 = direkt einfliegen, 1 oder 2 = Schleife(n) einplanen.</summary>
    int Schleifen,
    double PlatzhoeheFuss,
    /// <summary>Kurzer Anflughinweis fürs Panel.</summary>
    string Hinweis,
    /// <summary>true = Linksplatzrunde.</summary>
    bool LinkePlatzrunde = true);

public static class Anflugplaner
{
    public const double PlatzrundeFuss = 1000;
    public const double GegenanflugAbstandNm = 0.8;
    public const double EndanflugNm = 2;
    public const double GegenanflugVerlaengerungNm = 1;
    public const double FussJeNmEndanflug = 300;
    public const double UeberflugUeberPlatzrundeFuss = 500;
    public const double SchleifeBautAbFuss = 1400;
    public const int MaxSchleifen = 2;

    /// <summary>Meter → Fuß.</summary>
    private const double FussJeMeter = 3.28084;

    /// <summary>Ein Pistenende, auf dem gelandet werden darf, mit dem meisten Gegenwind; bei Gleichstand die längere.</summary>
    public static (RunwayInfo Piste, bool VonHeading)? BestePiste(
        IReadOnlyList<RunwayInfo> pisten, double windRichtungWahr, double windKnoten)
        => pisten
            .SelectMany(p => new[] { (p, true), (p, false) })
            .Select(e => (e.p, e.Item2,
                wind: WindComponents.Calculate(e.Item2 ? e.p.HeadingTrue : e.p.OppositeHeadingTrue,
                                               windRichtungWahr, windKnoten)))
            .OrderByDescending(e => e.p.LandingAllowedOn(e.Item2))
            .ThenByDescending(e => e.wind.HeadwindKnots)
            .ThenByDescending(e => e.p.LengthMeters)
            .Select(e => ((RunwayInfo, bool)?) (e.p, e.Item2))
            .FirstOrDefault();

    /// <summary>
    /// Erstellt den Anflugplan; null, wenn keine Piste zur Wahl steht.
    /// </summary>
    public static Anflugplan Bestimmen(
        AirportInfo platz,
        IReadOnlyList<RunwayInfo> pisten,
        AircraftState s,
        (RunwayInfo Piste, bool VonHeading)? pistenwahl = null)
    {
        var wahl = pistenwahl ?? BestePiste(pisten, s.WindDirectionDegrees, s.WindSpeedKnots);
        if (wahl is null) return null!;

        var (piste, vonHeading) = wahl.Value;
        var landerichtung = vonHeading ? piste.HeadingTrue : piste.OppositeHeadingTrue;
        var name = vonHeading ? piste.PrimaryName : piste.SecondaryName;
        if (string.IsNullOrWhiteSpace(name))
            name = vonHeading ? piste.SecondaryName : piste.PrimaryName;

        var platzhoehe = platz.AltitudeMeters * FussJeMeter;

        // Pistenmitte im Gitter (nm). Hat die Piste eine eigene Lage, gilt sie;
        // sonst die Platzmitte. Schwelle und Pistenende liegen eine halbe
        // Pistenlänge davor bzw. dahinter.
        var platzmitte = piste.HatLage
            ? Versatz(platz, piste.Latitude, piste.Longitude)
            : new Kartenpunkt(0, 0);
        var halbeLaenge = piste.LengthMeters / 1852.0 / 2;
        var schwelle = Verschieben(platzmitte, landerichtung + 180, halbeLaenge);
        var pistenende = Verschieben(platzmitte, landerichtung, halbeLaenge);

        var eigene = Versatz(platz, s.LatitudeDegrees, s.LongitudeDegrees);

        // Plan bestimmen – noch ohne Schleife
        var beine = Platzrunde(schwelle, landerichtung, platzhoehe);

        // Kommt man von der anderen Seite, erst einmal über den Platz fliegen,
        // damit man nicht quer durch die Platzrunde zieht.
        var vonRechts = SeiteRechts(eigene, schwelle, landerichtung);

        if (vonRechts)
            beine.Insert(0, new Anflugbein(Beinart.Ueberflug, "Überflug", eigene,
                Verschieben(schwelle, landerichtung - 90, GegenanflugAbstandNm),
                platzhoehe + PlatzrundeFuss + UeberflugUeberPlatzrundeFuss,
                Vorbereitung: true));

        // Höhe abbauen
        var jetztFuss = s.AltitudeIndicatedFeet - (platzhoehe + PlatzrundeFuss);
        var schleifen = Schleifenzahl(jetztFuss, beine, s);

        for (var i = 0; i < schleifen; i++)
            // Die Schleife wird am Beginn des Gegenanflugs geflogen.
            beine.Insert(i, new Anflugbein(Beinart.Schleife,
                schleifen == 1 ? "Schleife" : $"Schleife {i + 1}",
                beine.FirstOrDefault(b => b.Art == Beinart.Gegenanflug)?.Von ?? eigene,
                beine.FirstOrDefault(b => b.Art == Beinart.Gegenanflug)?.Von ?? eigene,
                Math.Max(platzhoehe + PlatzrundeFuss, s.AltitudeIndicatedFeet - SchleifeBautAbFuss * (i + 1)),
                Vorbereitung: true));

        var hinweis = Hinweis(schleifen, vonRechts, jetztFuss);

        return new Anflugplan(name, landerichtung, schwelle, pistenende, beine, schleifen,
                              platzhoehe, hinweis, LinkePlatzrunde: true);
    }

    /// <summary>
    /// Linksplatzrunde: Gegenanflug im Abstand von 0.8 nm, Queranflug und
    /// Endanflug ab 2 nm vor der Schwelle.
    /// </summary>
    private static List<Anflugbein> Platzrunde(
        Kartenpunkt schwelle, double landerichtung, double platzhoehe)
    {
        var runde = platzhoehe + PlatzrundeFuss;
        var linksab = landerichtung - 90;

        // Endanflug beginnt 2 nm vor der Schwelle; der Queranflug beginnt
        // seitlich daneben.
        var hinterSchwelle = Verschieben(schwelle, landerichtung + 180, 2.0);
        var umDasEnde     = Verschieben(hinterSchwelle, linksab, GegenanflugAbstandNm);

        // Gegenanflug: 1 nm jenseits der Schwelle seitlich versetzt beginnen,
        // bis auf Höhe des Queranflugs.
        var gegenanflugStart = Verschieben(
            Verschieben(schwelle, landerichtung, 1.0), linksab, GegenanflugAbstandNm);

        List<Anflugbein> beine = new(3);
        System.Runtime.InteropServices.CollectionsMarshal.SetCount(beine, 3);
        var span = System.Runtime.InteropServices.CollectionsMarshal.AsSpan(beine);

        var i = 0;
        span[i] = new Anflugbein(Beinart.Gegenanflug, "Gegenanflug",
            gegenanflugStart, umDasEnde, runde);
        i++;
        span[i] = new Anflugbein(Beinart.Queranflug, "Queranflug",
            umDasEnde, hinterSchwelle, platzhoehe + 600);
        i++;
        span[i] = new Anflugbein(Beinart.Endanflug, "Endanflug",
            hinterSchwelle, schwelle, platzhoehe);
        i++;

        return beine;
    }

    /// <summary>Wie viele Schleifen nötig sind, um die Höhe abzubauen.</summary>
    private static int Schleifenzahl(double abzubauen, IReadOnlyList<Anflugbein> beine, AircraftState s)
    {
        if (abzubauen <= 700) return 0;
        if (s.OnGround)       return 0;          // am Boden keine Schleifen

        // Auf den Beinen der Platzrunde baut man FussJeNmEndanflug je nm ab;
        // Vorbereitungsbeine zählen nicht. Was dann noch übrig ist, muss in
        // Schleifen weg.
        var landeBeinNm = beine.Where(b => !b.Vorbereitung).Sum(b => b.LaengeNm);
        var rest = abzubauen - landeBeinNm * FussJeNmEndanflug;
        if (rest <= 0) return 0;

        return Math.Min((int)Math.Ceiling(rest / SchleifeBautAbFuss), MaxSchleifen);
    }

    private static string Hinweis(int schleifen, bool vonRechts, double abzubauen)
    {
        var teile = new List<string>();

        if (schleifen == 1)
            teile.Add($"Eine Schleife einplanen — {SchleifeBautAbFuss:N0} ft abbauen.");
        else if (schleifen > 1)
            teile.Add($"{schleifen} Schleifen einplanen — du bist deutlich zu hoch.");

        if (vonRechts)
            teile.Add("Du kommst von der anderen Seite: über den Platz und eindrehen.");

        if (teile.Count == 0)
            teile.Add(abzubauen > 0 ? $"{abzubauen:N0} ft bis zur Platzrundenhöhe."
                                    : "Auf Platzrundenhöhe oder darunter.");

        return string.Join(" ", teile);
    }

    /// <summary>Liegt der eigene Standort rechts der Pistenachse?</summary>
    private static bool SeiteRechts(Kartenpunkt eigene, Kartenpunkt schwelle, double landerichtung)
    {
        var r = landerichtung * Math.PI / 180;
        var sin = Math.Sin(r);
        var cos = Math.Cos(r);
        var ost = eigene.OstNm - schwelle.OstNm;
        var nord = eigene.NordNm - schwelle.NordNm;
        return cos * ost - sin * nord > 0;   // positiv = rechts der Pistenachse
    }

    /// <summary>Verschiebt einen Punkt um eine Strecke in eine Richtung.</summary>
    public static Kartenpunkt Verschieben(Kartenpunkt punkt, double richtungWahr, double streckeNm)
    {
        var r = richtungWahr * Math.PI / 180;
        return new Kartenpunkt(
            punkt.OstNm  + Math.Sin(r) * streckeNm,
            punkt.NordNm + Math.Cos(r) * streckeNm);
    }

    /// <summary>
    /// Lage eines Ortes in nm relativ zum Platzmittelpunkt (Plattkarten-Näherung).
    /// </summary>
    public static Kartenpunkt Versatz(AirportInfo platz, double lat, double lon)
    {
        var y = (lat - platz.Latitude) * 60;
        var x = (lon - platz.Longitude) * 60 * Math.Cos(platz.Latitude * Math.PI / 180);
        return new Kartenpunkt(x, y);
    }
}

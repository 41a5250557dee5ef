/*
 * Builds a landing plan on a flat map measured in nautical miles east and north of the airport
 * reference point. BestePiste picks the runway and landing direction when the caller gives none.
 * Bestimmen converts runway and aircraft positions with Versatz and lays out the left-hand circuit
 * through Platzrunde. It then puts an overflight in front when SeiteRechts places the aircraft
 * right of the centreline, and descent loops in front as counted by Schleifenzahl. Altitudes are
 * in feet, with the field elevation converted from metres, and Hinweis turns the loop count, the
 * side and the excess height into the pilot's text.
 */
using FlightHelper.Core.Model;

namespace FlightHelper.Core.Nav;

/// <summary>
/// Der Anflugplan vom Gegenanflug bis zur Landung — und, wer noch zu hoch ist, mit Schleifen vor dem
/// Gegenanflug. Wer von der anderen Seite kommt, fliegt zuerst über den Platz.
///
/// Ohne Piste kein Plan.
/// </summary>
public static class Anflugplaner
{
    /// <summary>Höhe der Platzrunde über dem Platz.</summary>
    public const double PlatzrundeFuss = 1000;

    /// <summary>Querabstand des Gegenanflugs zur Bahnachse.</summary>
    public const double GegenanflugAbstandNm = 0.8;

    /// <summary>Länge des Endanflugs vor der Schwelle.</summary>
    public const double EndanflugNm = 2.0;

    /// <summary>Wie weit, von der Schwelle in Landerichtung gemessen, der Gegenanflug beginnt.</summary>
    public const double GegenanflugVerlaengerungNm = 1.0;

    /// <summary>Wieviel Fuß man je Seemeile der Platzrunde abbaut.</summary>
    public const double FussJeNmEndanflug = 300;

    /// <summary>Wie hoch über der Platzrunde der Überflug über den Platz geht.</summary>
    public const double UeberflugUeberPlatzrundeFuss = 500;

    /// <summary>Pro Schleife baut man diese Höhe ab.</summary>
    public const double SchleifeBautAbFuss = 1400;

    /// <summary>Mehr Schleifen als zwei sind keine Lösung mehr.</summary>
    public const int MaxSchleifen = 2;

    /// <summary>
    /// Feet per metre, used to turn the field elevation in metres into feet.
    /// </summary>
    private const double FussJeMeter = Flight.Hoehenangabe.FussJeMeter;

    /// <summary>Die Piste, auf die man zufliegt: ein Ende, auf dem gelandet werden darf, dann das mit dem meisten Gegenwind; bei gleichem Gegenwind die längste.</summary>
    /// <returns>Die Piste und ob man sie in Kopf- oder Schwanzrichtung anfliegt; <see langword="null"/>, wenn es keine Piste gibt.</returns>
    public static (RunwayInfo Piste, bool Kopf)? BestePiste(
        IReadOnlyList<RunwayInfo> pisten, double windRichtungWahr, double windKnoten)
    {
        // An empty list yields null, which Bestimmen passes on as no plan.
        if (pisten.Count == 0) { return null; }
        // Each runway enters twice, once per landing direction; ends open for landing come first
        // (RunwayInfo.LandingAllowedOn), then they are ranked by the headwind
        // WindComponents.Calculate gives for that landing heading, with ties going to the longer
        // runway. E.g. with wind from 270°, the direction whose landing heading is 270° outranks
        // its reverse.
        return pisten
            .SelectMany(p => new[] { (p, Kopf: true), (p, Kopf: false) })
            .Select(e => (e.p, e.Kopf, Wind: WindComponents.Calculate(e.Kopf ? e.p.HeadingTrue : e.p.OppositeHeadingTrue, windRichtungWahr, windKnoten)))
            .OrderByDescending(e => e.p.LandingAllowedOn(e.Kopf))
            .ThenByDescending(e => e.Wind.HeadwindKnots)
            .ThenByDescending(e => e.p.LengthMeters)
            .Select(e => (e.p, e.Kopf))
            .First();
    }

    public static Anflugplan? Bestimmen(AirportInfo platz, IReadOnlyList<RunwayInfo> pisten, AircraftState s, (RunwayInfo Piste, bool Kopf)? pistenwahl = null)
    {
        (RunwayInfo Piste, bool Kopf)? wahl = pistenwahl ?? BestePiste(pisten, s.WindDirectionDegrees, s.WindSpeedKnots);
        // A choice passed in by the caller skips BestePiste; with no choice and no runway there is
        // no plan.
        if (wahl is not { } gewaehlt) { return null; }
        var (piste, kopf) = gewaehlt;

        double landerichtung = kopf ? piste.HeadingTrue : piste.OppositeHeadingTrue;
        string name = kopf ? piste.PrimaryName : piste.SecondaryName;
        // Falls back to the other end's name when the chosen end has none.
        if (string.IsNullOrWhiteSpace(name)) { name = kopf ? piste.SecondaryName : piste.PrimaryName; }
        double platzhoehe = platz.AltitudeMeters * FussJeMeter;
        // Without a stored runway position, the runway centre is taken as the airport reference
        // point (0,0).
        Kartenpunkt mitte = piste.HatLage ? Versatz(platz, piste.Latitude, piste.Longitude) : new(0, 0);
        // Half the runway length in nm at 1852 m each: 1,852 m gives 0.5 nm, so the threshold and
        // the runway end lie 0.5 nm behind and ahead of the centre.
        double haelfte = piste.LengthMeters / 1852.0 / 2;
        Kartenpunkt schwelle = Verschieben(mitte, landerichtung + 180, haelfte);
        Kartenpunkt pistenende = Verschieben(mitte, landerichtung, haelfte);
        Kartenpunkt eigene = Versatz(platz, s.LatitudeDegrees, s.LongitudeDegrees);
        IReadOnlyList<Anflugbein> platzrunde = Platzrunde(schwelle, landerichtung, platzhoehe);
        // Von rechts fliegt man nicht den Gegenanflug: man kommt über den Platz und dreht dann in den Gegenanflug ein.
        bool vonRechts = SeiteRechts(eigene, schwelle, landerichtung);
        List<Anflugbein> beine = platzrunde.ToList();
        if (vonRechts)
        {
            // The overflight runs from the current position across the field to a point 0.8 nm
            // left of the threshold, on the downwind side, at field + 1,500 ft. Its last argument is true like the loops, while the
            // circuit legs carry false.
            beine.Insert(0, new Anflugbein(Beinart.Ueberflug, Sprachen.Sprache.T("Überflug"), eigene,
                Verschieben(schwelle, landerichtung - 90, GegenanflugAbstandNm), platzhoehe + PlatzrundeFuss + UeberflugUeberPlatzrundeFuss, true));
        }
        // Height above circuit altitude (field + 1,000 ft), negative when below it; e.g. 3,500 ft
        // indicated at a 500 ft field gives 2,000 ft to lose.
        double abzubauen = s.AltitudeIndicatedFeet - (platzhoehe + PlatzrundeFuss);
        int schleifen = Schleifenzahl(abzubauen, beine, s);
        // Die Schleifen liegen am Anfang des Gegenanflugs.
        for (int i = 0; i < schleifen; i++)
        {
            // Each loop sits at the start point of the Gegenanflug leg; each is inserted at index
            // i, so the loops keep their order and end up ahead of the overflight.
            Kartenpunkt anfang = beine.FirstOrDefault(b => b.Art == Beinart.Gegenanflug)?.Von ?? eigene;
            // The target drops 1,400 ft per loop number but never below circuit altitude: from
            // 3,500 ft at a 500 ft field, loop 1 targets 2,100 ft and loop 2 would be 700 ft,
            // clamped to 1,500 ft.
            beine.Insert(i, new Anflugbein(Beinart.Schleife,
                schleifen == 1 ? Sprachen.Sprache.T("Schleife") : Sprachen.Sprache.T("Schleife {0}", i + 1), anfang, anfang,
                Math.Max(platzhoehe + PlatzrundeFuss, s.AltitudeIndicatedFeet - SchleifeBautAbFuss * (i + 1)), true));
        }
        return new Anflugplan(name, landerichtung, schwelle, pistenende, beine, schleifen, platzhoehe, Hinweis(schleifen, vonRechts, abzubauen));
    }

    /// <summary>
    /// Die Platzrunde: Gegenanflug auf Platzrundenhöhe, Queranflug, Endanflug bis zur Schwelle.
    /// </summary>
    private static List<Anflugbein> Platzrunde(Kartenpunkt schwelle, double landerichtung, double platzhoehe)
    {
        double rundeHoehe = platzhoehe + PlatzrundeFuss;
        // Landing direction minus 90° puts the downwind on the left of the centreline, so the
        // circuit is always left-hand; landing 360° offsets it 0.8 nm west.
        double rechtwinkligWahr = landerichtung - 90;
        // The point 2 nm out on the extended centreline before the threshold, where the final leg
        // begins.
        Kartenpunkt endanflugAnfang = Verschieben(schwelle, landerichtung + 180, EndanflugNm);
        Kartenpunkt queranflugAnfang = Verschieben(endanflugAnfang, rechtwinkligWahr, GegenanflugAbstandNm);
        // The downwind leg starts abeam a point 1 nm past the threshold in the landing direction
        // and runs back to abeam the 2 nm point.
        Kartenpunkt gegenanflugAnfang = Verschieben(Verschieben(schwelle, landerichtung, GegenanflugVerlaengerungNm), rechtwinkligWahr, GegenanflugAbstandNm);
        // The base leg targets field + 600 ft and the final leg ends at field elevation; all
        // circuit legs carry false.
        return
        [
            new Anflugbein(Beinart.Gegenanflug, Sprachen.Sprache.T("Gegenanflug"), gegenanflugAnfang, queranflugAnfang, rundeHoehe, false),
            new Anflugbein(Beinart.Queranflug, Sprachen.Sprache.T("Queranflug"), queranflugAnfang, endanflugAnfang, platzhoehe + 600, false),
            new Anflugbein(Beinart.Endanflug, Sprachen.Sprache.T("Endanflug"), endanflugAnfang, schwelle, platzhoehe, false),
        ];
    }

    private static int Schleifenzahl(double abzubauen, IReadOnlyList<Anflugbein> beine, AircraftState s)
    {
        // Bis 700 ft über der Platzrunde braucht es keine Schleife.
        if (abzubauen <= 700) { return 0; }
        if (s.OnGround) { return 0; }                    // am Boden ist man am Platz, nicht auf der Platzrunde
        // Only legs without Vorbereitung count, which leaves out the overflight; their total
        // length times 300 ft per nm is the height the circuit itself absorbs.
        double platzrundeNm = beine.Where(b => !b.Vorbereitung).Sum(b => b.LaengeNm);
        double rest = abzubauen - platzrundeNm * FussJeNmEndanflug;
        if (rest <= 0) { return 0; }
        // Leftover height in 1,400 ft steps, rounded up and capped at two. E.g. 3,000 ft to lose
        // over 5 nm of legs leaves 1,500 ft, and ceil(1,500/1,400) gives 2 loops; 4,000 ft also
        // gives only 2.
        return Math.Min((int)Math.Ceiling(rest / SchleifeBautAbFuss), MaxSchleifen);
    }

    /// <summary>
    /// Was der Pilot tun soll: Schleifen einplanen, über den Platz eindrehen oder wieviel Höhe bis zur Platzrunde fehlt.
    /// </summary>
    private static string Hinweis(int schleifen, bool vonRechts, double abzubauen)
    {
        List<string> zeilen = new();
        // Loop advice comes first and side advice second; the height line is added only when
        // neither applies.
        if (schleifen == 1) { zeilen.Add(Sprachen.Sprache.T("Eine Schleife einplanen — {0:N0} ft abbauen.", SchleifeBautAbFuss)); }
        else if (schleifen > 1) { zeilen.Add(Sprachen.Sprache.T("{0} Schleifen einplanen — du bist deutlich zu hoch.", schleifen)); }
        if (vonRechts) { zeilen.Add(Sprachen.Sprache.T("Du kommst von der anderen Seite: über den Platz und eindrehen.")); }
        if (zeilen.Count == 0)
        {
            // E.g. 400 ft above circuit altitude with no loops and no overflight reports 400 ft to
            // go; zero or less gives the at-or-below text.
            zeilen.Add(abzubauen > 0
                ? Sprachen.Sprache.T("{0:N0} ft bis zur Platzrundenhöhe.", abzubauen)
                : Sprachen.Sprache.T("Auf Platzrundenhöhe oder darunter."));
        }
        return string.Join(" ", zeilen);
    }

    /// <summary>
    /// Liegt der Eigenstandpunkt rechts von der Bahnachse (Blick von der Schwelle in Landerichtung)?
    /// Dann ist man auf der „falschen" Seite und braucht erst den Überflug.
    /// </summary>
    private static bool SeiteRechts(Kartenpunkt eigene, Kartenpunkt schwelle, double landerichtung)
    {
        // This is the cross product of the landing direction (east = sin, north = cos) with the
        // vector from the threshold to the aircraft, and a positive result means right. E.g.
        // landing 360° with the aircraft 1 nm east gives 1·1 − 0·dNord = 1 > 0, so the right side.
        double b = landerichtung * Math.PI / 180;
        double ost = Math.Sin(b), nord = Math.Cos(b);
        double dOst = eigene.OstNm - schwelle.OstNm, dNord = eigene.NordNm - schwelle.NordNm;
        return nord * dOst - ost * dNord > 0;
    }

    /// <summary>Punkt in wahrer Richtung und Strecke — Ebene, für Platzrundenbögen reicht es.</summary>
    public static Kartenpunkt Verschieben(Kartenpunkt punkt, double richtungWahr, double streckeNm)
    {
        // A flat-plane step where sine gives the east part and cosine the north part; heading 90°
        // for 1 nm adds 1 nm east and nothing north.
        double b = richtungWahr * Math.PI / 180;
        return new(punkt.OstNm + Math.Sin(b) * streckeNm, punkt.NordNm + Math.Cos(b) * streckeNm);
    }

    /// <summary>
    /// One degree of latitude counts as 60 nm, and longitude is scaled by the cosine of the
    /// airport's latitude, so at 60° north a 1° longitude difference is 30 nm east.
    /// </summary>
    public static Kartenpunkt Versatz(AirportInfo platz, double lat, double lon) =>
        new((lon - platz.Longitude) * 60.0 * Math.Cos(platz.Latitude * Math.PI / 180), (lat - platz.Latitude) * 60.0);
}

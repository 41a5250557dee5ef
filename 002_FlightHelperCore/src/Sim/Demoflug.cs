/*
 * Scripts the whole demo flight as pure functions of the flight time t in seconds. The piecewise
 * speed table is integrated to get two distances: the distance flown outbound, and the distance
 * still to fly back to the touchdown point. The smaller of the two is the position along the axis,
 * and the time where they meet, found by bisection, is the turn. Altitude, lateral offset, track
 * and heading are derived from t and that position, with the glide path and localizer offsets
 * taken from DemoNavempfaenger's needle functions. The only non-constant value is Wendezeit,
 * computed once at type initialization.
 */
namespace FlightHelper.Core.Sim;

/// <summary>
/// Der vorgespielte Flug: C172 Trainer, 15 Minuten. Vorflug, Rollen, Start,
/// Steigflug und Reiseflug entlang der Achse, dann eine Wende zurück, Anflug
/// auf dem ILS und Landung am Ausgangsplatz.
///
/// Die Wende liegt dort, wo Hinweg und Rückweg gleich lang sind. Kurs und
/// ILS-Ablage gleiten über <see cref="KurveSekunden"/> Sekunden um die
/// Wendezeit herum ohne Ruck hinein.
/// </summary>
public static class Demoflug
{
    public const string Flugzeugname = "C172 Trainer";
    public const string Titel = Flugzeugname + " (Demo)";
    /// <summary>
    /// The last speed row ends here, and FahrtUeberGrund returns 0 for any later t.
    /// </summary>
    public const double Dauer = 900;   // 15 Minuten

    // Bezugspunkt des Platzes (Grad).
    public const double PlatzBreite = 47.5896;
    public const double PlatzLaenge = 7.5299;

    /// <summary>Dauer der Wende in Sekunden.</summary>
    private const double KurveSekunden = 60.0;

    // Abschnittsgrenzen in Sekunden Flugzeit.
    public const double VorflugBis    = 60;
    /// <summary>
    /// These bounds must stay ascending, because Profil's switch and the Grundfahrt scans both take
    /// the first bound that lies above t.
    /// </summary>
    public const double RollenBis     = 140;
    public const double StartlaufBis  = 170;
    public const double SteigflugBis  = 330;
    public const double ReiseflugBis  = 520;
    public const double AnflugAb      = 700;
    public const double AufsetzenBei  = 800;
    public const double AusrollenBis  = 850;

    /// <summary>Steigrate (Fuß/Min) im Steigflug.</summary>
    public const double SteigrateFpm = 700;

    public const double PlatzhoeheMeter = 269;
    public const double PlatzhoeheFuss  = 882.54596;   // 269 m

    /// <summary>Höhe über Grund (Fuß) im Reiseflug.</summary>
    public const double ReiseUeberGrundFuss = 1866.6666666666667;

    // -----------------------------------------------------------------

    /// <summary>Achse des Hinwegs und Landerichtung (rechtweisend, Grad).</summary>
    public const double AchseWahr = 84;
    public const double LanderichtungWahr = 264;

    // -----------------------------------------------------------------
    // Querablage, Landehilfen und Wind

    public const double PistenlaengeMeter      = 1820;
    public const double Missweisung            = 2.5;
    public const double WindRichtung           = 250;
    public const double WindKnoten             = 9;
    public const double GleitwinkelGrad        = 3;

    /// <summary>
    /// These are the angles a needle at full scale stands for; Ablage scales needle values linearly
    /// up to them.
    /// </summary>
    public const double GleitwegVollausschlagGrad = 0.7;
    public const double LandekursVollausschlagGrad    = 2.5;

    /// <summary>Fuß je Seemeile (6.076,12 ft/NM).</summary>
    private const double FussJeNm = 6076.12;

    /// <summary>Schwelle, halbe Pistenlänge vom Bezugspunkt (NM).</summary>
    public static double SchwelleNm => PistenlaengeMeter / 2 / 1852;

    /// <summary>Aufsetzpunkt, 300 m hinter der Schwelle (NM).</summary>
    public static double AufsetzpunktNm => SchwelleNm - 300 / 1852.0;

    /// <summary>Landekurssender am anderen Pistenende (NM).</summary>
    public static double LandekurssenderNm => -SchwelleNm;

    // Grundfahrt (Knoten) je Abschnitt: Vorflug, Rollen, Start, Steigflug,
    // Reiseflug, Sinkflug, Anflug, Ausrollen, Stillstand.
    //    (bis, Fahrt auf dem Hinweg, Fahrt auf dem Rückweg)
    private static readonly (double Nach, double Hin, double Zurueck)[] Grundfahrt =
    [
        (VorflugBis,   0,   0),
        (RollenBis,    12,  12),
        (StartlaufBis, 45,  45),
        (SteigflugBis, 95,  95),
        (ReiseflugBis, 122, 106),
        (AnflugAb,     118, 100),
        (AufsetzenBei, 85,  63),
        (AusrollenBis, 35,  35),
        (Dauer,        0,   0),
    ];

    /// <summary>Wende, in Sekunden nach dem Start.</summary>
    public static readonly double Wendezeit = WendezeitBestimmen();

    /// <summary>Zustand des Flugzeugs zur Zeit <paramref name="t"/>.</summary>
    public static Abschnitt Profil(double t) => t switch
    {
        < VorflugBis   => new Abschnitt(true, false, 0, 0),
        < RollenBis    => new Abschnitt(true, true, 0, 0),
        < StartlaufBis => new Abschnitt(true, true, 48, 1),
        < SteigflugBis => new Abschnitt(false, true, 82, 0),
        < ReiseflugBis => new Abschnitt(false, true, 110, 0),
        < AnflugAb     => new Abschnitt(false, true, 105, 0),
        < AufsetzenBei => new Abschnitt(false, true, 70, 2),
        < AusrollenBis => new Abschnitt(true, true, 30, 2),
        _              => new Abschnitt(true, false, 0, 0),
    };

    /// <summary>Ist das Flugzeug auf dem Rückweg?</summary>
    public static bool Zurueck(double t) => t >= Wendezeit;

    /// <summary>Fahrt über Grund (Knoten).</summary>
    public static double FahrtUeberGrund(double t)
    {
        // Rows are scanned in order, and the first row whose end lies beyond t supplies the speed;
        // Zurueck picks the column. Example: t = 600 comes after the turn and falls in the row
        // ending at AnflugAb, giving 100 kn.
        foreach (var (nach, hin, zurueck) in Grundfahrt)
        {
            if (t < nach)
            {
                return Zurueck(t) ? zurueck : hin;
            }
        }
        // This is reached only for t at or after Dauer.
        return 0;
    }

    /// <summary>Entfernung vom Bezugspunkt entlang der Achse (NM).</summary>
    public static double Strecke(double t) => Math.Min(Hinweg(t), Rueckweg(t));

    /// <summary>Höhe (Fuß MSL).</summary>
    public static double Hoehe(double t, double strecke)
    {
        // Before lift-off and from touchdown on, the altitude is the field elevation, whatever the
        // distance.
        if (t < StartlaufBis || t >= AufsetzenBei)
        {
            return PlatzhoeheFuss;
        }
        if (t < SteigflugBis)
        {
            // The climb is linear. At SteigflugBis it gives 882.55 + 700 × 160 / 60 ≈ 2749.2 ft,
            // which equals PlatzhoeheFuss + ReiseUeberGrundFuss, so cruise joins the climb without
            // a step.
            return PlatzhoeheFuss + SteigrateFpm * (t - StartlaufBis) / 60;
        }

        const double reisehoehe = PlatzhoeheFuss + ReiseUeberGrundFuss;
        if (t < ReiseflugBis)
        {
            return reisehoehe;
        }
        if (t < AnflugAb)
        {
            // Interpolating linearly from cruise toward the glide-path height at AnflugAb keeps
            // the altitude continuous where the glide path takes over.
            var anflughoehe = Gleitweghoehe(AnflugAb, Strecke(AnflugAb));
            return reisehoehe + (anflughoehe - reisehoehe) * (t - ReiseflugBis) / (AnflugAb - ReiseflugBis);
        }
        return Gleitweghoehe(t, strecke);
    }

    /// <summary>Steig- oder Sinkrate (Fuß/Min).</summary>
    public static double Steigrate(double t)
    {
        if (Profil(t).AmBoden)
        {
            return 0;
        }
        // This is a central difference over one second (height half a second later minus half a
        // second earlier), times 60 to give ft/min; in the climb it yields 700.
        return (Hoehe(t + 0.5, Strecke(t + 0.5)) - Hoehe(t - 0.5, Strecke(t - 0.5))) / 1 * 60;
    }

    /// <summary>Höhe auf dem Gleitweg, verschoben um die Ablage der Gleitwegnadel.</summary>
    public static double Gleitweghoehe(double t, double strecke)
    {
        // The distance is measured from the touchdown point and floored at zero, so at and past
        // that point the result is the field elevation.
        var abstand = Math.Max(0, strecke - AufsetzpunktNm);
        // The needle sign is flipped and 119 units count as full scale. At t = 740 the needle
        // reads −40, which adds about 0.235° and gives a 3.235° path, so the aircraft sits above
        // the nominal path and the offset shrinks as the needle moves toward zero.
        var winkel = GleitwinkelGrad + Ablage(-DemoNavempfaenger.Gleitwegnadel(t), 119, GleitwegVollausschlagGrad);
        return PlatzhoeheFuss + abstand * FussJeNm * Math.Tan(winkel * Math.PI / 180);
    }

    /// <summary>Seitliche Ablage vom Landekurs (NM).</summary>
    public static double Versatz(double t, double strecke)
    {
        if (Profil(t).AmBoden || t >= AufsetzenBei)
        {
            return 0;
        }

        // The offset fades in with the turn fraction, so it stays zero until the turn begins.
        var anteil = Kurvenanteil(t);
        if (anteil <= 0)
        {
            return 0;
        }

        // The distance is counted from the localizer transmitter at the far runway end, so the
        // same needle angle gives a larger offset farther out.
        var abstand = Math.Max(0, strecke - LandekurssenderNm);
        var winkel = Ablage(DemoNavempfaenger.Kursnadel(t), 127, LandekursVollausschlagGrad);
        return anteil * abstand * Math.Tan(winkel * Math.PI / 180);
    }

    /// <summary>Kurs über Grund (rechtweisend, Grad).</summary>
    public static double KursUeberGrund(double t, double strecke)
    {
        if (Profil(t).AmBoden)
        {
            // On the ground the track is the outbound axis, including parking, taxi and the
            // takeoff run. Only after touchdown on the way back does it show the landing
            // direction.
            return Zurueck(t) && t >= AufsetzenBei ? LanderichtungWahr : AchseWahr;
        }

        var anteil = Kurvenanteil(t);
        if (anteil < 1)
        {
            // During the turn the track sweeps smoothly from 84° through 174° at Wendezeit to
            // 264°.
            return Normal(AchseWahr + 180 * anteil);
        }

        // This is the distance flown in one second, in NM. The speed is at least 1 kn, so the step
        // is never zero.
        var schritt = Math.Max(1, FahrtUeberGrund(t)) / 3600;
        // The next second's offset is taken one step closer to the field, because on the way back
        // the position decreases.
        var quer = Versatz(t, strecke) - Versatz(t + 1, strecke - schritt);
        // The change in offset against the distance flown gives the angle off the landing
        // direction.
        return Normal(LanderichtungWahr + Math.Atan2(quer, schritt) * 180 / Math.PI);
    }

    /// <summary>Steuerkurs mit Windvorhalt (rechtweisend, Grad).</summary>
    public static double Steuerkurs(double t, double strecke)
    {
        var kurs = KursUeberGrund(t, strecke);
        var fahrt = Profil(t).Fahrt;
        // The correction uses Profil's Fahrt rather than the ground speed. Below 30 kn, or on the
        // ground, the heading equals the track.
        if (Profil(t).AmBoden || fahrt < 30)
        {
            return kurs;
        }

        // Example: track 264°, wind from 250° at 9 kn, Fahrt 70. The crosswind is 9 × sin(−14°) ≈
        // −2.18 kn, asin(−0.031) ≈ −1.8°, so the heading is about 262.2°, turned toward the wind.
        var seitenwind = WindKnoten * Math.Sin((WindRichtung - kurs) * Math.PI / 180);
        // Clamp keeps the Asin argument inside −1 to 1.
        return Normal(kurs + Math.Asin(Math.Clamp(seitenwind / fahrt, -1, 1)) * 180 / Math.PI);
    }

    /// <summary>Geografische Lage (Grad) aus Strecke entlang der Achse und seitlichem Versatz (NM).</summary>
    public static (double Breite, double Laenge) Lage(double strecke, double versatz)
    {
        var achse = AchseWahr * Math.PI / 180;
        var quer = (AchseWahr + 90) * Math.PI / 180;
        // Flat approximation around the field reference point: positive versatz points 90° right
        // of the outbound axis, that is, toward 174° true.
        var nord = Math.Cos(achse) * strecke + Math.Cos(quer) * versatz;
        var ost = Math.Sin(achse) * strecke + Math.Sin(quer) * versatz;
        var breite = PlatzBreite + nord / 60;
        // One NM is 1/60° of latitude, and east distance is stretched by 1/cos of the resulting
        // latitude.
        return (breite, PlatzLaenge + ost / (60 * Math.Cos(breite * Math.PI / 180)));
    }

    /// <summary>
    /// The needle value is divided by its full-scale units, limited to ±1, then multiplied by the
    /// full-scale angle. A needle beyond full scale therefore gives the full-scale angle.
    /// </summary>
    private static double Ablage(double nadel, double voll, double vollGrad) =>
        Math.Clamp(nadel / voll, -1, 1) * vollGrad;

    /// <summary>Anteil der Wende (0 bis 1), weich ein- und auslaufend.</summary>
    private static double Kurvenanteil(double t)
    {
        // This is a smoothstep over KurveSekunden centred on Wendezeit. It is 0 until 30 s before
        // the turn, 0.5 at Wendezeit and 1 from 30 s after, with zero slope at both ends.
        var x = Math.Clamp((t - (Wendezeit - KurveSekunden / 2)) / KurveSekunden, 0, 1);
        return x * x * (3 - 2 * x);
    }

    /// <summary>
    /// C# % keeps the dividend's sign: −10 % 360 is −10, +360 gives 350, and the second % brings
    /// values of 360 or more back into range.
    /// </summary>
    private static double Normal(double grad) => (grad % 360 + 360) % 360;

    private static double Hinweg(double t) => Integral(0, t, true);

    /// <summary>
    /// Before touchdown this is the touchdown point plus what remains to fly back at return speeds.
    /// After touchdown the rollout is subtracted, so the position keeps moving past the touchdown
    /// point.
    /// </summary>
    private static double Rueckweg(double t) =>
        t <= AufsetzenBei
            ? AufsetzpunktNm + Integral(t, AufsetzenBei, false)
            : AufsetzpunktNm - Integral(AufsetzenBei, t, false);

    /// <summary>Geflogene Strecke (NM) zwischen zwei Zeitpunkten.</summary>
    private static double Integral(double von, double bis, bool hin)
    {
        var summe = 0.0;
        var vorher = 0.0;
        foreach (var (nach, hinFahrt, zurueckFahrt) in Grundfahrt)
        {
            // Each row covers the span from the previous row's end to its own; its overlap with
            // von to bis is multiplied by that row's speed. Example: 0 to 170 s gives 80 s at 12
            // kn plus 30 s at 45 kn ≈ 0.267 + 0.375 = 0.642 NM. An empty or reversed interval adds
            // nothing.
            var anfang = Math.Max(von, vorher);
            var ende = Math.Min(bis, nach);
            if (ende > anfang)
            {
                summe += (hin ? hinFahrt : zurueckFahrt) * (ende - anfang) / 3600;
            }
            // vorher must advance for every row, including rows outside the interval.
            vorher = nach;
        }
        return summe;
    }

    /// <summary>Sucht den Zeitpunkt, an dem Hinweg und Rückweg gleich lang sind.</summary>
    private static double WendezeitBestimmen()
    {
        // This reads Grundfahrt, which is declared above Wendezeit and so is set first. Bisection
        // works because Hinweg only grows and Rueckweg only shrinks with t. With this table the
        // turn comes at about 453 s, roughly 9.0 NM out.
        var unten = StartlaufBis;
        var oben = AnflugAb;
        for (var i = 0; i < 60; i++)
        {
            var mitte = (unten + oben) / 2;
            if (Hinweg(mitte) < Rueckweg(mitte))
            {
                unten = mitte;
            }
            else
            {
                oben = mitte;
            }
        }
        return (unten + oben) / 2;
    }

    /// <param name="Fahrt">Fahrt in Knoten.</param>
    /// <param name="Motor">läuft der Motor.</param>
    /// <param name="Klappen">0 eingefahren, 1 beim Startlauf, 2 beim Anflug ausgefahren.</param>
    public readonly record struct Abschnitt(bool AmBoden, bool Motor, double Fahrt, int Klappen);
}

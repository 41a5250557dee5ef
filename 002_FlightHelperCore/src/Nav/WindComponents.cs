using FlightHelper.Core.Sprachen;

namespace FlightHelper.Core.Nav;

/// <summary>Der Wind zerlegt auf eine Piste: Längswind (positiv = Gegenwind), Seitenwind als Betrag und die Seite, von der er kommt.</summary>
public readonly record struct WindComponents(double HeadwindKnots, double CrosswindKnots, bool FromLeft)
{
    /// <summary>Zerlegt den Wind (Richtung, aus der er weht, rechtweisend) in Bezug auf den rechtweisenden Pistenkurs.</summary>
    public static WindComponents Calculate(double runwayHeadingTrue, double windFromDirectionTrue, double windSpeedKnots)
    {
        double winkel = ((windFromDirectionTrue - runwayHeadingTrue + 540) % 360 - 180) * Math.PI / 180;
        double laengs = windSpeedKnots * Math.Cos(winkel);
        double seite = windSpeedKnots * Math.Sin(winkel);
        return new WindComponents(laengs, Math.Abs(seite), seite < 0);
    }

    /// <summary>Kurzer Anzeigetext, z. B. „8 kt Gegenwind · 4 kt von links“.</summary>
    public string Describe()
    {
        string laengs = Math.Abs(HeadwindKnots) < 0.5
            ? Sprache.T("kein Längswind")
            : HeadwindKnots >= 0
                ? Sprache.T("{0:0} kt Gegenwind", Math.Abs(HeadwindKnots))
                : Sprache.T("{0:0} kt Rückenwind", Math.Abs(HeadwindKnots));
        string seite = CrosswindKnots < 0.5
            ? Sprache.T("kein Seitenwind")
            : FromLeft
                ? Sprache.T("{0:0} kt von links", CrosswindKnots)
                : Sprache.T("{0:0} kt von rechts", CrosswindKnots);
        return laengs + " · " + seite;
    }
}

#nullable enable

namespace FlightHelper.Core.Nav;

/// <summary>
/// Ein Punkt auf der Karte, in Seemeilen oestlich und noerdlich eines Bezugspunkts.
/// </summary>
public readonly record struct Kartenpunkt(double OstNm, double NordNm)
{
    public double AbstandNm => Math.Sqrt(OstNm * OstNm + NordNm * NordNm);
}

/// <summary>
/// Lage der Karte auf dem Schirm: der Mittelpunkt ist die eigene Maschine, gedreht wird nach
/// der Kopfrichtung, so dass vorn oben liegt.
/// </summary>
public static class Kartenrechner
{
    /// <summary>
    /// Die Lage eines Punkts relativ zur eigenen Maschine in Bildschirmachsen (Y nach unten),
    /// in der Einheit, in der der Punkt angegeben ist, gedreht um den Kurs in Grad.
    /// </summary>
    public static (double X, double Y) AufSchirm(Kartenpunkt punkt, Kartenpunkt eigene, double kursGrad)
    {
        var dOst = punkt.OstNm - eigene.OstNm;
        var dNord = punkt.NordNm - eigene.NordNm;

        var winkel = kursGrad * Math.PI / 180.0;
        var x = dOst * Math.Cos(winkel) - dNord * Math.Sin(winkel);
        var y = dOst * Math.Sin(winkel) + dNord * Math.Cos(winkel);

        // Vorn ist oben; der Schirm zaehlt die Zeilen nach unten.
        return (x, -y);
    }
}

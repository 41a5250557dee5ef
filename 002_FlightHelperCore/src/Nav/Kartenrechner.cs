/*
 * Converts a map point into a position relative to the own aircraft, rotated so that the course
 * points ahead.
 */
namespace FlightHelper.Core.Nav;

/// <summary>Rechnet Orte auf der Karte in die Bildschirmfläche um.</summary>
public static class Kartenrechner
{
    /// <summary>Lage relativ zum eigenen Flugzeug, nach dem Kurs gedreht.</summary>
    public static (double RechtsNm, double ObenNm) AufSchirm(
        Kartenpunkt punkt, Kartenpunkt eigene, double kursGrad)
    {
        var de = punkt.OstNm - eigene.OstNm;
        var dn = punkt.NordNm - eigene.NordNm;

        var winkel = kursGrad * Math.PI / 180.0;
        // Rotation by the course: at 90°, a point 1 NM east gives rechts 0 and voraus 1, so it
        // lies straight ahead.
        var rechts = de * Math.Cos(winkel) - dn * Math.Sin(winkel);
        var voraus = de * Math.Sin(winkel) + dn * Math.Cos(winkel);

        // A point ahead comes back as a negative ObenNm.
        return (rechts, -voraus);
    }
}

namespace FlightHelper.Core.Nav;

/// <summary>
/// Reine Geometrie auf der nautischen Meile — Entfernung und Peilung zwischen zwei Koordinatenpaaren (alle Richtungsangaben rechtweisend Nord).
/// </summary>
public static class GeoMath
{
    /// <summary>Mittlerer Erdradius auf der nautischen Meile (6 371 km geteilt durch 1,852 km/nm).</summary>
    private const double EarthRadiusNm = 3440.065;

    /// <summary>Der Großkreisabstand (Haversine-Formel) in nautischen Meilen zwischen zwei Punkten in Grad.</summary>
    public static double DistanceNm(double lat1, double lon1, double lat2, double lon2)
    {
        double dLat = Rad(lat2 - lat1);
        double dLon = Rad(lon2 - lon1);
        double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
            + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
        return 2 * EarthRadiusNm * Math.Asin(Math.Min(1, Math.Sqrt(a)));
    }

    /// <summary>Die rechtweisende Peilung in Grad (0 bis 360, im Uhrzeigersinn, Nord = 0) vom ersten Punkt zum zweiten.</summary>
    public static double BearingDegrees(double lat1, double lon1, double lat2, double lon2)
    {
        double dLon = Rad(lon2 - lon1);
        double y = Math.Sin(dLon) * Math.Cos(Rad(lat2));
        double x = Math.Cos(Rad(lat1)) * Math.Sin(Rad(lat2))
            - Math.Sin(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Cos(dLon);
        return (Deg(Math.Atan2(y, x)) + 360) % 360;
    }

    private static double Rad(double degrees) => degrees * Math.PI / 180;

    private static double Deg(double radians) => radians * 180 / Math.PI;
}

/*
 * Great-circle distance and initial bearing on a spherical Earth, with latitudes and longitudes
 * taken in decimal degrees.
 */
namespace FlightHelper.Core.Nav;

public static class GeoMath
{
    private const double EarthRadiusNm = 3440.065;

    /// <summary>Entfernung zwischen zwei Punkten in Seemeilen.</summary>
    public static double DistanceNm(double lat1, double lon1, double lat2, double lon2)
    {
        var dLat = Rad(lat2 - lat1);
        var dLon = Rad(lon2 - lon1);
        // This is the haversine term, and the next line clamps its root to 1 so Asin stays defined
        // when rounding pushes the value slightly above 1.
        var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
        var c = 2 * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        return EarthRadiusNm * c;
    }

    public static double BearingDegrees(double lat1, double lon1, double lat2, double lon2)
    {
        var dLon = Rad(lon2 - lon1);
        var y = Math.Sin(dLon) * Math.Cos(Rad(lat2));
        var x = Math.Cos(Rad(lat1)) * Math.Sin(Rad(lat2)) - Math.Sin(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Cos(dLon);
        var brng = Deg(Math.Atan2(y, x));
        // Atan2 gives -180 to 180; adding 360 and taking the remainder maps, for example, -90 to
        // 270, so the true bearing lies in 0 to 360.
        return (brng + 360) % 360;
    }

    private static double Rad(double degrees) => degrees * Math.PI / 180;
    private static double Deg(double radians) => radians * 180 / Math.PI;
}

using System.Globalization;

namespace FlightHelper.Core.Flight;

/// <summary>
/// Flughöhe als Text in Metern, umgerechnet aus Fuß.
/// </summary>
public static class Hoehenangabe
{
    /// <summary>Umrechnungszahl Fuß je Meter, auf fünf Stellen.</summary>
    public const double FussJeMeter = 3.28084;

    /// <summary>Meter aus Fuß — ungerundet.</summary>
    public static double Meter(double fuss) => fuss / FussJeMeter;

    /// <summary>Flughöhe in Metern, ganzzahlig gerundet, mit Tausenderpunkt.</summary>
    public static string InMetern(double fuss) => $"{Gerundet(fuss).ToString("N0", Kultur)} m";

    private static int Gerundet(double fuss) => (int)Math.Round(Meter(fuss));

    private static readonly CultureInfo Kultur = CultureInfo.GetCultureInfo("de-DE");
}

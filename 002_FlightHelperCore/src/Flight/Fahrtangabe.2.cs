namespace FlightHelper.Core.Flight;

/// <summary>
/// Reine Umrechnung von Geschwindigkeitsangaben von Knoten in Kilometer je Stunde.
/// </summary>
public static class Fahrtangabe
{
    /// <summary>Ein Knoten sind 1,852 Kilometer je Stunde — kein Rundungsergebnis.</summary>
    public const double KmhJeKnoten = 1.852;

    public static double Kmh(double knoten) => knoten * KmhJeKnoten;

    /// <summary>Ganze Stundenkilometer mit deutschem Tausendertrennzeichen.</summary>
    public static string InKmh(double knoten) => $"{Gerundet(knoten).ToString("N0", Kultur)} km/h";

    private static int Gerundet(double knoten) => (int)Math.Round(Kmh(knoten));

    private static readonly System.Globalization.CultureInfo Kultur =
        System.Globalization.CultureInfo.GetCultureInfo("de-DE");
}

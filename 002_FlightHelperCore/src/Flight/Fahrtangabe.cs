/*
 * Knots are converted to km/h, either as a raw number for further calculation or as a rounded
 * string formatted with Sprache.Kultur.
 */
using System.Globalization;
using FlightHelper.Core.Sprachen;

namespace FlightHelper.Core.Flight;

/// <summary>
/// Geschwindigkeiten von Knoten in Kilometer je Stunde.
/// </summary>
public static class Fahrtangabe
{
    /// <summary>1 kn = 1,852 km/h.</summary>
    public const double KmhJeKnoten = 1.852;

    /// <summary>Kilometer je Stunde, zum Weiterrechnen.</summary>
    public static double Kmh(double knoten) => knoten * KmhJeKnoten;

    /// <summary>Die gesagte Form: ganze Zahl, Tausenderpunkte, „km/h".</summary>
    public static string InKmh(double knoten) => Gerundet(knoten).ToString("N0", Kultur) + " km/h";

    /// <summary>
    /// Example: 10 kn is 18.52 km/h and is spoken as 19 km/h.
    /// </summary>
    private static int Gerundet(double knoten) => (int)Math.Round(Kmh(knoten));

    private static CultureInfo Kultur => Sprache.Kultur;
}

/*
 * A map position in NM east and north of an origin, with its straight-line distance from that
 * origin.
 */
namespace FlightHelper.Core.Nav;

/// <summary>Ein Ort auf der Karte, nach Osten und Norden in Seemeilen.</summary>
public readonly record struct Kartenpunkt(double OstNm, double NordNm)
{
    /// <summary>
    /// For example, 3 NM east and 4 NM north give 5 NM.
    /// </summary>
    public double AbstandNm => Math.Sqrt(OstNm * OstNm + NordNm * NordNm);
}

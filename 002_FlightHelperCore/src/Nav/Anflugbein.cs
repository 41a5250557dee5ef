/*
 * One approach leg with its type, name, endpoints and target altitude; its length is measured via
 * Kartenpunkt.
 */
namespace FlightHelper.Core.Nav;

/// <summary>
/// Ein einzelnes Teilstück eines Anflugs mit Art, Name, Anfangs- und
/// Endpunkt und Sollhöhe.
/// </summary>
public sealed record Anflugbein(
    Beinart Art,
    string Name,
    Kartenpunkt Von,
    Kartenpunkt Nach,
    double SollhoeheFuss,
    bool Vorbereitung = false)
{
    /// <summary>
    /// The length is the straight distance between Von and Nach, the same in either direction.
    /// </summary>
    public double LaengeNm => new Kartenpunkt(
        Nach.OstNm - Von.OstNm, Nach.NordNm - Von.NordNm).AbstandNm;
}

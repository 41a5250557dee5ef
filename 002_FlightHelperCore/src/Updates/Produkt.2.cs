namespace FlightHelper.Core.Updates;

/// <summary>
/// Adressen des Produkts.
/// </summary>
public static class Produkt
{
	/// <summary>Wo die aktuelle Version steht.</summary>
	public const string VersionUrl = "https://briletia.me/msfs24/version.json";

	/// <summary>Seite des Produkts.</summary>
	public const string Seite = "https://briletia.me/msfs24/";
}

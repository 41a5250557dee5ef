/*
 * VersionUrl is a compile-time constant formed by appending a file name to Seite.
 */
namespace FlightHelper.Core.Updates;

/// <summary>Produktseite und Versionsabfrage.</summary>
public static class Produkt
{
    public const string Seite = "https://briletia.example/msfs24/";

    public const string VersionUrl = Seite + "version.json";
}

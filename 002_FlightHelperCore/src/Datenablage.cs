/*
 * The app's data folder (%APPDATA%\MSFS24FlightHelper): settings, licence, error log, language choice.
 * The environment variable FLIGHTHELPER_DATENABLAGE points it elsewhere (tests and tries use their own folder);
 * then the flight plan is read from that folder too.
 */
namespace FlightHelper.Core;

public static class Datenablage
{
    public const string Umgebungsvariable = "FLIGHTHELPER_DATENABLAGE";

    private static string? Umbiegung => Environment.GetEnvironmentVariable(Umgebungsvariable) is { Length: > 0 } ordner ? ordner : null;

    public static bool Umgebogen => Umbiegung != null;

    public static string Ordner => Umbiegung ?? Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MSFS24FlightHelper");

    public static string Datei(string name) => Path.Combine(Ordner, name);
}

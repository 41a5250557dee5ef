/*
 * Turns each flight phase into a name in the user's language (ChecklistOrigin and FlightPhase
 * have their own files).
 */
namespace FlightHelper.Core.Model;

public static class FlightPhaseNames
{
    /// <summary>
    /// Each German phase name goes through Sprache.T, so the result follows the user's language.
    /// Unknown, and any value not listed, gives a plain dash that is not translated.
    /// </summary>
    public static string Anzeigename(this FlightPhase phase) => phase switch
    {
        FlightPhase.Preflight => Sprachen.Sprache.T("Vorflug"),
        FlightPhase.AfterStart => Sprachen.Sprache.T("Nach dem Anlassen"),
        FlightPhase.Taxi => Sprachen.Sprache.T("Rollen"),
        FlightPhase.Takeoff => Sprachen.Sprache.T("Start"),
        FlightPhase.Climb => Sprachen.Sprache.T("Steigflug"),
        FlightPhase.Cruise => Sprachen.Sprache.T("Reiseflug"),
        FlightPhase.Descent => Sprachen.Sprache.T("Sinkflug"),
        FlightPhase.Approach => Sprachen.Sprache.T("Anflug"),
        FlightPhase.Landing => Sprachen.Sprache.T("Landung"),
        FlightPhase.Shutdown => Sprachen.Sprache.T("Abstellen"),
        _ => "—",
    };
}

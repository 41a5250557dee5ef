/*
 * Defines where a checklist came from and the flight phases that checklists cover. An extension
 * method turns each phase into a name in the user's language.
 */
namespace FlightHelper.Core.Model;

/// <summary>
/// Woher eine <see cref="Checklist"/> stammt.
/// </summary>
public enum ChecklistOrigin
{
    /// <summary>Aus einer Datei geladen.</summary>
    FromFile,

    /// <summary>Generisch konstruierte Checkliste – kein passender Eintrag gefunden.</summary>
    Generated,
}

/// <summary>
/// Flugphasen für Checklisten.
/// </summary>
public enum FlightPhase
{
    Preflight,
    AfterStart,
    Taxi,
    Takeoff,
    Climb,
    Cruise,
    Descent,
    Approach,
    Landing,
    Shutdown,
    Unknown,
}

public static class FlightPhaseNames
{
    /// <summary>
    /// Each German phase name goes through Sprache.T, so the result follows the user's language.
    /// Unknown, and any value not listed, gives a plain dash that is not translated.
    /// </summary>
    public static string ToGerman(this FlightPhase phase) => phase switch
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

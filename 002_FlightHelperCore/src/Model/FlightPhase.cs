/*
 * Eleven flight phases listed from Preflight to Shutdown, with Unknown as the zero default.
 */
namespace FlightHelper.Core.Model;

/// <summary>In welcher Flugphase das Flugzeug gerade ist.</summary>
public enum FlightPhase
{
    Unknown,
    Preflight,
    AfterStart,
    Taxi,
    Takeoff,
    Climb,
    Cruise,
    Descent,
    Approach,
    Landing,
    Shutdown
}

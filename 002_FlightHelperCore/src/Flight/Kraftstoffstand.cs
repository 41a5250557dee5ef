/*
 * Four tank states, with Unbekannt as the zero default.
 */
namespace FlightHelper.Core.Flight;

/// <summary>Wie es mit dem Tank aussieht.</summary>
public enum Kraftstoffstand
{
    Unbekannt,
    Genug,
    Knapp,
    Reserve
}

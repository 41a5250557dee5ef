/*
 * Three lamp states, with Dunkel as the zero default.
 */
namespace FlightHelper.Core.Flight;

/// <summary>Was eine Leuchte zeigt.</summary>
public enum Lampenfarbe
{
    Dunkel,
    Gruen,
    Bernstein
}

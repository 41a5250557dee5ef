/*
 * The three trim axes, with Hoehe as the zero default.
 */
namespace FlightHelper.Core.Flight;

/// <summary>Eine der drei Trimmachsen.</summary>
public enum Trimmachse
{
    Hoehe,
    Quer,
    Seite
}

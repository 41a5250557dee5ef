/*
 * Six kinds of aircraft, with Kolben as the zero default.
 */
namespace FlightHelper.Core.Checklists;

/// <summary>Art des Luftfahrzeugs.</summary>
public enum Flugzeugart
{
    Kolben,
    Turboprop,
    Jet,
    Helikopter,
    Ballon,
    Segelflugzeug
}

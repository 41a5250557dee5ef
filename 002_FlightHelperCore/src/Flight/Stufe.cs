/*
 * Three urgency levels, with Ruhig as the zero default.
 */
namespace FlightHelper.Core.Flight;

/// <summary>Wie dringend eine Meldung ist — die Farbe der Leiste.</summary>
public enum Stufe
{
    Ruhig,
    Achtung,
    Warnung
}

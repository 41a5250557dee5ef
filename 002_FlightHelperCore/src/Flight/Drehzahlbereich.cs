/*
 * Five engine speed bands, with Unbekannt as the zero default.
 */
namespace FlightHelper.Core.Flight;

/// <summary>In welchem Drehzahlbereich das Triebwerk steht.</summary>
public enum Drehzahlbereich
{
    Unbekannt,
    Unterhalb,
    Gruen,
    Gelb,
    Rot
}

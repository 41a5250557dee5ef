/*
 * Engine gauge scales; Drehzahl is the zero default and Keine comes last.
 */
namespace FlightHelper.Core.Flight;

/// <summary>Welche Skala am Triebwerk steht.</summary>
public enum Triebwerksskala
{
    Drehzahl,
    Fanstufe,
    Keine
}

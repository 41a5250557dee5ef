/*
 * The four layout choices, each given a name and hint in Kachelordnung.Alle.
 */
namespace FlightHelper.Core.Ansichten;

/// <summary>Wie die Kacheln auf dem Schirm angeordnet werden.</summary>
public enum Anordnung
{
    Aufgabenbloecke,
    Instrumentenbrett,
    Lesezonen,
    AblesenBedienen
}

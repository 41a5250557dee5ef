/*
 * Hat switch positions numbered 0 to 4, so the default value is Keine.
 */
namespace FlightHelper.Core.Input;

/// <summary>Stellung eines Hutschalters.</summary>
public enum Hutrichtung
{
    Keine = 0,
    Oben = 1,
    Rechts = 2,
    Unten = 3,
    Links = 4
}

/*
 * Five approach legs, with Ueberflug as the zero default.
 */
namespace FlightHelper.Core.Nav;

/// <summary>Auf welchem Teil des Anflugs der Flieger gerade ist.</summary>
public enum Beinart
{
    Ueberflug,
    Schleife,
    Gegenanflug,
    Queranflug,
    Endanflug
}

/*
 * The four areas that tiles are grouped into.
 */
namespace FlightHelper.Core.Ansichten;

/// <summary>Bereich zusammengehöriger Kacheln.</summary>
public enum Kachelbereich
{
	Fliegen,
	Systeme,
	Cockpit,
	Navigation,
}

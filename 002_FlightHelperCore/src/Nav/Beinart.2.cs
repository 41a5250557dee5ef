/*
 * Kinds of route leg, from overflight and loop to final approach.
 */
namespace FlightHelper.Core.Nav;

/// <summary>Art eines Streckenabschnitts.</summary>
public enum Beinart
{
	Ueberflug,
	Schleife,
	Gegenanflug,
	Queranflug,
	Endanflug,
}

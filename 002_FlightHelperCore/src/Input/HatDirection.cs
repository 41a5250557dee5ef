/*
 * Hat switch directions, with Keine first, and modifier key bit flags.
 */
namespace FlightHelper.Core.Input;

/// <summary>Richtung des Hutschalters.</summary>
public enum Hutrichtung
{
	Keine,
	Oben,
	Rechts,
	Unten,
	Links,
}

/// <summary>Markierungen der Zusatztasten.</summary>
public static class Zusatztasten
{
	/// <summary>
	/// Each flag is its own bit, so flags combine with OR; Alt|Strg is 0x0003.
	/// </summary>
	public const uint Alt = 0x0001;
	public const uint Strg = 0x0002;
	public const uint Umschalt = 0x0004;
	public const uint Windows = 0x0008;
}

namespace FlightHelper.Core.Flight;

/// <summary>
/// Wie weit ein Wert vom Toleranzbereich abweicht.
/// </summary>
public enum Stufe
{
	/// <summary>Ruhig. Alles im Toleranzbereich.</summary>
	Ruhig,

	/// <summary>Leicht außerhalb.</summary>
	Achtung,

	/// <summary>Deutlich außerhalb.</summary>
	Warnung,
}

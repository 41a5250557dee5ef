namespace FlightHelper.Core.Flight;

/// <summary>Stufen des Kraftstoffvorrats.</summary>
public enum Kraftstoffstand
{
	/// <summary>Keine Bestandszahl geliefert.</summary>
	Unbekannt,

	/// <summary>Ausreichend für den Flug.</summary>
	Genug,

	/// <summary>Knapp. Auf das Ziel achten.</summary>
	Knapp,

	/// <summary>Schon in Reserve.</summary>
	Reserve,
}

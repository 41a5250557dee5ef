namespace FlightHelper.Core.Flight;

/// <summary>Farben der Lampen im Schalterfeld.</summary>
public enum Lampenfarbe
{
	/// <summary>Aus.</summary>
	Dunkel,

	/// <summary>Soll an.</summary>
	Gruen,

	/// <summary>Soll aus, noch an.</summary>
	Bernstein,
}

namespace FlightHelper.Core.Flight;

/// <summary>Trimmachsen.</summary>
public enum Trimmachse
{
	/// <summary>Höhentrimm.</summary>
	Hoehe,

	/// <summary>Querachsentrimm.</summary>
	Quer,

	/// <summary>Seitentrimm.</summary>
	Seite,
}

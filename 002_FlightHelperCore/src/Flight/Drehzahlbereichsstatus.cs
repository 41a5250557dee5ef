using FlightHelper.Core.Input;

namespace FlightHelper.Core.Flight;

/// <summary>Wo die Triebwerksdrehzahl auf der Skala steht.</summary>
public enum Drehzahlbereich
{
	/// <summary>Nicht auswertbar.</summary>
	Unbekannt,

	/// <summary>Unterhalb der Skala.</summary>
	Unterhalb,

	/// <summary>Innerhalb des Sollbandes.</summary>
	Gruen,

	/// <summary>Abweichung.</summary>
	Gelb,

	/// <summary>Grenzwert überschritten.</summary>
	Rot,
}

/// <summary>Welche Drehzahlskala ein Triebwerk zeigt.</summary>
public enum Triebwerksskala
{
	/// <summary>Drehzahl.</summary>
	Drehzahl,

	/// <summary>Drehzahl der Fanstufe.</summary>
	Fanstufe,

	/// <summary>Keine Skala.</summary>
	Keine,
}

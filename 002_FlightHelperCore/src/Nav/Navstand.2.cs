/*
 * States of a navigation aid, from none fitted to signal received.
 */
namespace FlightHelper.Core.Nav;

/// <summary>Stand der Navigationshilfe.</summary>
public enum Navstand
{
	KeineHilfe,
	NichtEingestellt,
	AufStandby,
	AufNav2,
	OhneEmpfang,
	Empfangen,
}

/*
 * Six navigation receiver states, with KeineHilfe as the zero default.
 */
namespace FlightHelper.Core.Nav;

/// <summary>Was das Navigationsgerät gerade liefert.</summary>
public enum Navstand
{
    KeineHilfe,
    NichtEingestellt,
    AufStandby,
    AufNav2,
    OhneEmpfang,
    Empfangen
}

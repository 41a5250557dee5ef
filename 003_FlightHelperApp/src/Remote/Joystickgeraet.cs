/*
 * A device that a scan found; Beschreibung shows its name and button count and adds "+ Hut" when
 * the device reports a POV hat.
 */
using FlightHelper.Core.Sprachen;

namespace FlightHelper.App.Remote;

/// <summary>Ein erkanntes Joystickgerät.</summary>
public sealed record Joystickgeraet(int WindowsId, string Kennung, string Name, int Knoepfe, bool HatHut)
{
    public string Beschreibung => HatHut
        ? Sprache.T("{0}: {1} Knöpfe + Hut", Name, Knoepfe)
        : Sprache.T("{0}: {1} Knöpfe", Name, Knoepfe);
}

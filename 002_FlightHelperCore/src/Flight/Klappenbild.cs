using FlightHelper.Core.Model;
using FlightHelper.Core.Sprachen;

namespace FlightHelper.Core.Flight;

/// <summary>
/// Die Klappen, wie die Stufenschale sie zeichnet: so viele Rasten, wie das Muster hat, die
/// gesetzte Stufe (0 = eingefahren) und der Text darunter.
/// </summary>
public sealed record Klappenbild(bool Vorhanden, int Rasten, int Stufe, string Text)
{
    public bool Eingefahren => Stufe == 0;

    public bool Voll => Vorhanden && Stufe == Rasten - 1;

    /// <summary>
    /// Der Simulator zählt die Hebelstellungen ohne die eingefahrene: drei Stellungen sind vier
    /// Rasten, Stufe 0 bis 3.
    /// </summary>
    public static Klappenbild Bestimmen(AircraftState s)
    {
        if (s.FlapsNumHandlePositions <= 0)
        {
            return new Klappenbild(false, 0, 0, Sprache.T("Dieses Muster hat keine Klappen."));
        }
        var rasten = s.FlapsNumHandlePositions + 1;
        var stufe = Math.Clamp(s.FlapsHandleIndex, 0, rasten - 1);
        var text = stufe == 0 ? Sprache.T("eingefahren")
            : stufe == rasten - 1 ? Sprache.T("voll ausgefahren")
            : Sprache.T("Stufe {0} von {1}", stufe, rasten - 1);
        return new Klappenbild(true, rasten, stufe, text);
    }
}

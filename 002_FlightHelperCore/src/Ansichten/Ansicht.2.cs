using FlightHelper.Core.Model;

namespace FlightHelper.Core.Ansichten;

/// <summary>
/// Eine Ansicht: welche Kacheln sichtbar sind. <c>Phasen</c> sagt, zu welchen Flugphasen
/// sie passt.
/// </summary>
public sealed record Ansicht
{
    public string Name { get; init; } = "";
    public bool Mitgeliefert { get; init; }
    public List<Kachelart>? Sichtbar { get; init; }
    public List<FlightPhase>? Phasen { get; init; }
}

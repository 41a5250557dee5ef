namespace FlightHelper.Core.Ansichten;

public sealed partial class Ansichtenverwaltung
{
    /// <summary>Alle Kachelarten, die die Kachelliste kennt.</summary>
    public IReadOnlyList<Kachelart> BekannteKacheln => [.. Kachelliste.Alle.Select(k => k.Art)];
}

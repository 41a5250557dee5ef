/*
 * Describes one indicator lamp by short name, text and colour.
 */
namespace FlightHelper.Core.Flight;

public sealed record Lampe(string Kurz, string Klartext, Lampenfarbe Farbe)
{
    /// <summary>
    /// Lit whenever the colour is anything but Dunkel.
    /// </summary>
    public bool An => Farbe != Lampenfarbe.Dunkel;
}

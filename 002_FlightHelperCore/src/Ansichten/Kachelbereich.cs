/*
 * The four areas that tiles are filtered by in Kachelliste.ImBereich.
 */
namespace FlightHelper.Core.Ansichten;

/// <summary>Zu welchem Bereich eine Kachel gehört.</summary>
public enum Kachelbereich
{
    Fliegen,
    Systeme,
    Cockpit,
    Navigation
}

using System.Collections.Generic;

namespace FlightHelper.Core.Ansichten;

/// <summary>Eine benannte Spalte von Kacheln in einem geschachtelten Schirm.</summary>
/// <param name="Titel">Überschrift, leer = keine.</param>
/// <param name="Kacheln">Was darunter steht, von oben nach unten.</param>
/// <param name="Breite">Pixel; 0 = der Rest.</param>
public sealed record Kachelgruppe(
    string Titel,
    IReadOnlyList<Kachelart> Kacheln,
    double Breite = 0);

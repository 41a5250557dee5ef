using FlightHelper.Core.Model;

namespace FlightHelper.Core.Nav;

/// <summary>
/// Der bis zur Landung ausgearbeitete Anflugplan — Gegenanflug und alles dahinter, mit den Schleifen vor dem
/// Gegenanflug, wenn man noch zu hoch ist.
/// </summary>
/// <param name="Piste">Die Landebahn, auf die zugeflogen wird.</param>
/// <param name="LanderichtungWahr">Landerichtung in wahrer Richtung.</param>
/// <param name="Schwelle">Ihr Anfang.</param>
/// <param name="Pistenende">Ihr Ende.</param>
/// <param name="Beine">Die Bögen, von der Schleife (falls nötig) bis zur Landung.</param>
/// <param name="Schleifen">Wie viele Schleifen eingeplant sind — so viele von den Bögen sind Schleife.</param>
/// <param name="PlatzhoeheFuss">Höhe des Platzes.</param>
/// <param name="Hinweis">Was der Pilot tun soll: eine Schleife einplanen, oder die Platzrunde beachten.</param>
/// <param name="LinkePlatzrunde">Ob die Platzrunde links herum geflogen wird.</param>
public sealed record Anflugplan(
    string Piste,
    double LanderichtungWahr,
    Kartenpunkt Schwelle,
    Kartenpunkt Pistenende,
    IReadOnlyList<Anflugbein> Beine,
    int Schleifen,
    double PlatzhoeheFuss,
    string Hinweis,
    bool LinkePlatzrunde = true);

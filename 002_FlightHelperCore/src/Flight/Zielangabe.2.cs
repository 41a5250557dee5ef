namespace FlightHelper.Core.Flight;

/// <summary>
/// Platzhöhe und Entfernung eines eingelesenen Ziels.
/// </summary>
/// <param name="PlatzhoeheFuss">Die Platzhöhe in Fuß.</param>
/// <param name="EntfernungNm">Die Entfernung in Seemeilen.</param>
public readonly record struct Zielangabe(
    double PlatzhoeheFuss,
    double EntfernungNm);

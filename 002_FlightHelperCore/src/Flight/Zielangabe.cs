namespace FlightHelper.Core.Flight;

/// <summary>
/// Das Ziel einer Ansage. <see cref="PlatzhoeheFuss"/> ist die Höhe des Platzes über dem Meeresspiegel,
/// <see cref="EntfernungNm"/> die Entfernung in Seemeilen.
/// </summary>
public readonly record struct Zielangabe(double PlatzhoeheFuss, double EntfernungNm);

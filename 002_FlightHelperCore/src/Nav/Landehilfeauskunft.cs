namespace FlightHelper.Core.Nav;

/// <summary>
/// Eine Angabe der Landehilfe für die Anflugkarte: der Wert, ein Hinweis, woher die Zahl stammt, der zugehörige <see cref="Navstand"/> und, falls vorhanden, die Navigationsfrequenz.
/// </summary>
public sealed record Landehilfeauskunft(string Wert, string Hinweis, Navstand Stand, double? NavFrequenz);

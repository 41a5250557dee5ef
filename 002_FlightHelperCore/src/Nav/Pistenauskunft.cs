namespace FlightHelper.Core.Nav;

/// <summary>
/// Eine Entfernung, eine Richtung oder ein Zeitrahmen der Anflugkarte: ein lesbarer Wert plus ein Hinweis, woher er stammt.
/// </summary>
public sealed record Pistenauskunft(string Wert, string Hinweis);

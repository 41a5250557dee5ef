namespace FlightHelper.Core.Flight;

/// <summary>Ein Prüfergebnis: Stufe, eine kurze Zeile und ein erklärender Hinweis.</summary>
public sealed record Befund(Stufe Stufe, string Kurzfassung, string Hinweis);

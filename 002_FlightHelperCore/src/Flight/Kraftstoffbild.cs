using System.Globalization;
using FlightHelper.Core.Model;
using FlightHelper.Core.Sprachen;

namespace FlightHelper.Core.Flight;

/// <summary>
/// Der Tank, wie die Tankuhr ihn zeichnet: der Anteil am Fassungsvermögen (null, wenn der
/// Simulator es nicht nennt), die Menge, der Verbrauch, wie lange und wie weit es reicht.
/// </summary>
public sealed record Kraftstoffbild(Kraftstoffstand Stand, double? Anteil, string Menge, string Verbrauch,
    string Restzeit, string Strecke, string Hinweis)
{
    /// <summary>Unter dieser Flugzeit ist nur noch die Reserve im Tank.</summary>
    public static readonly TimeSpan Reservezeit = TimeSpan.FromMinutes(30);

    /// <summary>Unter dieser Flugzeit wird es knapp.</summary>
    public static readonly TimeSpan Knappzeit = TimeSpan.FromMinutes(60);

    /// <summary>Ohne Verbrauch (Triebwerk aus) zählt der Anteil: unter einem Sechstel Reserve,
    /// unter einem Viertel knapp.</summary>
    public static Kraftstoffbild Bestimmen(AircraftState s)
    {
        var menge = Math.Max(0, s.FuelTotalGallons);
        double? anteil = s.FuelCapacityGallons > 0 ? Math.Clamp(menge / s.FuelCapacityGallons, 0, 1) : null;
        TimeSpan? reicht = s.FuelFlowGph > 0 ? TimeSpan.FromHours(menge / s.FuelFlowGph) : null;

        var stand = reicht is TimeSpan zeit
            ? zeit < Reservezeit ? Kraftstoffstand.Reserve : zeit < Knappzeit ? Kraftstoffstand.Knapp : Kraftstoffstand.Genug
            : anteil is double a
                ? a < 1.0 / 6 ? Kraftstoffstand.Reserve : a < 0.25 ? Kraftstoffstand.Knapp : Kraftstoffstand.Genug
                : Kraftstoffstand.Unbekannt;

        // The range needs a ground speed of flight; rolling on the ground gives none.
        var strecke = reicht is TimeSpan dauer && s.GroundSpeedKnots >= 30
            ? Sprache.T("{0} NM", (dauer.TotalHours * s.GroundSpeedKnots).ToString("N0", Kultur))
            : string.Empty;

        var hinweis = stand switch
        {
            Kraftstoffstand.Reserve => Sprache.T("Reserve — nächsten Platz anfliegen"),
            Kraftstoffstand.Knapp => Sprache.T("knapp — Tankstopp einplanen"),
            Kraftstoffstand.Genug => reicht is null ? Sprache.T("kein Verbrauch") : Sprache.T("reicht"),
            _ => Sprache.T("keine Tankangabe"),
        };

        return new Kraftstoffbild(stand, anteil,
            Sprache.T("{0} gal", menge.ToString("N1", Kultur)),
            Sprache.T("{0} gal/h", Math.Max(0, s.FuelFlowGph).ToString("N1", Kultur)),
            reicht is TimeSpan r ? Sprache.T("{0}:{1:00} h", (int)r.TotalHours, r.Minutes) : "—",
            strecke, hinweis);
    }

    private static CultureInfo Kultur => Sprache.Kultur;
}

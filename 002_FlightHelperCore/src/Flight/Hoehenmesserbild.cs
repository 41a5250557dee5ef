using System.Globalization;
using FlightHelper.Core.Model;
using FlightHelper.Core.Sprachen;

namespace FlightHelper.Core.Flight;

/// <summary>
/// Der Höhenmesser, wie das Rundinstrument ihn zeichnet: der Zeiger mit einem Umlauf je
/// 1000 Fuß, Fuß und Meter im Ablesefenster und das Steigratenband daneben.
/// </summary>
/// <param name="Zeigeranteil">Stellung des Zeigers auf dem Umlauf, 0 bis 1.</param>
/// <param name="Steigrateanteil">Ausschlag des Bandes, −1 bis 1; der halbe Ausschlag sind
/// <see cref="Bandende"/>/2 ft/min.</param>
public sealed record Hoehenmesserbild(double Zeigeranteil, string Hoehentext, string Metertext,
    bool HaeltHoehe, double Steigrateanteil, string Steigratentext, string Bewegungstext)
{
    /// <summary>Die Steigrate am Ende des Bandes, in ft/min.</summary>
    public const double Bandende = 2000;

    /// <summary>Darunter gilt die Höhe als gehalten, in ft/min.</summary>
    public const double Haltegrenze = 100;

    public static Hoehenmesserbild Bestimmen(AircraftState s)
    {
        var hoehe = s.AltitudeIndicatedFeet;
        var umlauf = hoehe % 1000 / 1000;
        var rate = Math.Round(s.VerticalSpeedFpm / 10) * 10;
        var haelt = Math.Abs(s.VerticalSpeedFpm) < Haltegrenze;
        return new Hoehenmesserbild(
            umlauf < 0 ? umlauf + 1 : umlauf,
            Math.Round(hoehe).ToString("N0", Kultur),
            Hoehenangabe.Meter(hoehe).ToString("N0", Kultur) + " m",
            haelt,
            Math.Clamp(s.VerticalSpeedFpm / Bandende, -1, 1),
            (rate > 0 ? "+" : "") + rate.ToString("N0", Kultur) + " ft/min",
            haelt ? Sprache.T("hält die Höhe") : rate > 0 ? Sprache.T("steigt") : Sprache.T("sinkt"));
    }

    private static CultureInfo Kultur => Sprache.Kultur;
}

using System.Globalization;
using FlightHelper.Core.Model;

namespace FlightHelper.Core.Nav;

/// <summary>
/// Windbild: der Wind auf einen Blick – aus welcher Richtung, wie stark, als Längswind von
/// vorn/hinten und als Seitenwind von links/rechts, relativ zum wahren Steuerkurs.
/// </summary>
public readonly record struct Windbild(
    double RichtungWahr,
    double Knoten,
    double RelativGrad,
    double GegenwindKnoten,
    double SeitenwindKnoten,
    bool VonLinks)
{
    private static readonly CultureInfo De = CultureInfo.GetCultureInfo("de-DE");

    /// <summary>Unter dieser Stärke (kt) gilt der Wind als Windstille.</summary>
    public const double Windstillegrenze = 1;

    /// <summary>Wind ist (faktisch) keiner.</summary>
    public bool Windstille => Knoten < Windstillegrenze;

    /// <summary>Woher – „180°" (wahr). Bei Windstille ein „—".</summary>
    public string Richtungstext => Windstille
        ? "—"
        : Math.Round(RichtungWahr).ToString("000", De) + "°";

    /// <summary>Wie stark – ganze Knoten. Bei Windstille „0".</summary>
    public string Knotentext => Windstille ? "0" : Math.Round(Knoten).ToString("N0", De);

    /// <summary>
    /// Der Wind als Längswind und Seitenwind: „5 kt Gegenwind · 3 kt von rechts".
    /// Bei Windstille „Windstille".
    /// </summary>
    public string Kurztext
    {
        get
        {
            if (Windstille)
                return "Windstille";

            var lang = Math.Abs(GegenwindKnoten) < 0.5
                ? "kein Längswind"
                : Math.Abs(GegenwindKnoten).ToString("N0", De) + " kt "
                  + (GegenwindKnoten >= 0 ? "Gegenwind" : "Rückenwind");
            var quer = SeitenwindKnoten < 0.5
                ? "kein Seitenwind"
                : SeitenwindKnoten.ToString("N0", De) + " kt von " + (VonLinks ? "links" : "rechts");
            return lang + " · " + quer;
        }
    }

    /// <summary>
    /// Der Wind in einem Satz:
    /// „aus 180° · 5 kt Gegenwind · 3 kt von rechts" / „Windstille".
    /// </summary>
    public string Klartext =>
        Windstille ? "Windstille" : "aus " + Richtungstext + " · " + Kurztext;

    /// <summary>Woher der Wind relativ zum Kurs kommt, in Achtelschritten (vorn, rechts vorn, …).</summary>
    public string AusRichtung
    {
        get
        {
            if (Windstille) return "Windstille";
            return (Math.Round(RelativGrad / 45d) % 8) switch
            {
                0 => "von vorn",
                1 => "von rechts vorn",
                2 => "von rechts",
                3 => "von rechts hinten",
                4 => "von hinten",
                5 => "von links hinten",
                6 => "von links",
                _ => "von links vorn",
            };
        }
    }

    public static Windbild Bestimmen(AircraftState s)
    {
        var wc = WindComponents.Calculate(s.HeadingTrueDegrees, s.WindDirectionDegrees, s.WindSpeedKnots);
        return new Windbild(
            Landekurs.Normalisieren(s.WindDirectionDegrees),
            Math.Max(0, s.WindSpeedKnots),
            Landekurs.Normalisieren(s.WindDirectionDegrees - s.HeadingTrueDegrees),
            wc.HeadwindKnots,
            wc.CrosswindKnots,
            wc.FromLeft);
    }
}

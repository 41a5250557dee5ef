#nullable enable

using System.Text.RegularExpressions;

namespace FlightHelper.Core.Speech;

/// <summary>
/// Umschrift englischer Sprechgruppen fuer eine deutsche Sprachausgabe.
///
/// Ersetzt werden nur die Woerter der Tabelle, als ganze Woerter und ohne Ruecksicht auf
/// Gross- und Kleinschreibung; laengere Eintraege gehen vor kuerzeren.
/// </summary>
public static class Aussprache
{
    private static readonly (string Englisch, string Deutsch)[] Tabelle =
    [
        // Flugfunkstellen
        ("tower", "Tauer"), ("ground", "Graund"),
        ("approach", "Äpprohtsch"), ("departure", "Diparttscher"),
        ("center", "Senter"), ("centre", "Senter"),
        ("traffic", "Träffik"), ("unicom", "Juhnikomm"),
        ("squawk", "Skwohk"), ("standby", "Ständbei"),

        // Bedienbegriffe
        ("runway", "Rannwej"), ("taxiway", "Taxiwej"),
        ("clearance", "Klierens"), ("delivery", "Diliweri"),
        ("throttle", "Throttl"), ("mixture", "Mixtscher"),
        ("flaps", "Fläpps"), ("gear", "Gier"),
        ("brakes", "Brejks"), ("brake", "Brejk"),
        ("switch", "Switsch"), ("gust lock", "Gast Lock"),
        ("cutoff", "Katoff"), ("speedbrake", "Spiedbrejk"),
        ("yaw damper", "Jaa Dämper"), ("circuit breaker", "Sörkit Brejker"),

        // Anlage, Strom, Licht
        ("fuel", "Fjuhl"), ("power", "Pauer"),
        ("external", "Ikstörnl"), ("pressure", "Preschr"),
        ("quantity", "Kwontiti"), ("pump", "Pamp"),
        ("light", "Leit"), ("lights", "Leits"),
        ("beacon", "Bieken"), ("strobe", "Stroub"),
        ("bleed", "Blied"), ("ice protection", "Ais Protekschn"),
        ("anti-ice", "Änti Ais"),

        // Kabine und Briefing
        ("seat belt", "Siet Belt"), ("seat belts", "Siet Belts"),
        ("wheel chocks", "Wiel Tschoks"),

        // Anzeigen und Steuerbefehle
        ("altitude", "Ältitjuhd"), ("airspeed", "Ärspied"),
        ("heading", "Hedding"), ("cabin", "Käbin"),
        ("door", "Dohr"), ("engine", "Endschin"),
        ("go around", "Gou Äraund"),
    ];

    private static readonly (Regex Muster, string Ersatz)[] Regeln =
        [.. Tabelle.OrderByDescending(e => e.Englisch.Length)
                   .Select(e => (
                       new Regex(@"\b" + Regex.Escape(e.Englisch) + @"\b",
                                 RegexOptions.IgnoreCase | RegexOptions.Compiled),
                       e.Deutsch))];

    /// <summary>
    /// Macht die Sprechgruppe fuer die deutsche Stimme aussprechbar. Leerer Text bleibt unveraendert.
    /// </summary>
    public static string FuerDeutscheStimme(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return text;
        foreach (var (muster, ersatz) in Regeln) text = muster.Replace(text, ersatz);
        return text;
    }
}

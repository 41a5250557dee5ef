/*
 * Rewrites English aviation words in a text so that a German voice reads them closer to English.
 * At type initialization the readable table of word and spelling pairs becomes compiled,
 * case-insensitive whole-word regular expressions, ordered longest word first. Each call runs the
 * text through all of them in that order.
 */
using System.Text.RegularExpressions;

namespace FlightHelper.Core.Speech;

/// <summary>
/// Schreibt englische Fremdwörter so, dass eine deutsche Windows-Stimme sie
/// einigermaßen aushalten kann.
///
/// Fertige Funk- und Checklistensätze enthalten englische Wörter wie „Tower"
/// oder „Runway". Eine deutsche Stimme liest sie nach deutschen Regeln. Solche
/// Wörter werden hier in eine deutsch gelesene Form umgeschrieben.
/// </summary>
public static class Aussprache
{
    /// <summary>Ersetzt die bekannten Wörter; alles andere bleibt unberührt.</summary>
    public static string FuerDeutscheStimme(string text)
    {
        // Null, empty or whitespace-only text comes back unchanged and never reaches the rules.
        if (string.IsNullOrWhiteSpace(text))
        {
            return text;
        }

        // The rules run one after another on text that is already rewritten, so a later, shorter
        // rule also sees the spellings produced by earlier ones.
        foreach (var (muster, ersatz) in Regeln)
        {
            // With IgnoreCase, "Tower", "TOWER" and "tower" all match, and each becomes the table
            // spelling exactly as written, whatever its original case.
            text = muster.Replace(text, ersatz);
        }
        return text;
    }

    // Längere Fassungen werden zuerst ersetzt. Die Wortgrenzen sorgen dafür,
    // dass nur ganze Wörter getroffen werden.
    private static readonly (string Wort, string Aussprache)[] Tabelle =
    {
        ("tower", "Tauer"),
        ("ground", "Graund"),
        ("approach", "Äpprohtsch"),
        ("departure", "Diparttscher"),
        ("center", "Senter"),
        ("centre", "Senter"),
        ("traffic", "Träffik"),
        ("unicom", "Juhnikomm"),
        ("squawk", "Skwohk"),
        ("standby", "Ständbei"),
        ("runway", "Rannwej"),
        ("taxiway", "Taxiwej"),
        ("clearance", "Klierens"),
        ("delivery", "Diliweri"),

        ("throttle", "Throttl"),
        ("mixture", "Mixtscher"),
        ("flaps", "Fläpps"),
        ("gear", "Gier"),
        ("brakes", "Brejks"),
        ("brake", "Brejk"),
        ("switch", "Switsch"),
        ("gust lock", "Gast Lock"),
        ("cutoff", "Katoff"),
        ("speedbrake", "Spiedbrejk"),
        ("yaw damper", "Jaa Dämper"),
        ("circuit breaker", "Sörkit Brejker"),
        ("fuel", "Fjuhl"),
        ("power", "Pauer"),
        ("external", "Ikstörnl"),
        ("pressure", "Preschr"),
        ("quantity", "Kwontiti"),
        ("pump", "Pamp"),
        ("light", "Leit"),
        ("lights", "Leits"),
        ("beacon", "Bieken"),
        ("strobe", "Stroub"),
        ("bleed", "Blied"),
        ("ice protection", "Ais Protekschn"),
        ("anti-ice", "Änti Ais"),
        ("seat belt", "Siet Belt"),
        ("seat belts", "Siet Belts"),
        ("wheel chocks", "Wiel Tschoks"),
        ("altitude", "Ältitjuhd"),
        ("airspeed", "Ärspied"),
        ("heading", "Hedding"),
        ("cabin", "Käbin"),
        ("door", "Dohr"),
        ("engine", "Endschin"),
        ("go around", "Gou Äraund"),
    };

    /// <summary>
    /// This initializer reads Tabelle, so it must stay below Tabelle's declaration: static fields
    /// initialize in textual order, and Tabelle would otherwise still be null. OrderByDescending is
    /// stable, so entries of equal length keep their table order, while "lights" is tried before
    /// "light" and "seat belts" before "seat belt". Regex.Escape makes the hyphen and the spaces
    /// match literally.
    /// </summary>
    private static readonly (Regex Muster, string Ersatz)[] Regeln = Tabelle
        .OrderByDescending(e => e.Wort.Length)
        .Select(e => (
            new Regex(@"\b" + Regex.Escape(e.Wort) + @"\b",
                RegexOptions.IgnoreCase | RegexOptions.Compiled),
            e.Aussprache))
        .ToArray();
}

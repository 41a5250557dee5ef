/*
 * Checks that English translations apply only after the choice is saved and loaded. Another test
 * scans the three project source folders for every T(...) call whose first argument is a string
 * literal. For each call it requires an entry in Sprache.Englisch with the same placeholders.
 * Language switches use a temporary data folder set through Datenablage.Umgebungsvariable, and the
 * finally blocks restore German.
 */
using System.Text.RegularExpressions;
using FlightHelper.Core;
using FlightHelper.Core.Sprachen;

namespace FlightHelper.Tests;

public class SpracheEnglischTests
{
    private const string Platzrunde = "Platzrunde {0:0.0#} NM seitlich, {1:N0} ft über Platz";

    /// <summary>Runs the action with English chosen in a temporary data folder, then goes back to German.</summary>
    private static void MitEnglisch(Action aktion)
    {
        var vorher = Environment.GetEnvironmentVariable(Datenablage.Umgebungsvariable);
        var ordner = Directory.CreateTempSubdirectory("sprache").FullName;
        Environment.SetEnvironmentVariable(Datenablage.Umgebungsvariable, ordner);
        try
        {
            Sprache.Speichern("en");
            Sprache.Laden();
            aktion();
        }
        finally
        {
            // German is saved while the variable still points at the temporary folder, so the real
            // data folder is never written; Laden is needed because saving alone does not change
            // the current language.
            Sprache.Speichern("de");
            Sprache.Laden();
            Environment.SetEnvironmentVariable(Datenablage.Umgebungsvariable, vorher);
            Directory.Delete(ordner, true);
        }
    }

    [Fact]
    public void Englisch_uebersetzt_und_formatiert_englisch_Deutsch_bleibt()
    {
        MitEnglisch(() =>
        {
            // English text and English number format: 1200 with N0 becomes "1,200".
            Assert.Equal("Pattern 1.5 NM abeam, 1,200 ft above the field", Sprache.T(Platzrunde, 1.5, 1200));
            Assert.Equal("FLAPS", Sprache.T("KLAPPEN"));
            // A text without an English entry is returned unchanged but still formatted with
            // English culture.
            Assert.Equal("Kein Eintrag 1,234.5", Sprache.T("Kein Eintrag {0:N1}", 1234.5));
        });
        // Back in German, the same call gives "1,5" and "1.200".
        Assert.Equal("Platzrunde 1,5 NM seitlich, 1.200 ft über Platz", Sprache.T(Platzrunde, 1.5, 1200));
    }

    /// <summary>
    /// Matches either a verbatim literal, where "" stands for a quote, or a regular literal with
    /// backslash escapes that cannot span a line.
    /// </summary>
    private const string Literal = @"(?<teil>@""(?:[^""]|"""")*""|""(?:[^""\\\n]|\\.)*"")";

    /// <summary>Sprache.T( or a bare T( whose first argument is a string literal, possibly joined with +.</summary>
    private static readonly Regex Aufruf = new(@"(?:\bSprache\.|(?<![\w.]))T\(\s*" + Literal + @"(?:\s*\+\s*" + Literal + ")*");

    /// <summary>
    /// Matches {n} and {n:format}, for example {0:0.0#}.
    /// </summary>
    private static readonly Regex Platzhalter = new(@"\{\d+(?::[^}]*)?\}");

    /// <summary>
    /// Sorted ordinally so a translation may reorder placeholders: "{1:N0} … {0:0.0#}" and
    /// "{0:0.0#} … {1:N0}" both give "{0:0.0#} {1:N0}".
    /// </summary>
    private static string Platzhalterliste(string text) =>
        string.Join(" ", Platzhalter.Matches(text).Select(m => m.Value).Order(StringComparer.Ordinal));

    [Fact]
    public void Jeder_Text_der_Quellen_hat_einen_englischen_Eintrag_mit_denselben_Platzhaltern()
    {
        // Walks up from the test output folder to the directory that holds FlightHelper.sln.
        var wurzel = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(wurzel.FullName, "FlightHelper.sln"))) wurzel = wurzel.Parent!;

        var fehlend = new SortedSet<string>(StringComparer.Ordinal);
        // Generated files under obj are skipped so that only hand-written sources are scanned.
        foreach (var projekt in new[] { "001_FlightHelperSim", "002_FlightHelperCore", "003_FlightHelperApp" })
        foreach (var datei in Directory.EnumerateFiles(Path.Combine(wurzel.FullName, projekt), "*.cs", SearchOption.AllDirectories)
                     .Where(d => !d.Contains($"{Path.DirectorySeparatorChar}obj{Path.DirectorySeparatorChar}")))
        foreach (Match treffer in Aufruf.Matches(File.ReadAllText(datei)))
        {
            // Joins the parts of a + chain. Verbatim parts lose @" and the closing quote and have
            // their doubled quotes undoubled; regular parts are unescaped.
            var text = string.Concat(treffer.Groups["teil"].Captures.Select(c => c.Value.StartsWith('@')
                ? c.Value[2..^1].Replace("\"\"", "\"")
                : Regex.Unescape(c.Value[1..^1])));
            // Empty literals have nothing to translate.
            if (text.Length == 0) continue;
            if (!Sprache.Englisch.TryGetValue(text, out var englisch) || Platzhalterliste(englisch) != Platzhalterliste(text))
                fehlend.Add($"{Path.GetRelativePath(wurzel.FullName, datei)}: {text}");
        }
        // Collects every mismatch first, so one failure lists all missing or different entries.
        Assert.True(fehlend.Count == 0, "Missing or different placeholders in Englisch.tsv:\n" + string.Join("\n", fehlend));
    }
}

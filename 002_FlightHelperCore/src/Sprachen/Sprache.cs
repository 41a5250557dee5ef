/*
 * The UI language. German source text is the key: T looks it up in the English table when English is
 * chosen, then formats it with Kultur; text without an entry passes through. The choice lives in the data
 * folder and is read at start (the app restarts after a change).
 */
using System.Globalization;

namespace FlightHelper.Core.Sprachen;

public static class Sprache
{
    private const string Dateiname = "sprache.txt";

    internal static readonly Dictionary<string, string> Englisch = Tabelle();

    public static string Aktuell { get; private set; } = "de";

    public static bool IstEnglisch => Aktuell == "en";

    public static CultureInfo Kultur { get; private set; } = CultureInfo.GetCultureInfo("de-DE");

    static Sprache() => Laden();

    /// <summary>Reads the saved choice; the app does this once at start.</summary>
    internal static void Laden()
    {
        string gespeichert = "de";
        try
        {
            var pfad = Datenablage.Datei(Dateiname);
            if (File.Exists(pfad)) gespeichert = File.ReadAllText(pfad);
        }
        catch (IOException) { }
        catch (UnauthorizedAccessException) { }
        Aktuell = Normieren(gespeichert);
        Kultur = CultureInfo.GetCultureInfo(IstEnglisch ? "en-US" : "de-DE");
    }

    /// <summary>The English table shipped as Englisch.tsv: German text, tab, English text; \n is a line break.</summary>
    private static Dictionary<string, string> Tabelle()
    {
        var tabelle = new Dictionary<string, string>(StringComparer.Ordinal);
        using var leser = new StreamReader(typeof(Sprache).Assembly.GetManifestResourceStream("FlightHelper.Core.Sprachen.Englisch.tsv")!);
        while (leser.ReadLine() is { } zeile)
        {
            int tab = zeile.IndexOf('\t');
            if (tab > 0) tabelle[zeile[..tab].Replace("\\n", "\n")] = zeile[(tab + 1)..].Replace("\\n", "\n");
        }
        return tabelle;
    }

    /// <summary>"en", "EN", "en-GB" … → "en"; everything else → "de".</summary>
    public static string Normieren(string sprache) =>
        (sprache ?? "").Trim().StartsWith("en", StringComparison.OrdinalIgnoreCase) ? "en" : "de";

    /// <summary>Persists the choice; it takes effect at the next start. May throw IOException/UnauthorizedAccessException.</summary>
    public static void Speichern(string sprache)
    {
        var pfad = Datenablage.Datei(Dateiname);
        Directory.CreateDirectory(Path.GetDirectoryName(pfad)!);
        File.WriteAllText(pfad, Normieren(sprache));
    }

    public static string T(string text, params object?[] args)
    {
        var vorlage = IstEnglisch && Englisch.TryGetValue(text, out var englisch) ? englisch : text;
        return args.Length == 0 ? vorlage : string.Format(Kultur, vorlage, args);
    }
}

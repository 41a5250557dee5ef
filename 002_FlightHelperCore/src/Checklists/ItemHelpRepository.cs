using System.Xml.Linq;
using FlightHelper.Core.Model;

namespace FlightHelper.Core.Checklists;

/// <summary>
/// Wissensdatenbank für die Punkte aller Checklisten.
/// Dateien liegen unter data/hilfe/*.xml, eine je Flugzeug. Enthält ein Flugzeug zu einem
/// Punkt keinen eigenen Eintrag, greift die Hilfe seiner Flugzeugart, sonst die generische — jede Datei darf
/// also auch nur einen Ausschnitt abdecken (Muster vor Flugzeugart vor Allgemeines).
/// </summary>
public sealed class ItemHelpRepository
{
    private readonly List<ItemHelpSet> _sets = [];
    private readonly List<string> _problems = [];

    public IReadOnlyList<string> Problems => _problems;

    public void Load(string? directory = null)
    {
        _sets.Clear();
        _problems.Clear();
        var dir = directory ?? DefaultDirectory();
        if (!Directory.Exists(dir))
        {
            return;
        }
        foreach (var file in Directory.EnumerateFiles(dir, "*.xml"))
        {
            try
            {
                _sets.Add(Parse(file));
            }
            catch (Exception ex)
            {
                _problems.Add($"{Path.GetFileName(file)}: {ex.Message}");
            }
        }
    }

    public ItemHelp? Find(string aircraftTitle, string label) => Find(aircraftTitle, label, Flugzeugart.Kolben);

    /// <summary>
    /// art ist die getroffene Flugzeugart: generische Hilfen gelten nur für die passende Art,
    /// Hilfen ohne Art immer. Reihenfolge: Muster-Hilfe, Hilfe der Flugzeugart, allgemeine Hilfe.
    /// </summary>
    public ItemHelp? Find(string aircraftTitle, string label, Flugzeugart art)
    {
        if (string.IsNullOrWhiteSpace(label))
        {
            return null;
        }
        var needle = OhneAufzaehlung(label).ToLowerInvariant();
        var title = (aircraftTitle ?? string.Empty).ToLowerInvariant();
        var kennwort = Artbestimmung.Kennwort(art);

        // A) Muster-spezifische Hilfe.
        IEnumerable<ItemHelp> specific = _sets
            .Where(s => !s.IsGeneric && s.TitlePatterns.Any(title.Contains))
            .SelectMany(s => s.Entries);

        // B) Generische Hilfen — erst die der Flugzeugart, dann "alle Flugzeugarten".
        IEnumerable<ItemHelp> gemeinsam = _sets.Where(s => s.IsGeneric && s.Kind == kennwort).SelectMany(s => s.Entries);
        IEnumerable<ItemHelp> allgemein = _sets.Where(s => s.IsGeneric && s.Kind.Length == 0).SelectMany(s => s.Entries);

        return Best(specific, needle) ?? Best(gemeinsam, needle) ?? Best(allgemein, needle);
    }

    /// <summary>
    /// Nummerierung vom Label trennen ("12. Master Switch", "(2) Magnetzündung"). Im Zweifel nichts
    /// abschneiden — nur vor der Stichwortsuche angewandt, Anzeige und Speicherung bleiben unberührt.
    /// </summary>
    public static string OhneAufzaehlung(string label)
    {
        var text = label.Trim().Trim('"');
        var i = 0;
        if (i < text.Length && text[i] == '(')
        {
            var ende = text.IndexOf(')', i);
            if (ende > i && ende <= i + 4)
            {
                i = ende + 1;
            }
        }
        else
        {
            var start = i;
            while (i < text.Length && (char.IsDigit(text[i]) || (char.IsLetter(text[i]) && i - start < 2)))
            {
                i++;
            }
            i = i > start && i < text.Length && text[i] == '.' ? i + 1 : start;
        }
        var rest = text[i..].TrimStart();
        return rest.Length > 0 ? rest : text;
    }

    private static ItemHelp? Best(IEnumerable<ItemHelp> entries, string needle)
        => entries
            .Select(e => (help: e, score: e.MatchLength(needle)))
            .Where(x => x.score > 0)
            .OrderByDescending(x => x.score)
            .Select(x => x.help)
            .FirstOrDefault();

    /// <summary>data/&lt;unterordner&gt;, gesucht vom Programmordner aufwärts (höchstens 8 Ebenen).</summary>
    internal static string DefaultDirectory(string unterordner = "hilfe")
    {
        var dir = AppContext.BaseDirectory;
        for (var i = 0; i < 8 && dir is not null; i++)
        {
            var candidate = Path.Combine(dir, "data", unterordner);
            if (Directory.Exists(candidate))
            {
                return candidate;
            }
            dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
        }
        return Path.Combine(AppContext.BaseDirectory, "data", unterordner);
    }

    private static ItemHelpSet Parse(string file)
    {
        var root = XDocument.Load(file).Root ?? throw new InvalidDataException("Datei ist leer.");
        var patterns = (root.Attribute("match")?.Value ?? string.Empty)
            .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(p => p.ToLowerInvariant())
            .Where(p => p != "*")
            .ToList();
        var entries = root.Elements("Punkt").Select(p => new ItemHelp
        {
            Keywords = (p.Attribute("stichworte")?.Value ?? string.Empty)
                .Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(k => k.ToLowerInvariant())
                .ToList(),
            SwitchName = Text(p, "Schalter"),
            Location = Text(p, "Ort"),
            Operation = Text(p, "Bedienung"),
            Why = Text(p, "Warum"),
        }).Where(e => e.Keywords.Count > 0).ToList();
        return new ItemHelpSet
        {
            AircraftName = root.Attribute("aircraft")?.Value ?? Path.GetFileNameWithoutExtension(file),
            TitlePatterns = patterns,
            Entries = entries,
            Kind = (root.Attribute("art")?.Value ?? string.Empty).Trim().ToLowerInvariant(),
        };
    }

    // Zeilenumbrüche und mehrfache Leerzeichen in der Datei werden zu je einem Leerzeichen.
    private static string Text(XElement parent, string name)
    {
        var value = parent.Element(name)?.Value ?? string.Empty;
        return string.Join(' ', value.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries));
    }
}

/*
 * Loads a checklist XML file into a Checklist whose root element must be named Checklist, in any
 * case. Each Group element with its List and Item children becomes one group, and List elements
 * placed directly under the root are gathered into one extra group named "Checkliste". Item texts
 * are cleaned to single spaces, and items without a label, lists without items and groups without
 * lists are dropped.
 */
using System.Xml.Linq;
using FlightHelper.Core.Model;

namespace FlightHelper.Core.Checklists;

/// <summary>
/// Liest Normal-Checklisten im XML-Format in die Anzeige-Fassung
/// <see cref="Checklist"/>.
/// </summary>
public static class ChecklistXmlParser
{
    /// <summary>
    /// <para>
    /// <paramref name="titlePatterns"/>: eine explizite Liste, auch leer, setzt
    /// die <c>match</c>-Attribut-Auswertung ausser Kraft;
    /// <see langword="null"/> bedeutet "aus dem Attribut".
    /// </para>
    /// <para>
    /// Die Titelmuster aus dem <c>match</c>-Attribut werden klein geschrieben.
    /// </para>
    /// </summary>
    public static Checklist Parse(
        string path,
        ChecklistOrigin origin,
        string? aircraftName = null,
        IReadOnlyList<string>? titlePatterns = null)
    {
        var root = XDocument.Load(path).Root ?? throw new InvalidDataException($"Leere Checklisten-Datei: {path}");
        if (!root.Name.LocalName.Equals("Checklist", StringComparison.OrdinalIgnoreCase))
            throw new InvalidDataException($"Unbekanntes Checklisten-Format in {path} (Wurzelelement <{root.Name.LocalName}>).");

        var groups = new List<ChecklistGroup>();

        // strukturierte Variante:  <Group name="Normal"> <List name="..."> <Item>
        foreach (var group in root.Elements("Group"))
        {
            var groupName = (string?)group.Attribute("name") ?? "Checkliste";
            var lists = new List<ChecklistList>();
            foreach (var list in group.Elements("List"))
            {
                // Filtering on Label means an item that has only ActionText is discarded.
                var items = list.Elements("Item").Select(ToItem).Where(i => i.Label.Length > 0).ToList();
                if (items.Count > 0) lists.Add(new ChecklistList
                {
                    Name = ((string?)list.Attribute("name") ?? "Liste").Trim(),
                    GroupName = groupName,
                    Items = items
                });
            }
            // Group names are not checked for duplicates, so two Group elements with the same name
            // stay separate.
            if (lists.Count > 0) groups.Add(new ChecklistGroup { Name = groupName, Lists = lists });
        }

        // flache Variante: <Checklist> <List name="..."> <Item> <Item>
        var flatLists = root.Elements("List")
            .Select(listElement => new ChecklistList
            {
                Name = ((string?)listElement.Attribute("name") ?? "Liste").Trim(),
                GroupName = "Checkliste",
                Items = listElement.Elements("Item").Select(ToItem).Where(i => i.Label.Length > 0).ToList()
            })
            .Where(l => l.Items.Count > 0)
            .ToList();
        // The flat group is added after all structured groups, so it always comes last.
        if (flatLists.Count > 0) groups.Add(new ChecklistGroup { Name = "Checkliste", Lists = flatLists });

        // Precedence is argument, then the aircraft attribute, then the file name, e.g. path
        // "lists/c172.xml" without an attribute gives "c172".
        var name = aircraftName ?? (string?)root.Attribute("aircraft") ?? Path.GetFileNameWithoutExtension(path);
        // Example: match=" C172 , ,Cessna 172" yields ["c172", "cessna 172"]. Patterns passed in
        // are used as given and are not lowercased. A missing attribute gives an empty list.
        var patterns = titlePatterns ?? ((string?)root.Attribute("match"))?
            .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(p => p.ToLowerInvariant()).ToList() ?? [];
        return new Checklist
        {
            AircraftName = name,
            TitlePatterns = patterns,
            Origin = origin,
            SourcePath = path,
            Groups = groups,
            GenericKind = ((string?)root.Attribute("art") ?? string.Empty).Trim().ToLowerInvariant()
        };
    }

    /// <summary>
    /// A missing LabelText element yields an empty Label, which the callers then filter out.
    /// </summary>
    private static ChecklistItem ToItem(XElement itemElement) => new()
    {
        Label = Clean(itemElement.Element("LabelText")?.Value),
        Action = Clean(itemElement.Element("ActionText")?.Value)
    };

    /// <summary>
    /// Splitting with a null separator splits on any whitespace, so "  Fuel\n  Pump " becomes "Fuel
    /// Pump".
    /// </summary>
    private static string Clean(string? text) =>
        string.IsNullOrWhiteSpace(text) ? string.Empty : string.Join(' ', text.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries));
}

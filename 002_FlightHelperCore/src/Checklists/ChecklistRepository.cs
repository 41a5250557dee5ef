using FlightHelper.Core.Model;

namespace FlightHelper.Core.Checklists;

/// <summary>
/// Die mitgelieferten Checklisten. Dateien liegen unter data/checklisten/*.xml im Format des
/// <see cref="ChecklistXmlParser"/>. Die Wahl folgt derselben Reihenfolge wie die Hilfe im
/// <see cref="ItemHelpRepository"/>: Liste des Musters, sonst die allgemeine Liste seiner
/// Flugzeugart, sonst die allgemeine Liste ohne Art.
/// </summary>
public sealed class ChecklistRepository
{
    private readonly List<Checklist> _checklists = [];

    /// <param name="directory">Ordner der Dateien; ohne Angabe data/checklisten, gesucht wie
    /// data/hilfe vom Programmordner aufwärts.</param>
    public void Load(string? directory = null)
    {
        _checklists.Clear();
        var dir = directory ?? ItemHelpRepository.DefaultDirectory("checklisten");
        if (!Directory.Exists(dir))
        {
            return;
        }
        foreach (var file in Directory.EnumerateFiles(dir, "*.xml").Order(StringComparer.Ordinal))
        {
            try
            {
                _checklists.Add(ChecklistXmlParser.Parse(file, ChecklistOrigin.Bundled));
            }
            catch (Exception)
            {
                // A file that can't be read is skipped; the other lists stay usable.
            }
        }
    }

    public Checklist? FindForAircraft(string simTitle, Flugzeugart art)
    {
        var title = (simTitle ?? string.Empty).ToLowerInvariant();
        var kennwort = art.Kennwort();
        return _checklists.FirstOrDefault(c => !c.IsGeneric && c.TitlePatterns.Any(title.Contains))
            ?? _checklists.FirstOrDefault(c => c.IsGeneric && c.GenericKind == kennwort)
            ?? _checklists.FirstOrDefault(c => c.IsGeneric && c.GenericKind.Length == 0);
    }
}

/*
 * Holds a displayable checklist as a tree: the checklist has groups, each group has lists, and
 * each list has items. Flags are derived from stored values. A "*" title pattern marks a generic
 * list, and emergency lists are recognised from their group name. An item with no action counts as
 * a note.
 */
namespace FlightHelper.Core.Model;

/// <summary>
/// Anzeigebare Checkliste: Flugzeugtitel mit Titel-Mustern, Gruppen mit Listen,
/// Merker ob aus Datei oder generisch sowie der Dateipfad.
/// </summary>
public sealed class Checklist
{
    public required string AircraftName { get; init; }
    /// <summary>
    /// IsGeneric needs an element that is exactly "*", so a pattern such as "A*" does not make the
    /// list generic.
    /// </summary>
    public required IReadOnlyList<string> TitlePatterns { get; init; }
    public required ChecklistOrigin Origin { get; init; }
    public required string SourcePath { get; init; }
    public required IReadOnlyList<ChecklistGroup> Groups { get; init; }

    /// <summary>True wenn das Titel-Muster "*" ist (generische Checkliste).</summary>
    public bool IsGeneric => TitlePatterns.Contains("*");

    /// <summary>Art der generischen Liste (bei <see cref="IsGeneric"/>); leer wenn nicht generisch.</summary>
    public string GenericKind { get; init; } = string.Empty;

    /// <summary>Alle Listen flach aus allen Gruppen.</summary>
    public IEnumerable<ChecklistList> AllLists => Groups.SelectMany(g => g.Lists);
}

/// <summary>Eine benannte Gruppe mit mehreren Listen.</summary>
public sealed class ChecklistGroup
{
    public required string Name { get; init; }
    public required IReadOnlyList<ChecklistList> Lists { get; init; }
}

/// <summary>Eine einzelne abarbeitbare Prozedur.</summary>
public sealed class ChecklistList
{
    public required string Name { get; init; }
    /// <summary>
    /// Each list carries its own copy of the group name. IsEmergency reads only this copy and not
    /// the enclosing ChecklistGroup.Name.
    /// </summary>
    public required string GroupName { get; init; }
    public required IReadOnlyList<ChecklistItem> Items { get; init; }

    /// <summary>True wenn der Gruppenname auf Notfall- oder abnormale Verfahren hinweist.</summary>
    public bool IsEmergency => GroupName.Contains("emergency", StringComparison.OrdinalIgnoreCase)
                            || GroupName.Contains("abnormal", StringComparison.OrdinalIgnoreCase);
}

/// <summary>Ein einzelner Eintrag in der Liste.</summary>
public sealed class ChecklistItem
{
    public required string Label { get; init; }
    public required string Action { get; init; }
    /// <summary>
    /// Null, empty and whitespace-only actions such as "  " all make the item a note.
    /// </summary>
    public bool IsNote => string.IsNullOrWhiteSpace(Action);
}

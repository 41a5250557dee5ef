namespace FlightHelper.Core.Model;

/// <summary>Alle Checklisten, die zu einem Flugzeugtyp gefunden wurden.</summary>
public sealed class Checklist
{
    public required string AircraftName { get; init; }

    /// <summary>Die Titelmuster — z. B. ["B736*"].</summary>
    public required IReadOnlyList<string> TitlePatterns { get; init; }

    public required ChecklistOrigin Origin { get; init; }

    public required string SourcePath { get; init; }
    public required IReadOnlyList<ChecklistGroup> Groups { get; init; }

    /// <summary>Der Eintrag mit dem Muster „*" gilt für jeden Flugzeugtyp.</summary>
    public bool IsGeneric => TitlePatterns.Contains("*");

    public string GenericKind { get; init; } = string.Empty;
    public IEnumerable<ChecklistList> AllLists => Groups.SelectMany(g => g.Lists);
}

/// <summary>Eine Phasen-Gruppe der Liste, z. B. „preflight" oder „emergency".</summary>
public sealed class ChecklistGroup
{
    public required string Name { get; init; }
    public required IReadOnlyList<ChecklistList> Lists { get; init; }
}

/// <summary>Eine einzelne Checkliste einer Gruppe.</summary>
public sealed class ChecklistList
{
    public required string Name { get; init; }
    public required string GroupName { get; init; }
    public required IReadOnlyList<ChecklistItem> Items { get; init; }

    public bool IsEmergency =>
        GroupName.Contains("emergency", StringComparison.OrdinalIgnoreCase) ||
        GroupName.Contains("abnormal", StringComparison.OrdinalIgnoreCase);
}

/// <summary>Prüfpunkt: Label = Gegenstand, Action = geforderte Einstellung; ohne Action ein Hinweis.</summary>
public sealed class ChecklistItem
{
    public required string Label { get; init; }
    public required string Action { get; init; }
    public bool IsNote => string.IsNullOrWhiteSpace(Action);
}

/// <summary>Deutsche Bezeichnungen der Flugphasen.</summary>
public static class FlightPhaseNames
{
    public static string ToGerman(this FlightPhase phase) => phase switch
    {
        FlightPhase.Preflight => "Vorflug",
        FlightPhase.AfterStart => "Nach dem Anlassen",
        FlightPhase.Taxi => "Rollen",
        FlightPhase.Takeoff => "Start",
        FlightPhase.Climb => "Steigflug",
        FlightPhase.Cruise => "Reiseflug",
        FlightPhase.Descent => "Sinkflug",
        FlightPhase.Approach => "Anflug",
        FlightPhase.Landing => "Landung",
        FlightPhase.Shutdown => "Abstellen",
        _ => "—",
    };
}

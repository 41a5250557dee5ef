namespace FlightHelper.Core.Checklists;

/// <summary>
/// Eine "Tue dies – weil das"-Erklärung: fällt eines ihrer Stichworte in den
/// Text eines Checklisten-Eintrags, erklärt sie den Schalter.
/// </summary>
public sealed record ItemHelp
{
    /// <summary>
    /// Teilzeichenketten des Eintragstexts; fällt eine davon in den Text,
    /// passt der Eintrag.
    /// </summary>
    public required IReadOnlyList<string> Keywords { get; init; }
    /// <summary>
    /// Schalter, der bedient wird.
    /// </summary>
    public string SwitchName { get; init; } = string.Empty;
    /// <summary>
    /// Wo der Schalter sitzt.
    /// </summary>
    public string Location { get; init; } = string.Empty;
    /// <summary>
    /// Die Tätigkeit.
    /// </summary>
    public string Operation { get; init; } = string.Empty;
    /// <summary>
    /// Die Erklärung.
    /// </summary>
    public string Why { get; init; } = string.Empty;

    /// <summary>
    /// Die Länge des längsten passenden Stichworts im Eintragstext; 0 passt nicht.
    /// </summary>
    public int MatchLength(string label) =>
        Keywords.Where(k => label.Contains(k, StringComparison.Ordinal)).Select(k => k.Length).DefaultIfEmpty(0).Max();
}

/// <summary>
/// Alle Erklärungen zu einem Flugzeug oder einer Flugzeugart.
/// </summary>
public sealed record ItemHelpSet
{
    public required string AircraftName { get; init; }
    public required IReadOnlyList<string> TitlePatterns { get; init; }
    public required IReadOnlyList<ItemHelp> Entries { get; init; }
    /// <summary>
    /// Art der Erklärungs-Datei als Kennwort
    /// (<see cref="Artbestimmung.Kennwort"/>: <c>turboprop</c>, <c>kolben</c>, …);
    /// leer bei einer Datei ohne Art.
    /// </summary>
    public string Kind { get; init; } = string.Empty;
    public bool IsGeneric => TitlePatterns.Count == 0;
}

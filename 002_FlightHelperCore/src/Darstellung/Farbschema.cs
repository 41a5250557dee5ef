namespace FlightHelper.Core.Darstellung;

/// <summary>
/// Ein Farbschema der App: je Fläche eine Farbe als Hexwert <c>#RRGGBB</c>. Der Name dient
/// zugleich als Kennung in den Einstellungen.
/// </summary>
public sealed record Farbschema(string Name, string Grund, string Kachel, string Erhoben, string Linie,
    string Schrift, string Leise, string Signal, string Warnung, string Gefahr, string Gestellt)
{
    /// <summary>Ob der Text ein Hexwert <c>#RRGGBB</c> ist.</summary>
    public static bool Gueltig(string? farbe)
        => farbe is { Length: 7 } && farbe[0] == '#' && farbe.Skip(1).All(Uri.IsHexDigit);

    /// <summary>Dieses Schema mit eigenem Grund, eigener Linie und eigenem Signal; was davon
    /// kein gültiger Hexwert ist, bleibt wie im Schema.</summary>
    public Farbschema Mit(string? grund, string? linie, string? signal) => this with
    {
        Grund = Gueltig(grund) ? grund! : Grund,
        Linie = Gueltig(linie) ? linie! : Linie,
        Signal = Gueltig(signal) ? signal! : Signal,
    };
}

/// <summary>Die Farbschemata zur Wahl in den Einstellungen.</summary>
public static class Farbschemata
{
    /// <summary>Die Hausfarben, dieselben wie die festen Farben der Instrumente.</summary>
    public static Farbschema Werk { get; } = new("Signalgrün auf Dunkel",
        "#0B0F14", "#151C24", "#1C2733", "#26313D", "#E6EDF3", "#8B9AAB", "#39D98A", "#FFB020", "#FF5C5C", "#5AA9E6");

    /// <summary>Die Vorlage für „Eigene Farben“: die Hausfarben, bis der Nutzer mischt.</summary>
    public static Farbschema EigenVorlage { get; } = Werk with { Name = "Eigene Farben" };

    public static IEnumerable<Farbschema> Alle { get; } =
    [
        Werk,
        new("Glascockpit",
            "#05070A", "#0E1217", "#181E26", "#2A323C", "#F2F6FA", "#8E99A6", "#22D3EE", "#FACC15", "#F43F5E", "#E879F9"),
        new("Nachtflug",
            "#050403", "#0D0B09", "#16130F", "#2A241C", "#9C9284", "#5E574D", "#C2772E", "#A8741E", "#A83A2E", "#6B7F99"),
        new("Bernstein",
            "#0A0600", "#140C02", "#1F1404", "#3A2608", "#FFB000", "#A87410", "#FFC640", "#FFD98A", "#FF6A00", "#E09A1A"),
        new("Hell",
            "#F4F6F8", "#FFFFFF", "#E8ECF0", "#C5CDD6", "#15202B", "#5B6B7C", "#0E8A4F", "#B86E00", "#C62828", "#1F6FB2"),
        EigenVorlage,
    ];

    /// <summary>Das Schema dieses Namens; ein unbekannter Name gibt die Hausfarben.</summary>
    public static Farbschema MitNamen(string name) => Alle.FirstOrDefault(s => s.Name == name) ?? Werk;
}

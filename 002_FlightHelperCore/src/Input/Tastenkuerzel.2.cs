namespace FlightHelper.Core.Input;

/// <summary>
/// Reine Logik um die anpassbaren Tastenkürzel ohne Zugriff auf Fenster oder Einstellungen.
/// </summary>
public static class Tastenkuerzel
{
    /// <summary>
    /// Die Zusatztasten allein.
    /// </summary>
    private static readonly HashSet<uint> NurZusatz = new()
    {
        0x10, 0x11, 0x12,                   // Umschalt, Strg, Alt
        0xA0, 0xA1, 0xA2, 0xA3, 0xA4, 0xA5, // rechts und links
        0x5B, 0x5C,                         // die beiden Windows-Tasten
        0x14,                                  // die Feststelltaste
    };

    public static string Tastenname(uint virtuelleTaste)
    {
        // Ziffern und Buchstaben stehen im virtuellen Tastencode wie im ASCII-Zeichensatz.
        if (virtuelleTaste is >= 65 and <= 90 or >= 48 and <= 57)
            return ((char)virtuelleTaste).ToString();

        if (virtuelleTaste is >= 96 and <= 105)
            return $"Zehnerblock {virtuelleTaste - 96}";

        if (virtuelleTaste is >= 112 and <= 135)
            return $"F{virtuelleTaste - 111}";

        return Sondernamen.TryGetValue(virtuelleTaste, out string? name)
            ? name
            : $"Taste {virtuelleTaste}"; // seltene Tasten am blanken Code erkennbar machen
    }

    /// <summary>Zum Anzeigen in der Einstellungsliste.</summary>
    public static string Anzeige(uint zusatztasten, uint virtuelleTaste)
    {
        var teile = new List<string>();
        if ((zusatztasten & 0x2) != 0) teile.Add("Strg");
        if ((zusatztasten & 0x1) != 0) teile.Add("Alt");
        if ((zusatztasten & 0x4) != 0) teile.Add("Umschalt");
        if ((zusatztasten & 0x8) != 0) teile.Add("Windows");
        teile.Add(Tastenname(virtuelleTaste));
        return string.Join(" + ", teile);
    }

    public static bool IstNurZusatztaste(uint virtuelleTaste) => NurZusatz.Contains(virtuelleTaste);

    /// <summary>
    /// Ein Kürzel braucht Strg oder Alt und eine Taste, die keine reine Zusatztaste ist.
    /// </summary>
    public static bool Zulaessig(uint zusatztasten, uint virtuelleTaste, out string grund)
    {
        if (IstNurZusatztaste(virtuelleTaste))
        {
            grund = "Drücke zusätzlich eine richtige Taste, nicht nur Strg, Alt oder Umschalt.";
            return false;
        }

        if ((zusatztasten & (0x1 | 0x2)) == 0)
        {
            grund = "Das Kürzel braucht mindestens Strg oder Alt — sonst nimmst du die Taste "
                  + "allen anderen Programmen weg, auch dem Simulator.";
            return false;
        }

        grund = string.Empty;
        return true;
    }

    /// <summary>Welcher Eintrag bereits dieses Tastenkürzel belegt, außer dem gerade bearbeiteten.</summary>
    public static T? Kollision<T>(
        IEnumerable<T> belegung,
        uint zusatztasten,
        uint virtuelleTaste,
        Func<T, (uint Zusatz, uint Taste)> lies,
        Func<T, bool>? ausser = null) where T : class
    {
        return belegung.FirstOrDefault(eintrag =>
        {
            if (ausser is not null && ausser(eintrag))
                return false;
            var (zusatz, taste) = lies(eintrag);
            return zusatz == zusatztasten && taste == virtuelleTaste;
        });
    }

    private static readonly Dictionary<uint, string> Sondernamen = new()
    {
        [0x08] = "Rücktaste",
        [0x09] = "Tab",
        [0x0D] = "Eingabe",
        [0x1B] = "Esc",
        [0x20] = "Leertaste",
        [0x21] = "Bild ↑",
        [0x22] = "Bild ↓",
        [0x23] = "Ende",
        [0x24] = "Pos 1",
        [0x25] = "←",
        [0x26] = "↑",
        [0x27] = "→",
        [0x28] = "↓",
        [0x2D] = "Einfg",
        [0x2E] = "Entf",
        [0x6A] = "Zehnerblock *",
        [0x6B] = "Zehnerblock +",
        [0x6D] = "Zehnerblock −",
        [0x6E] = "Zehnerblock ,",
        [0x6F] = "Zehnerblock /",
    };
}

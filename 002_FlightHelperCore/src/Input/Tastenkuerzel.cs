/*
 * Keyboard shortcuts are built from a modifier bit mask and a virtual-key code. Tastenname turns a
 * single key into a display word. Anzeige puts the set modifiers in the fixed order Ctrl, Alt,
 * Shift, Windows before that word. Zulaessig and Kollision decide whether a shortcut may be used
 * at all and whether it is already taken. The language of every word is chosen through
 * Sprache.IstEnglisch at each call.
 */
using FlightHelper.Core.Sprachen;

namespace FlightHelper.Core.Input;

/// <summary>
/// Tasten-Kuerzel als Gegenstueck zu den Joystickknoepfen.
/// </summary>
public static class Tastenkuerzel
{
    /// <summary>
    /// These bits combine in zusatztasten. Example: 3 means Alt and Ctrl together.
    /// </summary>
    private const uint ZusatzAlt = Zusatztasten.Alt;
    private const uint ZusatzStrg = Zusatztasten.Strg;
    private const uint ZusatzUmschalt = Zusatztasten.Umschalt;
    private const uint ZusatzWindows = Zusatztasten.Windows;

    /// <summary>
    /// Tasten, die für sich allein nichts eingeben.
    /// </summary>
    private static readonly HashSet<uint> NurZusatz = new()
    {
        0x10, 0x11, 0x12, // Shift, Strg, Alt
        0xA0, 0xA1, 0xA2, 0xA3, 0xA4, 0xA5, // Links/Rechts-Shift, -Strg, -Alt
        0x5B, 0x5C, // Windows links/rechts
        0x14, // Feststelltaste
    };

    /// <summary>Benennt, was sich sprechen und anzeigen laesst. Buchstaben und Ziffern als sie selbst.</summary>
    public static string Tastenname(uint virtuelleTaste)
    {
        // Letter and digit key codes equal their uppercase ASCII characters, so the cast gives the
        // name directly: 0x41 becomes A and 0x35 becomes 5.
        if (virtuelleTaste is (>= 0x41 and <= 0x5A) or (>= 0x30 and <= 0x39))
        {
            return ((char)virtuelleTaste).ToString();
        }

        // Number-pad digits start at 0x60, so subtracting gives the digit: 0x63 becomes
        // Zehnerblock 3, or Num 3 in English.
        if (virtuelleTaste is >= 0x60 and <= 0x69)
        {
            return Sprache.IstEnglisch ? $"Num {virtuelleTaste - 0x60}" : $"Zehnerblock {virtuelleTaste - 0x60}";
        }

        // Function keys run from 0x70 up to 0x87, and subtracting 0x6F gives the number. Example:
        // 0x7B gives F12.
        if (virtuelleTaste is >= 0x70 and <= 0x87)
        {
            return $"F{virtuelleTaste - 0x6F}";
        }

        // Codes that are in neither a range nor the table fall back to the raw number, for example
        // Taste 186.
        var sondernamen = Sprache.IstEnglisch ? SondernamenEnglisch : Sondernamen;
        return sondernamen.TryGetValue(virtuelleTaste, out string? name)
            ? name
            : Sprache.IstEnglisch ? $"Key {virtuelleTaste}" : $"Taste {virtuelleTaste}";
    }

    /// <summary>Die Schreibweise, in der sich ein Kürzel sprechen, anzeigen und ablegen lässt.</summary>
    public static string Anzeige(uint zusatztasten, uint virtuelleTaste)
    {
        var teile = new List<string>();
        if ((zusatztasten & ZusatzStrg) != 0)
        {
            teile.Add(Sprache.IstEnglisch ? "Ctrl" : "Strg");
        }
        if ((zusatztasten & ZusatzAlt) != 0)
        {
            teile.Add("Alt");
        }
        if ((zusatztasten & ZusatzUmschalt) != 0)
        {
            teile.Add(Sprache.IstEnglisch ? "Shift" : "Umschalt");
        }
        if ((zusatztasten & ZusatzWindows) != 0)
        {
            teile.Add("Windows");
        }

        teile.Add(Tastenname(virtuelleTaste));
        // Example: Ctrl and Shift with 0x53 give Strg + Umschalt + S in German.
        return string.Join(" + ", teile);
    }

    public static bool IstNurZusatztaste(uint virtuelleTaste) => NurZusatz.Contains(virtuelleTaste);

    /// <summary>Nur Zusatztaste kann nichts. Und ohne Strg oder Alt reisst das Kürzel jedem anderen Programm die Taste ab.</summary>
    public static bool Zulaessig(uint zusatztasten, uint virtuelleTaste, out string grund)
    {
        // This check comes first, so a lone modifier key is rejected even when Ctrl or Alt bits
        // are set.
        if (IstNurZusatztaste(virtuelleTaste))
        {
            grund = Sprache.T("Drücke zusätzlich eine richtige Taste, nicht nur Strg, Alt oder Umschalt.");
            return false;
        }

        // Shift or Windows alone are not enough.
        if ((zusatztasten & (ZusatzStrg | ZusatzAlt)) == 0)
        {
            grund = Sprache.T("Das Kürzel braucht mindestens Strg oder Alt — sonst nimmst du die Taste allen anderen Programmen weg, auch dem Simulator.");
            return false;
        }

        grund = string.Empty;
        return true;
    }

    /// <summary>
    /// Der ans Kürzel gebundene Eintrag, sofern es schon einen gibt — ausser dem,
    /// den <paramref name="ausser"/> ausnimmt.
    /// </summary>
    public static T? Kollision<T>(IEnumerable<T> belegung, uint zusatztasten, uint virtuelleTaste,
        Func<T, (uint Zusatztasten, uint Taste)> lies, Func<T, bool>? ausser = null) where T : class
    {
        // This returns the first entry whose modifiers and key both match exactly, or null if
        // there is none. Entries for which ausser returns true are skipped, and a null ausser
        // skips nothing.
        return belegung.FirstOrDefault(eintrag =>
        {
            if (ausser?.Invoke(eintrag) ?? false)
            {
                return false;
            }
            (uint zt, uint taste) = lies(eintrag);
            return zt == zusatztasten && taste == virtuelleTaste;
        });
    }

    /// <summary>
    /// These names cover keys outside the letter, digit, number-pad and function ranges. The
    /// English table below uses the same key codes.
    /// </summary>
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

    private static readonly Dictionary<uint, string> SondernamenEnglisch = new()
    {
        [0x08] = "Backspace",
        [0x09] = "Tab",
        [0x0D] = "Enter",
        [0x1B] = "Esc",
        [0x20] = "Space",
        [0x21] = "PgUp",
        [0x22] = "PgDn",
        [0x23] = "End",
        [0x24] = "Home",
        [0x25] = "←",
        [0x26] = "↑",
        [0x27] = "→",
        [0x28] = "↓",
        [0x2D] = "Ins",
        [0x2E] = "Del",
        [0x6A] = "Num *",
        [0x6B] = "Num +",
        [0x6D] = "Num −",
        [0x6E] = "Num .",
        [0x6F] = "Num /",
    };
}

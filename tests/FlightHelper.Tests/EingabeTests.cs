/*
 * Checks the pure helpers behind hotkeys and joystick input: naming, validating and
 * collision-finding of key combinations in Tastenkuerzel, and newly pressed buttons and hat
 * directions in Joystickauswertung. Key codes are Windows virtual-key codes.
 */
using FlightHelper.Core.Input;

namespace FlightHelper.Tests;

public class EingabeTests
{
    /// <summary>
    /// A minimal binding with a name, modifier flags and key, used to exercise the generic
    /// collision search.
    /// </summary>
    private sealed record Belegung(string Name, uint Zusatz, uint Taste);

    [Fact]
    public void Tastenkuerzel_benennt_prueft_und_findet_Kollisionen()
    {
        Assert.Equal("Strg + Umschalt + S", Tastenkuerzel.Anzeige(Zusatztasten.Strg | Zusatztasten.Umschalt, 0x53));
        Assert.Equal("Alt + Windows + F12", Tastenkuerzel.Anzeige(Zusatztasten.Alt | Zusatztasten.Windows, 0x7B));
        // Codes without a name of their own, such as 186, fall back to "Taste" plus the number.
        Assert.Equal(["Zehnerblock 3", "Leertaste", "7", "Taste 186"], new uint[] { 0x63, 0x20, 0x37, 186 }.Select(Tastenkuerzel.Tastenname));

        // 0xA2 is the left Ctrl key, so a modifier used as the main key is refused.
        Assert.False(Tastenkuerzel.Zulaessig(Zusatztasten.Strg, 0xA2, out var grund));
        Assert.Contains("richtige Taste", grund);
        Assert.False(Tastenkuerzel.Zulaessig(Zusatztasten.Umschalt | Zusatztasten.Windows, 0x41, out grund));
        Assert.Contains("mindestens Strg oder Alt", grund);
        Assert.True(Tastenkuerzel.Zulaessig(Zusatztasten.Alt, 0x41, out grund));
        Assert.Equal("", grund);

        Belegung[] belegt = [new("Checkliste", Zusatztasten.Strg, 0x41), new("Funk", Zusatztasten.Strg | Zusatztasten.Alt, 0x41)];
        Assert.Same(belegt[1], Tastenkuerzel.Kollision(belegt, Zusatztasten.Strg | Zusatztasten.Alt, 0x41, b => (b.Zusatz, b.Taste)));
        // The optional predicate skips entries; here it skips the only Strg+A binding, so no
        // collision remains.
        Assert.Null(Tastenkuerzel.Kollision(belegt, Zusatztasten.Strg, 0x41, b => (b.Zusatz, b.Taste), b => b.Name == "Checkliste"));
    }

    [Fact]
    public void Joystickauswertung_meldet_neue_Knoepfe_und_die_Hutrichtung()
    {
        // Returns the 1-based numbers of bits set now but not before: 0101 to 0110 sets only bit
        // 1, which is button 2. Released buttons never appear.
        Assert.Equal([2], Joystickauswertung.NeuGedrueckt(0b0101, 0b0110));
        Assert.Equal([1, 32], Joystickauswertung.NeuGedrueckt(0, 0x8000_0001));
        Assert.Empty(Joystickauswertung.NeuGedrueckt(0b0110, 0b0010));

        // Hat positions are in hundredths of a degree. By the expected results, a direction's
        // window ends just under 22.5° either side: 29249 still counts as left of 27000 and 29250
        // does not. The diagonal 4500 and the out-of-range 36000 give no direction.
        uint[] stellungen = [Joystickauswertung.HutMitte, 0, 35000, 9000, 18000, 29249, 29250, 4500, 36000];
        Assert.Equal([Hutrichtung.Keine, Hutrichtung.Oben, Hutrichtung.Oben, Hutrichtung.Rechts, Hutrichtung.Unten,
            Hutrichtung.Links, Hutrichtung.Keine, Hutrichtung.Keine, Hutrichtung.Keine], stellungen.Select(Joystickauswertung.Hut));
        Assert.Equal(("Hut links", ""), (Hutrichtung.Links.Klartext(), Hutrichtung.Keine.Klartext()));
    }
}

/*
 * Checks Sprache.T formatting in the default German culture and Sprache.Normieren. It also checks
 * that a language saved into a data folder redirected through Datenablage.Umgebungsvariable takes
 * effect only after Sprache.Laden, and that the finally block restores German.
 */
using FlightHelper.Core;
using FlightHelper.Core.Input;
using FlightHelper.Core.Sprachen;

namespace FlightHelper.Tests;

public class SpracheTests
{
    [Fact]
    public void T_formatiert_mit_der_Kultur_und_die_Wahl_gilt_nach_dem_Laden_aus_dem_Datenordner()
    {
        // German culture uses "." for thousands and "," for decimals.
        Assert.Equal("1.234,5 kt", Sprache.T("{0:N1} kt", 1234.5));
        // With no arguments, the braces stay as they are instead of being formatted.
        Assert.Equal("ohne {0} Eintrag", Sprache.T("ohne {0} Eintrag"));
        // Normieren trims, ignores case and the region part, and maps an unsupported code to "de".
        Assert.Equal(("en", "de"), (Sprache.Normieren(" EN-gb"), Sprache.Normieren("fr")));

        var vorher = Environment.GetEnvironmentVariable(Datenablage.Umgebungsvariable);
        var dir = Directory.CreateTempSubdirectory("fh").FullName;
        try
        {
            Environment.SetEnvironmentVariable(Datenablage.Umgebungsvariable, dir);
            Assert.True(Datenablage.Umgebogen);
            Sprache.Speichern("en-GB");
            Assert.Equal("de", Sprache.Aktuell);            // takes effect at the next start
            // The file stores the normalized code, so "en-GB" is written as "en".
            Assert.Equal("en", File.ReadAllText(Path.Combine(dir, "sprache.txt")));

            Sprache.Laden();
            Assert.Equal(("en", true), (Sprache.Aktuell, Sprache.IstEnglisch));
            Assert.Equal("1,234.5 kt", Sprache.T("{0:N1} kt", 1234.5));
            // In English the modifier names are Ctrl and Shift, and key code 0x63 is shown as "Num
            // 3".
            Assert.Equal("Ctrl + Shift + Num 3", Tastenkuerzel.Anzeige(Zusatztasten.Strg | Zusatztasten.Umschalt, 0x63));
        }
        finally
        {
            Sprache.Speichern("de");
            Sprache.Laden();
            Environment.SetEnvironmentVariable(Datenablage.Umgebungsvariable, vorher);
            Directory.Delete(dir, true);
        }
        Assert.Equal("de", Sprache.Aktuell);
    }
}

using System.Text;

namespace FlightHelper.Core.Nav;

/// <summary>
/// NATO-Buchstabierung für Rufzeichen — für die Anzeige.
/// </summary>
public static class Phonetics
{
    private static readonly string[] Letters =
    {
        "Alpha", "Bravo", "Charlie", "Delta", "Echo", "Foxtrot", "Golf", "Hotel",
        "India", "Juliett", "Kilo", "Lima", "Mike", "November", "Oscar", "Papa",
        "Quebec", "Romeo", "Sierra", "Tango", "Uniform", "Victor", "Whiskey",
        "X-Ray", "Yankee", "Zulu",
    };

    private static readonly string[] Digits =
    {
        "null", "eins", "zwo", "drei", "vier", "fünf", "sechs", "sieben", "acht", "neun",
    };

    /// <summary>
    /// Buchstabiert ein Rufzeichen in die NATO-Tabelle.
    /// </summary>
    /// <param name="registration">
    /// Das Rufzeichen; Kleinbuchstaben gelten als groß, Zeichen ohne Entsprechung entfallen.
    /// </param>
    /// <returns>Das Rufzeichen in Sprechform, durch Leerzeichen getrennt.</returns>
    public static string Spell(string registration)
    {
        if (string.IsNullOrWhiteSpace(registration))
        {
            return string.Empty;
        }

        var sb = new System.Text.StringBuilder();
        string upper = registration.Trim().ToUpperInvariant();
        foreach (char c in upper)
        {
            string word = c switch
            {
                >= 'A' and <= 'Z' => Letters[c - 'A'],
                >= '0' and <= '9' => Digits[c - '0'],
                '-' => "–",
                _ => string.Empty,
            };

            if (word.Length > 0)
            {
                if (sb.Length > 0)
                {
                    sb.Append(' ');
                }

                sb.Append(word);
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Die letzten drei Zeichen reichen zum Anrufen.
    /// </summary>
    public static string Short(string registration)
    {
        string clean = (registration ?? string.Empty).Replace("-", string.Empty).Trim();
        return clean.Length <= 3 ? clean : clean[^3..];
    }
}

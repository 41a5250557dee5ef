using System.Text.RegularExpressions;
using FlightHelper.Core.Flight;

namespace FlightHelper.Core.Checklists;

/// <summary>
/// Platzhalter in Merksatz und Grund, mit dem Flugprofil der gewählten Maschine gefüllt
/// ({abheben} → "78 kt"). Ohne Messwert bleibt nichts offen: ein in der Datei hinterlegter Ersatz
/// füllt die Lücke, sonst der Standardsatz.
/// </summary>
public static class Platzhalter
{
    private const string StandardErsatz = "laut Handbuch";

    public static IReadOnlyList<string> Namen =>
        ["abheben", "steigen", "anflug", "reise", "ueberziehen", "ueberziehen_sauber"];

    private static readonly Regex Muster = new(@"\{(?<name>[a-z_]+)(\|(?<ersatz>[^}]*))?\}", RegexOptions.Compiled);

    public static string Einsetzen(string text, Musterspeeds? speeds)
    {
        if (text.Length == 0 || !text.Contains('{'))
        {
            return text;
        }
        return Muster.Replace(text, treffer =>
        {
            var name = treffer.Groups["name"].Value;
            if (!Namen.Contains(name))
            {
                return treffer.Value;
            }
            var wert = Wert(name, speeds);
            if (wert > 0)
            {
                return $"{wert} kt";
            }
            return treffer.Groups["ersatz"].Success ? treffer.Groups["ersatz"].Value : StandardErsatz;
        });
    }

    private static int Wert(string name, Musterspeeds? speeds) => speeds is null ? 0 : name switch
    {
        "abheben" => speeds.Abheben,
        "steigen" => speeds.Steigen,
        "anflug" => speeds.Anflug,
        "reise" => speeds.Reise,
        "ueberziehen" => speeds.UeberziehenLandung,
        "ueberziehen_sauber" => speeds.UeberziehenSauber,
        _ => 0,
    };
}

using FlightHelper.Core.Model;
using FlightHelper.Core.Steuerung;

namespace FlightHelper.Core.Checklists;

/// <summary>
/// Hakt einen Punkt nach den Flugdaten ab: Der Text des Punkts nennt einen Schalter aus der
/// <see cref="Schalterliste"/> (gefunden wie im <see cref="Zonenfinder"/>), die Anweisung sagt,
/// ob er an oder aus stehen soll. Was sich so nicht sagen lässt, bleibt offen.
/// </summary>
public static class AutoCheckRules
{
    // Words in the action text that ask for the active or the resting position.
    private static readonly string[] Aktiv = ["an", "on", "gesetzt", "set", "angezogen", "ausgefahren", "down"];
    private static readonly string[] Ruhe = ["aus", "off", "gelöst", "release", "released", "eingefahren", "up"];

    public static AutoCheckResult Evaluate(ChecklistItem item, AircraftState state)
    {
        if (item.IsNote)
        {
            return AutoCheckResult.Unknown;
        }
        var schalter = Zonenfinder.Finde(item.Label);
        // Controls without a resting position (throttle, trims, frequencies) have no on or off.
        if (schalter is null || schalter.Ruhewert == double.MaxValue)
        {
            return AutoCheckResult.Unknown;
        }
        var woerter = item.Action.ToLowerInvariant()
            .Split(Trennzeichen, StringSplitOptions.RemoveEmptyEntries);
        var aktiv = woerter.Any(Aktiv.Contains);
        var ruhe = woerter.Any(Ruhe.Contains);
        if (aktiv == ruhe)
        {
            return AutoCheckResult.Unknown;
        }
        return schalter.IstAktiv(state) == aktiv ? AutoCheckResult.Satisfied : AutoCheckResult.NotSatisfied;
    }

    private static readonly char[] Trennzeichen = [' ', ',', '.', ';', ':', '/', '(', ')', '-', '—', '–', '!'];
}

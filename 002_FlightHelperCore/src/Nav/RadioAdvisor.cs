using FlightHelper.Core.Model;

namespace FlightHelper.Core.Nav;

/// <summary>Welche Frequenz gerade unten angezeigt wird, und warum.</summary>
public sealed record RadioSuggestion(FrequencyInfo Frequency, string Reason);

/// <summary>
/// Wählt je Flug-Phase aus den aus der Anlage gelesenen Frequenzen den Kanal,
/// den der Pilot gerade braucht — als Vorschlag.
/// </summary>
public static class RadioAdvisor
{
    /// <summary>
    /// Der Kanal, den der Pilot für die aktuelle Phase voraussichtlich braucht.
    /// </summary>
    /// <param name="phase">Flug-Phase.</param>
    /// <param name="frequencies">Frequenzen aus der Anlage, in Priorität absteigend.</param>
    /// <returns>Frequenz mit Begründung für die Anzeige, oder <c>null</c>.</returns>
    public static RadioSuggestion? Recommend(
        FlightPhase phase,
        IReadOnlyList<FrequencyInfo> frequencies)
    {
        if (frequencies.Count == 0)
        {
            return null;
        }

        var (kinds, reason) = phase switch
        {
            FlightPhase.Preflight => (new[]
            {
                FrequencyKind.Atis, FrequencyKind.Awos, FrequencyKind.Asos, FrequencyKind.Ctaf,
            }, "Wetter und Platzinfo vor dem Anlassen abhören"),

            FlightPhase.AfterStart => (new[]
            {
                FrequencyKind.Clearance, FrequencyKind.Ground, FrequencyKind.Ctaf, FrequencyKind.Unicom,
            }, "Freigabe bzw. Rollfreigabe einholen"),

            FlightPhase.Taxi => (new[]
            {
                FrequencyKind.Ground, FrequencyKind.Ctaf, FrequencyKind.Unicom,
            }, "Rollkontrolle beim Rollen"),

            FlightPhase.Takeoff or FlightPhase.Climb => (new[]
            {
                FrequencyKind.Tower, FrequencyKind.Ctaf, FrequencyKind.Unicom,
            }, "Turm für Start und Abflug"),

            FlightPhase.Cruise => (new[]
            {
                FrequencyKind.Center, FrequencyKind.Fss, FrequencyKind.Unicom,
            }, "Fluginformation auf der Strecke"),

            FlightPhase.Descent => (new[]
            {
                FrequencyKind.Atis, FrequencyKind.Approach, FrequencyKind.Awos, FrequencyKind.Ctaf,
            }, "Landeinformation vor dem Anflug"),

            FlightPhase.Approach or FlightPhase.Landing => (new[]
            {
                FrequencyKind.Tower, FrequencyKind.Ctaf, FrequencyKind.Unicom,
            }, "Turm bzw. Platzfrequenz für den Anflug"),

            FlightPhase.Shutdown => (new[]
            {
                FrequencyKind.Ground, FrequencyKind.Ctaf,
            }, "Rollkontrolle nach der Landung"),

            _ => (Array.Empty<FrequencyKind>(), string.Empty),
        };

        // Die Reihenfolge der Liste ist die Bevorzugung; der erste
        // brauchbare Kanal gewinnt.
        foreach (var kind in kinds)
        {
            var match = frequencies.FirstOrDefault(f => f.Kind == kind);
            if (match != null)
            {
                return new RadioSuggestion(match, reason);
            }
        }

        return null;
    }
}

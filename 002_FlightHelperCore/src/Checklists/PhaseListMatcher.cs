/*
 * Picks, for one flight phase, the non-emergency list of a checklist whose lowercased name
 * contains one of that phase's keywords. Earlier keywords score higher, and an exact name match
 * adds a bonus. If no name matches, null is returned.
 */
using FlightHelper.Core.Model;

namespace FlightHelper.Core.Checklists;

/// <summary>
/// Guess which checklist list belongs to a flight phase — deliberately conservative: if nothing
/// plausible matches, no list is returned.
/// </summary>
public static class PhaseListMatcher
{
    /// <summary>
    /// Within each array, the order is the rank. A phase missing here, such as Unknown, never gets
    /// a list.
    /// </summary>
    private static readonly Dictionary<FlightPhase, string[]> Keywords = new()
    {
        [FlightPhase.Preflight] = ["before start", "before starting", "preflight", "pre-flight", "vorflug", "cockpit", "walkaround"],
        [FlightPhase.AfterStart] = ["after start", "starting engine", "engine start", "before taxi", "nach dem anlassen", "anlassen"],
        [FlightPhase.Taxi] = ["taxi", "rollen"],
        [FlightPhase.Takeoff] = ["before takeoff", "takeoff", "start", "abflug"],
        [FlightPhase.Climb] = ["climb", "steigflug", "after takeoff"],
        [FlightPhase.Cruise] = ["cruise", "reiseflug", "enroute", "en route"],
        [FlightPhase.Descent] = ["descent", "sinkflug", "before descent"],
        [FlightPhase.Approach] = ["approach", "before landing", "landing", "anflug", "final"],
        [FlightPhase.Landing] = ["after landing", "landing", "nach der landung"],
        [FlightPhase.Shutdown] = ["shutdown", "shut down", "parking", "securing", "abstellen", "after shutdown"],
    };

    public static ChecklistList? Match(Checklist checklist, FlightPhase phase)
    {
        if (!Keywords.TryGetValue(phase, out var words))
        {
            return null;
        }
        ChecklistList? best = null;
        var bestScore = 0;
        foreach (var list in checklist.AllLists)
        {
            if (list.IsEmergency)
            {
                continue;
            }
            // The keywords are lowercase, so the ordinal comparison on the lowercased name ignores
            // case.
            var name = list.Name.ToLowerInvariant();
            for (var i = 0; i < words.Length; i++)
            {
                if (!name.Contains(words[i], StringComparison.Ordinal))
                {
                    continue;
                }
                // For Takeoff (4 words), "Before Takeoff" hits "before takeoff" at i=0 and scores
                // 40+5=45. "Takeoff Checks" hits "takeoff" at i=1 and scores 30.
                var score = (words.Length - i) * 10 + (name == words[i] ? 5 : 0);
                // Strict greater-than means that on a tie the earlier list stays.
                if (score > bestScore)
                {
                    bestScore = score;
                    best = list;
                }
                // Only the highest-ranked keyword found in a name is scored.
                break;
            }
        }
        return best;
    }
}

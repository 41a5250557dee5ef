/*
 * Brings a target list, in place, into the content and order of a desired list, using only
 * removals and insertions on the IList. Items are compared with the default equality comparer for
 * T, both when pruning and when matching positions.
 */
using System.Collections.Generic;

namespace FlightHelper.Core.Ansichten;

// Wie eine Liste auf die Reihenfolge einer anderen gebracht wird. Erst die Lösch-, dann
// die Einfüge-Folge — zügig, weniger Umbauten in der Oberfläche.
/// <summary>Zwei Listen angeglichen halten, mit möglichst wenigen Schritten.</summary>
public static class Listenabgleich
{
    /// <summary>
    /// After the main loop, positions 0 to soll.Count−1 equal soll, so any surplus copies left in
    /// ist sit past that range and are cut off. For example, [A,A] against [A] gives [A].
    /// </summary>
    public static void Angleichen<T>(IList<T> ist, IReadOnlyList<T> soll)
    {
        var vergleich = EqualityComparer<T>.Default;
        // Runs backwards so that RemoveAt never shifts an index still to be visited.
        for (int i = ist.Count - 1; i >= 0; i--)
            if (!Enthaelt(soll, ist[i])) ist.RemoveAt(i);
        // From here on, ist holds only wanted items. Each pass fixes position i by moving a later
        // match forward or by inserting soll[i]. Example: ist [A,B,C,D] against soll [C,A,E]:
        // pruning leaves [A,C], i=0 moves C to the front, i=1 already matches, and i=2 inserts E.
        for (int i = 0; i < soll.Count; i++)
        {
            if (i < ist.Count && vergleich.Equals(ist[i], soll[i])) continue;
            int alt = -1;
            for (int j = i + 1; j < ist.Count; j++)
                if (vergleich.Equals(ist[j], soll[i])) { alt = j; break; }
            if (alt >= 0)
            {
                var wert = ist[alt];
                ist.RemoveAt(alt);
                ist.Insert(i, wert);
            }
            else
                ist.Insert(i, soll[i]);
        }
        while (ist.Count > soll.Count) ist.RemoveAt(ist.Count - 1);
    }

    private static bool Enthaelt<T>(IReadOnlyList<T> liste, T wert)
    {
        var vergleich = EqualityComparer<T>.Default;
        for (int i = 0; i < liste.Count; i++)
            if (vergleich.Equals(liste[i], wert)) return true;
        return false;
    }
}

/*
 * Raw joystick readings become events here. A 32-bit button mask is compared with the previous
 * mask to find newly pressed buttons. A hat value in hundredths of a degree (36000 is a full turn)
 * is snapped to one of four directions or to none. Callers keep the previous mask themselves and
 * pass it in on every call.
 */
namespace FlightHelper.Core.Input;

/// <summary>Was ein Knopfdruck eines Joysticks sein will.</summary>
public static class Joystickauswertung
{
    /// <summary>„Kein Hut" — so melden die meisten Treiber „nicht gedrückt".</summary>
    public const uint HutMitte = 65535u;

    /// <summary>
    /// Nimmt ein paar Grad mit: Hersteller weichen voneinander, und ein absichtliches
    /// „oben" trifft nur selten genau gerade 0 °.
    /// </summary>
    private const uint HutToleranz = 2250u;

    /// <summary>
    /// Welche Knöpfe seit der letzten Auswertung neu gedrückt sind. Jeweils
    /// 1-basiert — so liest man sie auch auf dem Gerät ab.
    /// </summary>
    public static IReadOnlyList<int> NeuGedrueckt(uint vorher, uint jetzt)
    {
        // Only bits that are set now but were not set before are kept, so held or released buttons
        // yield nothing. Example: vorher 0b0101 and jetzt 0b0110 give 0b0010, which is button 2.
        uint neu = jetzt & ~vorher;
        if (neu == 0)
        {
            return Array.Empty<int>();
        }

        var nummern = new List<int>();
        for (int bit = 0; bit < 32; bit++)
        {
            if (((int)neu & (1 << bit)) != 0)
            {
                nummern.Add(bit + 1);
            }
        }
        return nummern;
    }

    /// <summary>Die Richtung des Huts — oder keine, wenn er in der Mitte steht.</summary>
    public static Hutrichtung Hut(uint pov)
    {
        // Values beyond one full turn are treated like the centre value.
        if (pov == HutMitte || pov > 35999u)
        {
            return Hutrichtung.Keine;
        }

        if (NaheBei(pov, 0u)) { return Hutrichtung.Oben; }
        if (NaheBei(pov, 9000u)) { return Hutrichtung.Rechts; }
        if (NaheBei(pov, 18000u)) { return Hutrichtung.Unten; }
        if (NaheBei(pov, 27000u)) { return Hutrichtung.Links; }
        return Hutrichtung.Keine;
    }

    private static bool NaheBei(uint pov, uint richtung)
    {
        // This takes the absolute difference and then the shorter way round the circle. Example:
        // pov 35000 against 0 gives 35000, which folds to 1000 and counts as Oben.
        uint abweichung = pov > richtung ? pov - richtung : richtung - pov;
        if (abweichung > 18000u)
        {
            abweichung = 36000u - abweichung;
        }
        // The comparison is strict, so a diagonal such as 4500 is 4500 away from 0 and from 9000
        // and matches no direction.
        return abweichung < HutToleranz;
    }

    /// <summary>Die Richtung in Worten — oder leer, wenn es keine gibt.</summary>
    public static string Klartext(this Hutrichtung richtung) => richtung switch
    {
        Hutrichtung.Oben => "Hut oben",
        Hutrichtung.Rechts => "Hut rechts",
        Hutrichtung.Unten => "Hut unten",
        Hutrichtung.Links => "Hut links",
        _ => string.Empty,
    };
}

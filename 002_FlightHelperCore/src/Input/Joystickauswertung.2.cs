namespace FlightHelper.Core.Input;

/// <summary>
/// Reine Auswertung der Joystick-Tasten ohne Gerätezugriff.
///
/// Die Windows-Schnittstelle liefert 65535 für «kein Hut», sonst Hundertstelgrad
/// von 0 bis 35999.
/// </summary>
public static class Joystickauswertung
{
    /// <summary>Der Wert von «kein Hut» in der Windows-Schnittstelle.</summary>
    public const uint HutMitte = 65535;

    private const uint HutToleranz = 2250; // 22,5 Grad in Hundertstelgrad

    // Tasten, die neu gedrückt wurden; losgelassene Tasten zählen nicht.
    public static IReadOnlyList<int> NeuGedrueckt(uint vorher, uint jetzt)
    {
        uint neu = jetzt & ~vorher;
        if (neu == 0)
            return Array.Empty<int>();

        var nummern = new List<int>();
        for (int bit = 0; bit < 32; bit++)
        {
            if ((neu & (1u << bit)) != 0)
                nummern.Add(bit + 1);
        }
        return nummern;
    }

    public static Hutrichtung Hut(uint pov)
    {
        if (pov == HutMitte || pov > 35999)
            return Hutrichtung.Keine;

        if (NaheBei(pov, 0)) return Hutrichtung.Oben;
        if (NaheBei(pov, 9000)) return Hutrichtung.Rechts;
        if (NaheBei(pov, 18000)) return Hutrichtung.Unten;
        if (NaheBei(pov, 27000)) return Hutrichtung.Links;

        return Hutrichtung.Keine;
    }

    private static bool NaheBei(uint pov, uint richtung)
    {
        uint abstand = pov > richtung ? pov - richtung : richtung - pov;
        if (abstand > 18000)
            abstand = 36000 - abstand; // Trennstelle zwischen 35999 und 0
        return abstand < HutToleranz;
    }

    public static string Klartext(this Hutrichtung richtung) => richtung switch
    {
        Hutrichtung.Oben => "Hut oben",
        Hutrichtung.Rechts => "Hut rechts",
        Hutrichtung.Unten => "Hut unten",
        Hutrichtung.Links => "Hut links",
        _ => string.Empty,
    };
}

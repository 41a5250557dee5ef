/*
 * Keeps the nav radio's active and standby frequencies, changed by StandbySetzen and by Takt,
 * which takes the current flight time. Inside the switching window, the first Takt swaps an ILS
 * frequency to active. Each later standby selection in the window is swapped in once. The static
 * needle functions depend only on flight time and feed Demoflug's glide-path and localizer
 * offsets. Zuruecksetzen restores the start state.
 */
namespace FlightHelper.Core.Sim;

/// <summary>
/// Das Nav-Funkgerät des Demoflugs mit aktiver und vorgewählter Frequenz.
/// Im Anflug schaltet es einmal auf eine ILS-Frequenz um; eine danach neu
/// vorgewählte Frequenz wird im selben Zeitfenster ebenfalls übernommen.
/// </summary>
public sealed class DemoNavempfaenger
{
    public const double Ausgangsfrequenz = 108.3;

    /// <summary>ILS-Frequenz 109.9.</summary>
    public const double Ils15 = 109.9;

    /// <summary>ILS-Frequenz 110.3.</summary>
    public const double Ils26 = 110.3;

    /// <summary>Beginn des Umschaltfensters (Sekunden Flugzeit).</summary>
    public const double UmschaltenAb = 740;

    /// <summary>Ende des Umschaltfensters (Sekunden Flugzeit).</summary>
    public const double UmschaltenBis = 850;

    /// <summary>Die aktive Frequenz.</summary>
    public double Aktiv { get; private set; } = Ausgangsfrequenz;

    /// <summary>Die vorgewählte.</summary>
    public double Standby { get; private set; }

    /// <summary>
    /// The first Takt in the window sets this, and only Zuruecksetzen clears it, so the automatic
    /// switch happens once per flight.
    /// </summary>
    private bool _umgeschaltet;

    /// <summary>Wurde seit dem letzten Wechsel eine neue Frequenz vorgewählt?</summary>
    private bool _standbyNeu;

    /// <summary>Stellt die vorgewählte Frequenz ein (108 bis 118 MHz).</summary>
    public void StandbySetzen(double megaHertz)
    {
        // Values outside the band are clamped; for example, 120 becomes 118. The flag is set even
        // when the value is unchanged.
        Standby = Math.Clamp(megaHertz, 108, 118);
        _standbyNeu = true;
    }

    /// <param name="flugzeit">Zeit im Flug in Sekunden (0–900).</param>
    public void Takt(double flugzeit)
    {
        // Outside 740 to 850 s, Takt changes nothing.
        if (flugzeit < UmschaltenAb || flugzeit >= UmschaltenBis)
        {
            return;
        }

        if (!_umgeschaltet)
        {
            // With no ILS frequency preselected, 110.3 is placed in standby, while a preselected
            // 109.9 is kept. From the start state (active 108.3, standby 0) the swap leaves active
            // 110.3 and standby 108.3.
            if (!IstLandehilfe(Standby))
            {
                Standby = Ils26;
            }
            Wechseln();
            _umgeschaltet = true;
            return;
        }

        // Eine danach neu vorgewählte Frequenz wird ebenfalls übernommen.
        if (_standbyNeu)
        {
            // Wechseln clears the flag, so one selection triggers exactly one swap. A selection
            // made before the window is used up by the first switch.
            Wechseln();
        }
    }

    /// <summary>Vor jedem neuen Demoflug.</summary>
    public void Zuruecksetzen()
    {
        // Without this, _umgeschaltet would stay true from the last flight and the automatic
        // switch would not happen again.
        Aktiv = Ausgangsfrequenz;
        Standby = 0;
        _umgeschaltet = false;
        _standbyNeu = false;
    }

    /// <summary>Ist eine ILS-Frequenz aktiv?</summary>
    public bool HatLandekurs => IstLandehilfe(Aktiv);

    /// <summary>Gibt es in dieser Sekunde ein Signal zu zeigen?</summary>
    public bool HatSignal(double flugzeit) =>
        HatLandekurs && flugzeit > 600;

    /// <summary>Ausschlag der Landekursnadel.</summary>
    public static double Kursnadel(double flugzeit) =>
        Math.Clamp(45 * (1 - (flugzeit - UmschaltenAb) / ((UmschaltenBis - UmschaltenAb) / 2)), -6, 127);

    /// <summary>Ausschlag der Gleitwegnadel.</summary>
    public static double Gleitwegnadel(double flugzeit) =>
        Math.Clamp(-40 + (flugzeit - UmschaltenAb) * 0.6, -119, 4);

    private void Wechseln()
    {
        (Aktiv, Standby) = (Standby, Aktiv);
        _standbyNeu = false;
    }

    /// <summary>
    /// Frequencies are doubles, so they are compared within 0.005 MHz rather than with ==.
    /// </summary>
    private static bool IstLandehilfe(double mhz) =>
        Math.Abs(mhz - Ils15) < 0.005 || Math.Abs(mhz - Ils26) < 0.005;
}

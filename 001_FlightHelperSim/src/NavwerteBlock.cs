/*
 * Holds NAV frequencies in MHz, NAV1 signal flags as 0 or 1, and the CDI and GSI needle values.
 */
using System.Runtime.InteropServices;

namespace FlightHelper.Sim;
[StructLayout(LayoutKind.Sequential, Pack = 1)]
struct NavwerteBlock
{
    public double Nav1Aktiv;
    public double Nav1Standby;
    public double Nav2Aktiv;
    public double HatSignal;
    public double HatLandekurs;
    public double HatGleitweg;
    public double Kursnadel;
    public double Gleitwegnadel;
}

/*
 * Holds aileron and rudder trim in percent, then the elevator trim limits in degrees.
 */
using System.Runtime.InteropServices;

namespace FlightHelper.Sim;
[StructLayout(LayoutKind.Sequential, Pack = 1)]
struct TrimmwerteBlock
{
    public double Querruder;
    public double Seitenruder;
    public double HoehenGrenzeOben;
    public double HoehenGrenzeUnten;
}

/*
 * Holds five design speeds in knots, then the maximum rated engine RPM.
 */
using System.Runtime.InteropServices;

namespace FlightHelper.Sim;
[StructLayout(LayoutKind.Sequential, Pack = 1)]
struct MusterwerteBlock
{
    public double Vs0;
    public double Vs1;
    public double Vc;
    public double Takeoff;
    public double Climb;
    public double MaxRpm;
}

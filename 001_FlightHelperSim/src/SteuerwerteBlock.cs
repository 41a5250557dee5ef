/*
 * Holds brake, spoiler and propeller positions in percent, plus the fuel pump switch as 0 or 1.
 */
using System.Runtime.InteropServices;

namespace FlightHelper.Sim;
[StructLayout(LayoutKind.Sequential, Pack = 1)]
struct SteuerwerteBlock
{
    public double BremseLinks;
    public double BremseRechts;
    public double Stoerklappen;
    public double Propeller;
    public double Kraftstoffpumpe;
}

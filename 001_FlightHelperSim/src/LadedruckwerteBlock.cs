/*
 * Holds engine 1 manifold pressure in inHg for the Ladedruckwerte definition.
 */
using System.Runtime.InteropServices;

namespace FlightHelper.Sim;
[StructLayout(LayoutKind.Sequential, Pack = 1)]
struct LadedruckwerteBlock
{
    public double Ladedruck;
}

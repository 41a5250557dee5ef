/*
 * Declares a flat block of five doubles with a fixed byte layout.
 */
using System.Runtime.InteropServices;

namespace FlightHelper.Sim;
/// <summary>
/// Fields keep their declared order with no padding, so five 8-byte doubles take 40 bytes and
/// reordering fields shifts their offsets.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
struct ZusatzwerteBlock
{
    public double Gesamtgewicht;
    public double Hoechstgewicht;
    public double InWolke;
    public double Niederschlag;
    public double Eisansatz;

}

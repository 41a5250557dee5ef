/*
 * The facility records SimConnect sends for an airport detail and an ILS request, with one field per
 * Add in FacilityDefinitions, in the same order (fields the code never reads keep their slot).
 */
using System.Runtime.InteropServices;

namespace FlightHelper.Sim;

/// <summary>
/// Sequential with Pack = 1 places the fields back to back with no padding, so each offset is the
/// sum of the sizes before it. This layout has to mirror the packed record SimConnect delivers.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
struct AirportFacility
{
    /// <summary>
    /// ByValTStr with SizeConst 8 reads a fixed 8-byte ANSI buffer stored inline in the record, not
    /// a pointer to text elsewhere.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)] public string Icao;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string Name;
    public double Latitude;
    public double Longitude;
    public double Altitude;
    public int RunwayCount;
    public int FrequencyCount;
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
struct RunwayFacility
{
    public int PrimaryNumber;
    public int PrimaryDesignator;
    public int SecondaryNumber;
    public int SecondaryDesignator;
    public float HeadingTrue;
    public float LengthMeters;
    public float WidthMeters;
    /// <summary>
    /// Latitude starts at byte 28, after seven 4-byte fields. Default packing would pad it to byte
    /// 32 and shift every later field.
    /// </summary>
    public double Latitude;
    public double Longitude;
    public double AltitudeMeters;
    public float PatternAltitudeMeters;
    public int EdgeLights;
    public int CenterLights;
    public int PrimaryClosed;
    public int SecondaryClosed;
    public int PrimaryTakeoff;
    public int PrimaryLanding;
    public int SecondaryTakeoff;
    public int SecondaryLanding;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)] public string PrimaryIlsIcao;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)] public string PrimaryIlsRegion;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)] public string SecondaryIlsIcao;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)] public string SecondaryIlsRegion;
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
struct FrequencyFacility
{
    public int Type;
    public int FrequencyHz;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string Name;
}

/// <summary>
/// Eight ints and three floats take 44 bytes, so Name begins at byte 44 and the whole record is 108
/// bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
struct IlsFacility
{
    public int FrequencyHz;
    public int Type;
    public int LandingSystemCategory;
    public int IsNav;
    public int IsDme;
    public int HasGlideSlope;
    public int HasBackCourse;
    public int IsTrueReferenced;
    public float Localizer;
    public float GlideSlope;
    public float MagVar;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string Name;
}

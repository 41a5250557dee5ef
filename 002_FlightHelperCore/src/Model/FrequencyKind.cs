/*
 * Sixteen kinds of radio station, with None as the zero default for a frequency that has no
 * assigned kind.
 */
namespace FlightHelper.Core.Model;

/// <summary>Art der Funkstelle, um passende Wortwendungen zu wählen.</summary>
public enum FrequencyKind
{
    None,
    Atis,
    Multicom,
    Unicom,
    Ctaf,
    Ground,
    Tower,
    Clearance,
    Approach,
    Departure,
    Center,
    Fss,
    Awos,
    Asos,
    ClearancePreTaxi,
    RemoteClearance
}

/*
 * Holds one radio frequency as an immutable record of kind, value in megahertz and name, and maps
 * the kind to a short display label.
 */
namespace FlightHelper.Core.Model;

/// <summary>Eine Funkfrequenz mit Art und Name.</summary>
public sealed record FrequencyInfo(FrequencyKind Kind, double Megahertz, string Name)
{
    /// <summary>
    /// Labels are uppercase and partly German, so ground shows as ROLLKONTROLLE and tower as TURM;
    /// any kind outside the listed members, such as a cast unknown number, falls back to FUNK.
    /// </summary>
    public string KindLabel => Kind switch
    {
        FrequencyKind.Atis => "ATIS",
        FrequencyKind.Multicom => "MULTICOM",
        FrequencyKind.Unicom => "UNICOM",
        FrequencyKind.Ctaf => "CTAF",
        FrequencyKind.Ground => "ROLLKONTROLLE",
        FrequencyKind.Tower => "TURM",
        FrequencyKind.Clearance => "CLEARANCE",
        FrequencyKind.Approach => "ANFLUG",
        FrequencyKind.Departure => "ABFLUG",
        FrequencyKind.Center => "CENTER",
        FrequencyKind.Fss => "FSS",
        FrequencyKind.Awos => "AWOS",
        FrequencyKind.Asos => "ASOS",
        FrequencyKind.ClearancePreTaxi => "CPT",
        FrequencyKind.RemoteClearance => "GCO",
        _ => "FUNK",
    };
}

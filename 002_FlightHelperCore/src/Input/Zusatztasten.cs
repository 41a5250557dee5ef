/*
 * Modifier key bits are distinct powers of two, so they combine with OR: Strg | Umschalt gives 6.
 */
namespace FlightHelper.Core.Input;

/// <summary>Zusatztasten als Maske.</summary>
public static class Zusatztasten
{
    public const uint Alt = 1;
    public const uint Strg = 2;
    public const uint Umschalt = 4;
    public const uint Windows = 8;
}

/*
 * Five outcomes of a licence check, from Valid to Forged.
 */
namespace Licensing;

/// <summary>Ergebnis der Lizenzprüfung.</summary>
public enum LicenseResult
{
    Valid,
    Missing,
    Unreadable,
    WrongProduct,
    Forged
}

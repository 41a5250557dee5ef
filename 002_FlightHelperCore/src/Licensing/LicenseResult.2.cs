namespace Licensing;

/// <summary>
/// Ergebnis der Lizenzprüfung.
/// </summary>
public enum LicenseResult { Valid, Missing, Unreadable, WrongProduct, Forged }

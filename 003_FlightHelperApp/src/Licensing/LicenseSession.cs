/*
 * Holds this machine's licence state by checking the licence file in the data folder against a
 * fixed public key and the product name. The check runs on construction and after every change.
 * Import checks a given file, copies it over the stored one only when valid and then reloads;
 * Remove deletes the stored file and reloads. Status therefore always describes the file on disk.
 */
using System.IO;

using Licensing;

using FlightHelper.Core;

namespace FlightHelper.App.Licensing;

/// <summary>
/// Wo die Lizenz auf diesem Rechner liegt — und wie sie dort geholt wird.
///
/// Absichtlich simpel: eine Datei in der Datenablage, geprüft mit einem öffentlichen Schlüssel.
/// Kein Konto, kein Server.
/// </summary>
public sealed class LicenseSession
{
    public const string ProductName = "msfs24-flighthelper";

    private const string PublicKey =
        "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAExls5CeX26mkKuemyBgyjlbEOVSBHLuxE1yGg0XC296ys4hE+BTENnJHdWLm4AqWLP243TM4CsYgzcu5SvFvDEg==";

    private readonly LicenseVerifier _verifier = new(PublicKey);

    public static string FilePath => Datenablage.Datei("lizenz.lizenz");

    public LicenseResult Status { get; private set; } = LicenseResult.Missing;
    public LicenseFile? License { get; private set; }
    public bool IsLicensed => Status == LicenseResult.Valid;

    public string StatusText => Status == LicenseResult.Valid && License is not null
        ? FlightHelper.Core.Sprachen.Sprache.T("Lizenziert für {0} · ausgestellt am {1}", License.IssuedTo, License.IssuedOn)
        : LicenseVerifier.Describe(Status);

    public LicenseSession() => Reload();

    public void Reload()
    {
        Status = _verifier.CheckFile(FilePath, ProductName, out var license);
        // The parsed licence is kept only when valid, so StatusText never shows details from a
        // rejected file.
        License = Status == LicenseResult.Valid ? license : null;
    }

    /// <summary>Die vorgelegte Datei prüfen und, wenn sie gültig ist, übernehmen.</summary>
    public LicenseResult Import(string sourcePath)
    {
        // The source is checked before copying, so an invalid file never replaces a working
        // licence.
        var result = _verifier.CheckFile(sourcePath, ProductName, out _);
        if (result != LicenseResult.Valid) return result;
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
            File.Copy(sourcePath, FilePath, overwrite: true);
        }
        catch (IOException) { return LicenseResult.Unreadable; }
        Reload();
        return Status;
    }

    /// <summary>Lizenz dieses Rechners zurücknehmen.</summary>
    public void Remove()
    {
        try { if (File.Exists(FilePath)) File.Delete(FilePath); }
        catch (IOException) { }
        Reload();
    }
}

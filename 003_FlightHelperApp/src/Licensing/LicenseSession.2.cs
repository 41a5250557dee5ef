using System;
using System.IO;
using Licensing;

namespace FlightHelper.App.Licensing;

/// <summary>
/// Hält die geprüfte Lizenz für die ganze Anwendung.
/// </summary>
/// <remarks>
/// Die Prüfung passiert hier an genau einer Stelle, beim Start und nachdem der Anwender
/// die Lizenz eingelesen hat. Die Oberfläche fragt nur noch diesen Stand ab, sie prüft
/// nichts selbst.
/// </remarks>
public sealed class LicenseSession
{
    /// <summary>
    /// Der öffentliche Schlüssel, gegen den die Signatur einer Lizenz geprüft wird.
    /// </summary>
    /// <remarks>
    /// Wer hier einen anderen hinterlegt, prüft gegen ein Schloss, das zu einem anderen
    /// Schlüsselbund gehört. Den zugehörigen privaten Schlüssel braucht nur der, der
    /// Lizenzen erteilt.
    /// </remarks>
    private const string PublicKey =
        "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAExls5CeX26mkKuemyBgyjlbEOVSBHLuxE1yGg0XC296ys"
        + "4hE+BTENnJHdWLm4AqWLP243TM4CsYgzcu5SvFvDEg==";

    /// <summary>Der Produktname, für den die Lizenzen erteilt werden.</summary>
    public const string ProductName = "msfs24-flighthelper";

    public static string FilePath { get; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
        "MSFS24FlightHelper", "lizenz.lizenz");

    private readonly LicenseVerifier _verifier = new(PublicKey);

    public LicenseResult Status { get; private set; } = LicenseResult.Missing;
    public LicenseFile? License { get; private set; }

    public bool IsLicensed => Status == LicenseResult.Valid;

    /// <summary>Satz für die Anzeige, der jeden Fall nennt.</summary>
    public string StatusText => Status == LicenseResult.Valid && License is not null
        ? $"Lizenziert für {License.IssuedTo} · ausgestellt am {License.IssuedOn}"
        : LicenseVerifier.Describe(Status);

    public LicenseSession() => Reload();

    /// <summary>Liest die abgelegte Lizenz und prüft sie gegen den fest im Programm hinterlegten Schlüssel.</summary>
    public void Reload()
    {
        Status = _verifier.CheckFile(FilePath, ProductName, out var license);
        License = Status == LicenseResult.Valid ? license : null;
    }

    /// <summary>
    /// Prüft eine angebotene Datei und legt sie nur ab, wenn sie passt.
    /// </summary>
    /// <remarks>
    /// So steht nie eine kaputte oder fremde Datei an der Stelle, die beim nächsten Start
    /// gelesen wird.
    /// </remarks>
    public LicenseResult Import(string sourcePath)
    {
        var result = _verifier.CheckFile(sourcePath, ProductName, out _);
        if (result != LicenseResult.Valid)
        {
            return result;
        }

        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
            File.Copy(sourcePath, FilePath, overwrite: true);
        }
        catch (IOException)
        {
            return LicenseResult.Unreadable;
        }

        Reload();
        return Status;
    }

    /// <summary>Entfernt eine abgelegte Lizenz und prüft danach den Stand neu.</summary>
    public void Remove()
    {
        try
        {
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
        }
        catch (IOException)
        {
        }

        Reload();
    }
}

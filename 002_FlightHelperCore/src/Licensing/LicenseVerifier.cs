/*
 * Checks a licence file against a fixed public key (base64 SubjectPublicKeyInfo, ECDSA P-256) and the
 * product name. Offline, no account, no server; only whoever issues licences holds the private key.
 */
using System.Security.Cryptography;
using System.Text.Json;
using FlightHelper.Core.Sprachen;

namespace Licensing;

public sealed class LicenseVerifier
{
    private readonly ECDsa _key = ECDsa.Create();

    public LicenseVerifier(string publicKeyBase64) =>
        _key.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKeyBase64), out _);

    /// <summary>Prüft die Datei; wirft nie. <paramref name="license"/> ist nur bei Valid gesetzt.</summary>
    public LicenseResult CheckFile(string path, string productName, out LicenseFile? license)
    {
        license = null;
        if (!File.Exists(path)) return LicenseResult.Missing;

        LicenseFile datei;
        byte[] signatur;
        try
        {
            datei = LicenseFile.Parse(File.ReadAllText(path));
            signatur = Convert.FromBase64String(datei.Signature);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or JsonException
                                      or FormatException or NotSupportedException)
        {
            return LicenseResult.Unreadable;
        }

        if (!_key.VerifyData(datei.SignedData, signatur, HashAlgorithmName.SHA256)) return LicenseResult.Forged;
        if (datei.Product != productName) return LicenseResult.WrongProduct;

        license = datei;
        return LicenseResult.Valid;
    }

    /// <summary>Ein Satz je Ergebnis, für Statuszeile und Fehlermeldung.</summary>
    public static string Describe(LicenseResult result) => result switch
    {
        LicenseResult.Valid => Sprache.T("Die Lizenz ist gültig."),
        LicenseResult.Missing => Sprache.T("Keine Lizenz eingelesen."),
        LicenseResult.Unreadable => Sprache.T("Die Lizenzdatei lässt sich nicht lesen oder ist beschädigt."),
        LicenseResult.WrongProduct => Sprache.T("Die Lizenz gilt für ein anderes Produkt."),
        LicenseResult.Forged => Sprache.T("Die Signatur der Lizenz stimmt nicht — die Datei wurde verändert oder stammt nicht vom Hersteller."),
        _ => result.ToString(),
    };
}

/*
 * Checks that LicenseVerifier turns away every license file that is absent, malformed or signed
 * with another key, each with its own result and without a license object.
 */
using System.Security.Cryptography;
using System.Text;
using Licensing;

namespace FlightHelper.Tests;

// Refusals only: no key, file or signature here passes against the app's public key.
public class LicensingTests
{
    // The app's public key (003_FlightHelperApp/src/Licensing/LicenseSession.cs).
    private const string AppKey =
        "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAExls5CeX26mkKuemyBgyjlbEOVSBHLuxE1yGg0XC296ys"
        + "4hE+BTENnJHdWLm4AqWLP243TM4CsYgzcu5SvFvDEg==";
    /// <summary>
    /// The product name the verifier is asked for, which each test file also names.
    /// </summary>
    private const string Product = "msfs24-flighthelper";

    /// <summary>
    /// Writes the text to a fresh temporary file, or writes nothing when the text is null so the
    /// file is absent. It then runs the check and deletes the file in any case; File.Delete does
    /// not throw when nothing was written.
    /// </summary>
    private static LicenseResult Check(string? text, out LicenseFile? license)
    {
        var path = Path.Combine(Path.GetTempPath(), $"lic-{Guid.NewGuid():N}.lizenz");
        if (text != null) File.WriteAllText(path, text);
        try { return new LicenseVerifier(AppKey).CheckFile(path, Product, out license); }
        finally { File.Delete(path); }
    }

    [Fact]
    public void MissingFile_IsMissing()
    {
        Assert.Equal(LicenseResult.Missing, Check(null, out var license));
        Assert.Null(license);
    }

    /// <summary>
    /// Covers empty text, text that is not JSON, JSON null, a missing issuedOn, a null issuedTo, a
    /// date not in year-month-day form and a signature that is not Base64.
    /// </summary>
    [Theory]
    [InlineData("")]
    [InlineData("kein json")]
    [InlineData("null")]
    [InlineData("""{"product":"msfs24-flighthelper","issuedTo":"A","signature":"AAAA"}""")]
    [InlineData("""{"product":"msfs24-flighthelper","issuedTo":null,"issuedOn":"2026-01-02","signature":"AAAA"}""")]
    [InlineData("""{"product":"msfs24-flighthelper","issuedTo":"A","issuedOn":"2.1.2026","signature":"AAAA"}""")]
    [InlineData("""{"product":"msfs24-flighthelper","issuedTo":"A","issuedOn":"2026-01-02","signature":"kein base64!"}""")]
    public void MalformedFile_IsUnreadable(string text)
    {
        Assert.Equal(LicenseResult.Unreadable, Check(text, out var license));
        Assert.Null(license);
    }

    [Fact]
    public void WellFormedFile_SignedWithAnotherKey_IsForged()
    {
        using var fremd = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        // Signs the product, holder and date joined by newlines with a freshly made P-256 key,
        // matching the fields written into the JSON below.
        var signatur = fremd.SignData(Encoding.UTF8.GetBytes($"{Product}\nA\n2026-01-02"), HashAlgorithmName.SHA256);
        var text = $$"""{"product":"{{Product}}","issuedTo":"A","issuedOn":"2026-01-02","signature":"{{Convert.ToBase64String(signatur)}}"}""";

        Assert.Equal(LicenseResult.Forged, Check(text, out var license));
        Assert.Null(license);
        // A signature of the wrong length is refused the same way, without throwing.
        Assert.Equal(LicenseResult.Forged, Check(text.Replace(Convert.ToBase64String(signatur), "AAAA"), out _));
    }
}

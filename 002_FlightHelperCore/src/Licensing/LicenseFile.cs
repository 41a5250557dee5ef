/*
 * A licence file (*.lizenz): a small JSON object with the product, the licensee, the issue date and a base64
 * ECDSA P-256 / SHA-256 signature (IEEE P1363, r‖s) over the three fields, joined by line feeds.
 */
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace Licensing;

/// <summary>Inhalt einer Lizenzdatei.</summary>
public sealed record LicenseFile(string Product, string IssuedTo, DateOnly IssuedOn, string Signature)
{
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web)
    {
        RespectNullableAnnotations = true,
        RespectRequiredConstructorParameters = true,
    };

    /// <summary>What the signature covers: product, licensee and date (yyyy-MM-dd), one per line, UTF-8.</summary>
    public byte[] SignedData => Encoding.UTF8.GetBytes(
        $"{Product}\n{IssuedTo}\n{IssuedOn.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}");

    /// <summary>Parses the file's text; throws JsonException when it is no complete licence.</summary>
    internal static LicenseFile Parse(string text) =>
        JsonSerializer.Deserialize<LicenseFile>(text, Json) ?? throw new JsonException("Keine Lizenz.");
}

using System.Diagnostics;
using System.IO;

namespace FlightHelper.App.Remote;

/// <summary>
/// Natürliche deutsche Stimme über Piper.
///
/// Piper liest den Text auf der Standardeingabe und legt das WAV auf die Platte – er spricht nicht
/// selbst. Das WAV wird als Speicherstrom zurückgegeben.
/// </summary>
public static class PiperVoice
{
    /// <summary>
    /// Die Stimmen im Ordner; die beste Güte zuerst.
    /// </summary>
    public static IReadOnlyList<string> Models { get; } = FindModels();
    public static string? ExecutablePath { get; } = FindExecutable();

    public static bool IsAvailable => ExecutablePath is not null;

    /// <summary>
    /// Spricht und gibt ein spielbares WAV zurück; null, wenn Piper fehlt oder scheitert.
    /// </summary>
    public static async Task<MemoryStream?> SynthesizeAsync(string modelPath, string text, CancellationToken token)
    {
        if (ExecutablePath is null) return null;

        // Piper liest den Text von der Standardeingabe, schreibt das WAV aber EINMAL am Stück
        // in eine Datei – es streamt nicht auf die Ausgabe. Deshalb holt FlightHelper ihn
        // von der Platte, sobald der Vorgang beendet ist.
        var tempDatei = Path.Combine(Path.GetTempPath(), $"flighthelper_{Guid.NewGuid():N}.wav");

        try
        {
            var start = new ProcessStartInfo
            {
                FileName = ExecutablePath,
                WorkingDirectory = Path.GetDirectoryName(ExecutablePath)!,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true,
            };
            start.ArgumentList.Add("--model");
            start.ArgumentList.Add(modelPath);
            start.ArgumentList.Add("--output_file");
            start.ArgumentList.Add(tempDatei);
            start.ArgumentList.Add("--quiet");

            using var process = Process.Start(start);
            if (process is null) return null;
            // Beim Abbruch endet auch der Sprachprozess, statt allein weiterzulaufen.
            using var abbruch = token.Register(() => { try { process.Kill(); } catch { } });

            var ausgabe = process.StandardOutput.ReadToEndAsync(token);
            var fehler = process.StandardError.ReadToEndAsync(token);

            await process.StandardInput.WriteLineAsync(text.AsMemory(), token);
            process.StandardInput.Close();
            await process.WaitForExitAsync(token);
            await ausgabe;
            await fehler;

            if (!File.Exists(tempDatei)) return null;

            var immutableInhalt = await File.ReadAllBytesAsync(tempDatei, token);
            if (immutableInhalt.Length < 44) return null;      // kleiner als ein Kopf

            return new MemoryStream(immutableInhalt);
        }
        catch (Exception)
        {
            return null;
        }
        finally
        {
            try { if (File.Exists(tempDatei)) File.Delete(tempDatei); } catch (Exception) { }
        }
    }

    // ---------------------------------------------------------------
    // Stimmen
    // ---------------------------------------------------------------

    // high → medium → low → x_low
    private static int QualityRank(string modelPath)
    {
        var stimme = Path.GetFileNameWithoutExtension(modelPath).ToLowerInvariant();
        if (stimme.EndsWith("-high")) return 4;
        if (stimme.EndsWith("-medium")) return 3;
        if (stimme.EndsWith("-low")) return 2;
        return 1;
    }

    /// <summary>
    /// Aus „de_DE-stimme-high.onnx“ wird „Stimme (hohe Güte)“.
    /// Was sich nicht einordnen lässt, steht roh da – der Benutzer erkennt die Datei immer noch.
    /// </summary>
    public static string DisplayName(string modelPath)
    {
        var dateiname = Path.GetFileNameWithoutExtension(modelPath);
        var teile = dateiname.Split('-');
        if (teile.Length < 3) return dateiname;

        return $"{PrettyName(teile[1])} ({Quality(teile[2])})";
    }

    private static string PrettyName(string raw) => string.Join(' ',
        raw.Split('_', StringSplitOptions.RemoveEmptyEntries)
           .Select(w => char.ToUpperInvariant(w[0]) + w[1..])
           .Select(w => w.Length == 1 ? w + "." : w));

    private static string Quality(string raw) => raw.ToLowerInvariant() switch
    {
        "high" => "hohe Güte",
        "medium" => "mittlere Güte",
        "low" => "schnell",
        "x_low" => "sehr klein",
        _ => raw,
    };

    private static string? FindExecutable()
    {
        foreach (var ordner in SearchFolders())
        {
            var kandidat = Path.Combine(ordner, "piper", "piper.exe");
            if (File.Exists(kandidat)) return kandidat;
        }
        return null;
    }

    private static IReadOnlyList<string> FindModels()
    {
        foreach (var ordner in SearchFolders())
        {
            var stimmen = Path.Combine(ordner, "stimmen");
            if (!Directory.Exists(stimmen)) continue;

            var gefunden = Directory.EnumerateFiles(stimmen, "*.onnx")
                                    .OrderByDescending(QualityRank).ThenBy(f => f)
                                    .ToList();
            if (gefunden.Count > 0) return gefunden;
        }
        return Array.Empty<string>();
    }

    /// <summary>
    /// Sucht „tools/piper“ im Programmordner und in bis zu sieben Ordnern darüber.
    /// </summary>
    private static IEnumerable<string> SearchFolders()
    {
        var ordner = AppContext.BaseDirectory;
        for (var i = 0; i < 8 && ordner is not null; i++)
        {
            yield return Path.Combine(ordner, "tools", "piper");
            ordner = Path.GetDirectoryName(ordner.TrimEnd(Path.DirectorySeparatorChar));
        }
    }
}

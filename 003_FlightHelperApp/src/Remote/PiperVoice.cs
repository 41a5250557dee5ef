/*
 * Finds the Piper executable and its voice models once, the first time the class is used, by
 * searching tools\piper folders in the application directory and in up to seven parent
 * directories. SynthesizeAsync starts Piper with a model and a temporary output file and writes
 * the text to its standard input. It waits for the process to exit, reads the WAV into memory and
 * deletes the temporary file. Models are sorted by the quality suffix in their file names, and
 * DisplayName turns a file name into a readable voice label.
 */
using FlightHelper.Core.Sprachen;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FlightHelper.App.Remote;

/// Erzeugt Durchsagen mit einer mitgelieferten Piper-Stimme. Die Sprachausgabe übernimmt
/// das Piper-Programm, das als eigener Prozess mit Startparametern aufgerufen wird.
public static class PiperVoice
{
    /// <summary>
    /// Resolved only once, so files added after startup are not seen until the next start.
    /// </summary>
    public static string? ExecutablePath { get; } = FindExecutable();
    public static IReadOnlyList<string> Models { get; } = FindModels();
    public static bool IsAvailable => ExecutablePath is not null;

    /// Erzeugt die gesamte Durchsage und gibt sie als Tondokument (WAV) zurück;
    /// null, wenn Piper fehlt oder keine brauchbare Datei entsteht.
    public static async Task<MemoryStream?> SynthesizeAsync(string modelPath, string text, CancellationToken token)
    {
        if (ExecutablePath is null) return null;
        // Each call gets its own temporary file name, so calls running at the same time do not
        // overwrite each other's output.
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
                CreateNoWindow = true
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

            // Both output pipes start draining before the text is written, so the child cannot
            // block on a full pipe while this method waits for it to exit.
            var ausgabe = process.StandardOutput.ReadToEndAsync(token);
            var fehler = process.StandardError.ReadToEndAsync(token);
            await process.StandardInput.WriteLineAsync(text.AsMemory(), token);
            // Closing the input marks the end of the text, so Piper can finish and exit.
            process.StandardInput.Close();

            // On cancellation the registered callback kills the process, and the
            // OperationCanceledException that follows is caught and returns null.
            await process.WaitForExitAsync(token);
            await Task.WhenAll(ausgabe, fehler);

            if (!File.Exists(tempDatei)) return null;
            var bytes = await File.ReadAllBytesAsync(tempDatei, token);
            // Files shorter than 44 bytes count as unusable. Otherwise the bytes are copied into
            // memory because the temporary file is deleted in finally.
            return bytes.Length < 44 ? null : new MemoryStream(bytes);
        }
        catch
        {
            return null;
        }
        finally
        {
            // Failures to delete are ignored, and the file then stays in the temp folder.
            try { if (File.Exists(tempDatei)) File.Delete(tempDatei); } catch { }
        }
    }

    /// Rang einer Stimmdatei nach Güte: hohe Güte zuerst, sonst eine beliebige Stimme.
    private static int QualityRank(string modelPath)
    {
        // For example "de_DE-voice-medium.onnx" ranks 3. Names without a known suffix rank 1.
        var name = Path.GetFileNameWithoutExtension(modelPath).ToLowerInvariant();
        if (name.EndsWith("-high")) return 4;
        if (name.EndsWith("-medium")) return 3;
        if (name.EndsWith("-low")) return 2;
        return 1;
    }

    /// Anzeigename einer Stimmdatei aus Stimmname und Güte.
    public static string DisplayName(string modelPath)
    {
        var raw = Path.GetFileNameWithoutExtension(modelPath);
        var teile = raw.Split('-');
        // For example "en_US-john_q-high" splits into three parts and gives "John Q." plus the
        // translated quality text in brackets. Names with fewer than three parts are shown raw.
        return teile.Length < 3 ? raw : $"{PrettyName(teile[1])} ({Quality(teile[2])})";
    }

    private static string PrettyName(string raw)
    {
        // RemoveEmptyEntries guarantees w[0] exists. Each part is capitalised, and single letters
        // get a period.
        var worte = raw.Split('_', StringSplitOptions.RemoveEmptyEntries)
            .Select(w => char.ToUpperInvariant(w[0]) + w[1..])
            .Select(w => w.Length == 1 ? w + "." : w);
        return string.Join(' ', worte);
    }

    private static string Quality(string raw) => raw.ToLowerInvariant() switch
    {
        "high" => Sprache.T("hohe Güte"),
        "medium" => Sprache.T("mittlere Güte"),
        "low" => Sprache.T("schnell"),
        "x_low" => Sprache.T("sehr klein"),
        _ => raw
    };

    private static string? FindExecutable()
    {
        foreach (var folder in SearchFolders())
        {
            // Expected one level deeper, as <folder>\piper\piper.exe.
            var pfad = Path.Combine(folder, "piper", "piper.exe");
            if (File.Exists(pfad)) return pfad;
        }
        return null;
    }

    private static IReadOnlyList<string> FindModels()
    {
        foreach (var folder in SearchFolders())
        {
            var ordner = Path.Combine(folder, "stimmen");
            if (!Directory.Exists(ordner)) continue;
            // The first folder holding any .onnx file wins. Files are sorted by highest rank, then
            // by path, so Models[0] is the best voice found.
            var modelle = Directory.EnumerateFiles(ordner, "*.onnx")
                .OrderByDescending(QualityRank).ThenBy(f => f).ToList();
            if (modelle.Count > 0) return modelle;
        }
        return [];
    }

    private static IEnumerable<string> SearchFolders()
    {
        var dir = AppContext.BaseDirectory;
        // At most 8 levels are tried. For example a base directory ending in "\bin\" yields
        // "...\bin\tools\piper" and then "...\tools\piper", and the walk stops early once
        // GetDirectoryName returns null.
        for (var i = 0; i < 8 && dir is not null; i++)
        {
            yield return Path.Combine(dir, "tools", "piper");
            // TrimEnd is needed because GetDirectoryName of a path ending in a separator returns
            // that same directory and would not step up.
            dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
        }
    }
}

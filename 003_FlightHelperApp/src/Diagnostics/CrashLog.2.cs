using System;
using System.IO;

namespace FlightHelper.App.Diagnostics;

/// <summary>
/// Schreibt alles, was unbehandelt abstürzen würde, in eine Datei, bevor es untergeht.
/// </summary>
/// <remarks>
/// WPF schließt beim unbehandelten Absturz das Fenster, ohne zu sagen, was geschah.
/// </remarks>
public static class CrashLog
{
    public static string FilePath { get; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
        "MSFS24FlightHelper", "fehler.log");

    /// <summary>Hängt eine Ausnahme mit Zeit und Quelle an. Stürzt selbst nicht ab.</summary>
    public static void Write(string source, Exception exception)
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
            File.AppendAllText(FilePath, $"\n===== {DateTimeOffset.Now:yyyy-MM-dd HH:mm:ss} — {source} =====\n{exception}\n");
        }
        catch (Exception)
        {
            // Das Protokollieren eines Fehlers darf selbst keinen Absturz auslösen.
        }
    }
}

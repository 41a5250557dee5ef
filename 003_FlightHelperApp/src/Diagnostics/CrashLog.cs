/*
 * Appends each unhandled exception to a log in the data folder, as a block headed by the local
 * time and the source, followed by the exception's full text with its stack trace. Any failure
 * while writing is caught, so the caller's crash handling carries on.
 */
using System.IO;

using FlightHelper.Core;

namespace FlightHelper.App.Diagnostics;

/// <summary>
/// Ungefangene Ausnahmen nicht verlieren: Sie werden mit Zeit und Quelle an eine Datei in der
/// Datenablage angehängt, in der auch die Lizenz liegt.
/// </summary>
public static class CrashLog
{
    public static string FilePath => Datenablage.Datei("fehler.log");

    public static void Write(string source, Exception exception)
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
            File.AppendAllText(FilePath,
                $"\n===== {DateTimeOffset.Now:yyyy-MM-dd HH:mm:ss} — {source} =====\n{exception}\n");
        }
        catch (Exception) { /* das Loggen darf nicht selbst scheitern */ }
    }
}

/*
 * Reads and writes AppSettings as indented JSON in the app's data folder, with enums as names;
 * neither direction throws, so a broken or unreadable file quietly means defaults.
 */
using System.IO;
using System.Text.Json;
using FlightHelper.Core;

namespace FlightHelper.App.Settings;

public static class SettingsStore
{
    public static string FilePath => Datenablage.Datei("settings.json");

    private static readonly JsonSerializerOptions Options = new()
    {
        WriteIndented = true,
        Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() }
    };

    public static AppSettings Load()
    {
        try
        {
            if (!File.Exists(FilePath)) return new AppSettings();
            var json = File.ReadAllText(FilePath);
            // A file holding only null also falls back to defaults.
            return JsonSerializer.Deserialize<AppSettings>(json, Options) ?? new AppSettings();
        }
        catch (Exception)
        {
            return new AppSettings();
        }
    }

    public static void Save(AppSettings settings)
    {
        try
        {
            // Creates the folder first so the first save succeeds; any failure is dropped.
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(settings, Options));
        }
        catch (Exception)
        {
            // ignore
        }
    }
}

/*
 * Defines the settings tree that SettingsStore turns to and from JSON, with window placement,
 * overlays, joystick and key bindings, views and colour scheme. Nested setting objects start as
 * new instances, so a file that leaves them out still loads with usable defaults. Load falls back
 * to a fresh AppSettings when the file is missing, holds JSON null or cannot be read. Save creates
 * the folder first, then writes indented JSON. Enums are written as names rather than numbers.
 */
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using FlightHelper.App.Remote;
using FlightHelper.Core.Ansichten;
using FlightHelper.Core.Darstellung;

namespace FlightHelper.App.Settings;

/// <summary>A window's outer rectangle and whether it was maximised.</summary>
public sealed class WindowPlacementSetting
{
	public int Left { get; set; }
	public int Top { get; set; }
	public int Right { get; set; }
	public int Bottom { get; set; }
	/// <summary>
	/// Width and Height are derived and read-only, e.g. Left 100 and Right 900 give Width 800; the
	/// serializer writes them but ignores them when reading.
	/// </summary>
	public int Width => Right - Left;
	public int Height => Bottom - Top;

	/// <summary>A <c>SW_*</c> value.</summary>
	public int ShowCmd { get; set; } = 1; // SW_NORMAL
}

public sealed class AppSettings
{
	public WindowPlacementSetting? Window { get; set; }

	public string? StartMonitorDevice { get; set; }

	public bool FollowFlightPhase { get; set; } = true;
	public OverlaySettings Overlays { get; set; } = new();

	public string? VoiceName { get; set; }

	public JoystickSettings Joystick { get; set; } = new();

	public List<Steuerungseintrag> Steuerungsblatt { get; set; } = new();
	public AnsichtsEinstellungen Ansichten { get; set; } = new();
	public List<Tastenbelegung> Tastenkuerzel { get; set; } = new();

	public bool ErklaerungenZeigen { get; set; } = true;

	public Darstellungseinstellungen Darstellung { get; set; } = new();

	public double VoiceMinimumConfidence { get; set; } = 0.4;
}

/// <summary>Das Farbschema der Anzeige, benannt oder aus eigenen Farben.</summary>
public sealed class Darstellungseinstellungen
{
	public string SchemaName { get; set; } = Farbschemata.Werk.Name;
	public string? EigenerGrund { get; set; }
	public string? EigeneLinie { get; set; }
	public string? EigenesSignal { get; set; }

	/// <summary>
	/// True as soon as any one of the three custom colours passes Farbschema.Gueltig.
	/// </summary>
	public bool HatEigene =>
		Farbschema.Gueltig(EigenerGrund) || Farbschema.Gueltig(EigeneLinie) || Farbschema.Gueltig(EigenesSignal);

	/// <summary>
	/// Exact, case-sensitive match; Schema uses it to choose between the custom template filled
	/// with the three colours and a lookup by name.
	/// </summary>
	public bool IstEigen => SchemaName == "Eigene Farben";

	public Farbschema Schema() =>
		IstEigen ? Farbschemata.EigenVorlage.Mit(EigenerGrund, EigeneLinie, EigenesSignal) : Farbschemata.MitNamen(SchemaName);
}

public sealed class AnsichtsEinstellungen
{
	public string? Aktive { get; set; }
	public bool FolgtFlugphase { get; set; }
	public List<Ansicht> Liste { get; set; } = new();
	public List<Kachelart>? BekannteKacheln { get; set; }
	public bool Kompakt { get; set; }
	public double Schriftgroesse { get; set; } = 1.0;

	[JsonConverter(typeof(JsonStringEnumConverter))]
	public Anordnung Anordnung { get; set; }
}

public sealed class Steuerungseintrag
{
	public string Kennung { get; set; } = string.Empty;
	public string Geraet { get; set; } = string.Empty;
	public string Taste { get; set; } = string.Empty;
	public string Wirkung { get; set; } = string.Empty;
	public DateTimeOffset Zeitpunkt { get; set; } = DateTimeOffset.Now;

	public bool SelbstEingetragen { get; set; }
}

public sealed class JoystickBelegung
{
	public string Kennung { get; set; } = string.Empty;
	public string Geraet { get; set; } = string.Empty;
	public string Taste { get; set; } = string.Empty;
	[JsonConverter(typeof(JsonStringEnumConverter))]
	public AppCommand Befehl { get; set; }
}

public sealed class Tastenbelegung
{
	[JsonConverter(typeof(JsonStringEnumConverter))]
	public AppCommand Befehl { get; set; }
	public uint Zusatztasten { get; set; }
	public uint Taste { get; set; }
}

public sealed class JoystickSettings
{
	public bool Enabled { get; set; } = true;
	public List<JoystickBelegung> Belegungen { get; set; } = new();
}

public sealed class OverlaySettings
{
	public bool Enabled { get; set; } = false;
	public List<string> Sichtbar { get; set; } = new();
	public Dictionary<string, WindowPlacementSetting> Lagen { get; set; } = new();

	public double Opacity { get; set; } = 0.85;

	public const double KleinsteSkalierung = 0.75;
	public const double GroesteSkalierung = 1.25;
	public const double Skalierungsschritt = 0.05;

	/// <summary>
	/// Stored values are clamped again on read, so a hand-edited 2.0 acts as 1.25, and a missing
	/// key means 1.
	/// </summary>
	public Dictionary<string, double> Skalierung { get; set; } = new();

	/// <summary>Die wirkliche Skalierung einer Ansicht; ohne einen eigenen Wert gilt 1.</summary>
	public double SkalierungVon(string art) =>
		Skalierung.TryGetValue(art, out var wert) ? Math.Clamp(wert, KleinsteSkalierung, GroesteSkalierung) : 1.0;

	public void SkalierungSetzen(string art, double wert)
	{
		// Clamps, then snaps to the nearest 0.05 step, e.g. 0.83 → 16.6 steps → 17 → 0.85.
		double gerundet = Math.Round(Math.Clamp(wert, KleinsteSkalierung, GroesteSkalierung) / Skalierungsschritt) * Skalierungsschritt;
		// A value within half a step of 1 removes the entry instead of storing it, keeping the
		// dictionary free of default scales, e.g. 1.02 snaps to 1.0 and is dropped.
		if (Math.Abs(gerundet - 1.0) < Skalierungsschritt / 2)
		{ Skalierung.Remove(art); return; }
		// Rounding to two places strips floating residue left by the multiplication, such as
		// 0.8500000000000001.
		Skalierung[art] = Math.Round(gerundet, 2);
	}
}

/// <summary>
/// Reads and writes <see cref="AppSettings"/> as JSON under
/// %APPDATA%\MSFS24FlightHelper\settings.json. Failures are swallowed by
/// design: a broken or missing settings file must never prevent startup.
/// </summary>
public static class SettingsStore
{
	/// <summary>
	/// Shared by Load and Save so both sides agree on enum names and layout.
	/// </summary>
	private static readonly JsonSerializerOptions Options = new()
	{
		WriteIndented = true,
		Converters = { new JsonStringEnumConverter() },
	};

	public static string FilePath { get; } = System.IO.Path.Combine(
		Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
		"MSFS24FlightHelper", "settings.json");

	public static AppSettings Load()
	{
		try
		{
			if (!File.Exists(FilePath))
				return new AppSettings();
			string json = File.ReadAllText(FilePath);
			// A file whose content is the JSON literal null deserializes to null, which also falls
			// back to defaults.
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
			string? folder = Path.GetDirectoryName(FilePath);
			// CreateDirectory does nothing when the folder already exists, so this is safe on
			// every save.
			if (!string.IsNullOrEmpty(folder))
				Directory.CreateDirectory(folder);
			string json = JsonSerializer.Serialize(settings, Options);
			// Replaces the whole file; a crash mid-write can leave it truncated, which Load then
			// treats as unreadable.
			File.WriteAllText(FilePath, json);
		}
		catch (Exception)
		{
		}
	}
}

/*
 * Defines the settings tree that SettingsStore writes to and reads from JSON. Every stored
 * property has a public setter, and most sections and lists start non-null, so a file that lacks a
 * key still gives usable defaults after loading. Enums are stored by name. The few methods here
 * derive values from stored ones: the active colour scheme, and zoom factors per overlay kind,
 * clamped on read and snapped on write.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using FlightHelper.App.Remote;
using FlightHelper.Core;
using FlightHelper.Core.Ansichten;
using FlightHelper.Core.Darstellung;

namespace FlightHelper.App.Settings;

public sealed class WindowPlacementSetting
{
    /// <summary>
    /// Screen edges; Right and Bottom are coordinates, not sizes.
    /// </summary>
    public int Left { get; set; }
    public int Top { get; set; }
    public int Right { get; set; }
    public int Bottom { get; set; }
    /// <summary>
    /// Computed from the edges, e.g. Left 100 and Right 900 give 800; on load only the four edges
    /// are read back.
    /// </summary>
    public int Width => Right - Left;
    public int Height => Bottom - Top;
    public int ShowCmd { get; set; } = Windows.NativeWindowPlacement.SwShowNormal;
}

public sealed class AppSettings
{
    /// <summary>
    /// Null until a placement has been saved; no default window position is set here.
    /// </summary>
    public WindowPlacementSetting? Window { get; set; }
    public string? StartMonitorDevice { get; set; }
    public bool FollowFlightPhase { get; set; } = true;
    public double VoiceMinimumConfidence { get; set; } = 0.4;
    public string? VoiceName { get; set; }
    public OverlaySettings Overlays { get; set; } = new();
    public JoystickSettings Joystick { get; set; } = new();
    public List<Steuerungseintrag> Steuerungsblatt { get; set; } = new();
    public AnsichtsEinstellungen Ansichten { get; set; } = new();
    public List<Tastenbelegung> Tastenkuerzel { get; set; } = new();
    public bool ErklaerungenZeigen { get; set; } = true;
    public Darstellungseinstellungen Darstellung { get; set; } = new();
}

/// <summary>
/// Welche Farben die Kacheln und Zeilen tragen – die Hausfarben, ein genanntes
/// Schema, oder eine selbst gesetzte Mischung.
/// </summary>
public sealed class Darstellungseinstellungen
{
    /// <summary>Welches Schema gilt – bei „Eigene Farben" gelten die drei Farben darunter.</summary>
    public string SchemaName { get; set; } = Farbschemata.Werk.Name;

    /// <summary>
    /// Each holds whatever the user typed; Gueltig decides later whether it counts, so invalid text
    /// survives a save.
    /// </summary>
    public string? EigenerGrund { get; set; }
    public string? EigeneLinie { get; set; }
    public string? EigenesSignal { get; set; }

    /// <summary>Ob der Nutzer irgendeinen gültigen Hexwert eingetragen hat.</summary>
    public bool HatEigene => Farbschema.Gueltig(EigenerGrund) || Farbschema.Gueltig(EigeneLinie) || Farbschema.Gueltig(EigenesSignal);

    /// <summary>Ob das gewählte Schema "eigene Farben" ist.</summary>
    public bool IstEigen => SchemaName == "Eigene Farben";

    /// <summary>Das Schema, das zu diesen Einstellungen gehört.</summary>
    public Farbschema Schema()
        => IstEigen ? Farbschemata.EigenVorlage.Mit(EigenerGrund, EigeneLinie, EigenesSignal)
                    : Farbschemata.MitNamen(SchemaName);
}

public sealed class Tastenbelegung
{
    // Der Befehl steht als Name statt als Zahl in der Datei – der Nutzer soll sie bearbeiten können.
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public AppCommand Befehl { get; set; }
    /// <summary>
    /// Both are stored as plain numbers; only the command is written as a name.
    /// </summary>
    public uint Zusatztasten { get; set; }
    public uint Taste { get; set; }
}

public sealed class AnsichtsEinstellungen
{
    /// <summary>Welche Ansicht gerade aufgedeckt ist – wer das Programm kurz schließt und wieder öffnet, sieht noch, worum es ging.</summary>
    public string? Aktive { get; set; }

    /// <summary>
    /// Starts empty; nothing in this class fills in default views.
    /// </summary>
    public List<Ansicht> Liste { get; set; } = new();

    /// <summary>
    /// Die bekannten Kacheln, damit wir beim nächsten Start nur die <em>neuen</em>
    /// dazunehmen.
    /// </summary>
    public List<Kachelart>? BekannteKacheln { get; set; }

    /// <summary>
    /// Der Schriftzoom über alle Ansichten hinweg.
    /// </summary>
    public double Schriftgroesse { get; set; } = 1.0;

    /// <summary>
    /// Ob die Ansicht der Flugphase folgt – über alle Ansichten hinweg.
    /// </summary>
    public bool FolgtFlugphase { get; set; }

    /// <summary>
    /// Wie die Kacheln einer Ansicht angeordnet sind.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public Anordnung Anordnung { get; set; }

    /// <summary>
    /// Die Kacheln so eng wie möglich, statt den Spalten die Breite zu geben, die sie wollen.
    /// </summary>
    public bool Kompakt { get; set; }
}

/// <summary>
/// Was der Nutzer bedient hat, und wann.
/// </summary>
public sealed class Steuerungseintrag
{
    /// <summary>Die Kennung des Bedienelements im Sim.</summary>
    public string Kennung { get; set; } = string.Empty;

    /// <summary>Das Gerät, an dem bedient wurde.</summary>
    public string Geraet { get; set; } = string.Empty;

    /// <summary>Welche Taste es sein sollte ‒ oft das Einzige, wonach gefragt wird.</summary>
    public string Taste { get; set; } = string.Empty;

    /// <summary>Was sie bewirkt, so gut wir es wissen.</summary>
    public string Wirkung { get; set; } = string.Empty;

    /// <summary>Wann zuletzt.</summary>
    public DateTimeOffset Zeitpunkt { get; set; } = DateTimeOffset.Now;

    /// <summary>Ob der Eintrag selbst eingetragen wurde.</summary>
    public bool SelbstEingetragen { get; set; }
}

/// <summary>
/// Binds a device input to an AppCommand, with the command stored by name as in Tastenbelegung.
/// </summary>
public sealed class JoystickBelegung
{
    public string Kennung { get; set; } = string.Empty;
    public string Geraet { get; set; } = string.Empty;
    public string Taste { get; set; } = string.Empty;
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public AppCommand Befehl { get; set; }
}

public sealed class JoystickSettings
{
    /// <summary>
    /// Joystick input is on by default, unlike overlays below.
    /// </summary>
    public bool Enabled { get; set; } = true;
    public List<JoystickBelegung> Belegungen { get; set; } = new();
}

public sealed class OverlaySettings
{
    /// <summary>Grenzen und Raster der Zoomleiste.</summary>
    public const double KleinsteSkalierung = 0.75;
    /// <summary>
    /// The zoom range of 0.75 to 1.25 in steps of 0.05 gives eleven positions.
    /// </summary>
    public const double GroesteSkalierung = 1.25;
    public const double Skalierungsschritt = 0.05;

    public bool Enabled { get; set; }

    /// <summary>Welche Overlays am Bildschirm sichtbar sind.</summary>
    public List<string> Sichtbar { get; set; } = new();

    /// <summary>
    /// One placement per string key, using the same edge-based type as the main window.
    /// </summary>
    public Dictionary<string, WindowPlacementSetting> Lagen { get; set; } = new();
    public double Opacity { get; set; } = 0.85;

    /// <summary>
    /// Die Zahl auf jeder Zoomleiste, je Art – nur die abweichenden; wer nichts einstellt,
    /// behält den Blick, wie er war. 100 % ist der Werkswert.
    /// </summary>
    public Dictionary<string, double> Skalierung { get; set; } = new();

    /// <summary>Die Skalierung einer Kachel – die feste 1, wenn der Nutzer die nicht eingestellt hat.</summary>
    public double SkalierungVon(string art)
        => Skalierung.TryGetValue(art, out var wert) ? Math.Clamp(wert, KleinsteSkalierung, GroesteSkalierung) : 1.0;

    /// <summary>
    /// Setzt den Wert, auf den die Zoomleiste auf die 5 % rastet – nicht jeden Zahn, den das
    /// Mausrad dreht. Steht die Leiste in der Mitte, wird der Eintrag entfernt.
    /// </summary>
    public void SkalierungSetzen(string art, double wert)
    {
        // Clamps, then snaps to the nearest 0.05. Example: 1.13 / 0.05 = 22.6, which rounds to 23
        // and gives 1.15; 3.0 is first clamped to 1.25. Math.Round's default sends exact halves to
        // the even neighbour.
        var gerastet = Math.Round(Math.Clamp(wert, KleinsteSkalierung, GroesteSkalierung) / Skalierungsschritt) * Skalierungsschritt;
        // A value that snaps to 1.0 is removed rather than stored, e.g. 1.02 gives 20.4, rounds to
        // 20, and lands on 1.0, so the map holds only non-default entries.
        if (Math.Abs(gerastet - 1.0) < 0.5 * Skalierungsschritt)
            Skalierung.Remove(art);
        else
            Skalierung[art] = Math.Round(gerastet, 2);
    }
}

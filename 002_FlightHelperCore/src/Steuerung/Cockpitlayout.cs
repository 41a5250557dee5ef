namespace FlightHelper.Core.Steuerung;

/// <summary>Eine Fläche im Cockpit, die anklickbar ist.</summary>
/// <param name="Kennung">Was die Fläche meldet.</param>
/// <param name="X">Von links, in Cockpit-Punkten.</param>
/// <param name="Y">Von oben.</param>
/// <param name="Breite">In Cockpit-Punkten.</param>
/// <param name="Hoehe">In Cockpit-Punkten.</param>
/// <param name="Gruppe">Welchem Abschnitt der Sidebar die Fläche gehört.</param>
public sealed record Cockpitzone(
    string Kennung, double X, double Y, double Breite, double Hoehe, string Gruppe);

/// <summary>
/// Wo im Cockpit welche Fläche liegt.
/// </summary>
public static class Cockpitlayout
{
    /// <summary>Breite des Bildes, Punkte.</summary>
    public const double Breite = 1000;
    /// <summary>Höhe des Bildes, Punkte.</summary>
    public const double Hoehe = 500;

    public const string Instrumente = "INSTRUMENTENBRETT";
    public const string Schalter = "SCHALTERREIHE";
    public const string Hebel = "HEBEL UND KLAPPEN";
    public const string Sockel = "SOCKEL";

    /// <summary>Die Abschnitte der Sidebar, von oben.</summary>
    public static IReadOnlyList<(string Name, double Oben)> Gruppen { get; } =
        [
            (Instrumente, 14.0),
            (Schalter, 164.0),
            (Hebel, 274.0),
            (Sockel, 394.0),
        ];

    /// <summary>Alle Flächen.</summary>
    public static IReadOnlyList<Cockpitzone> Zonen { get; } = Bauen();

    private static IReadOnlyList<Cockpitzone> Bauen()
    {
        var z = new List<Cockpitzone>
        {
            // Instrumentenbrett, oben: Höhenmesser, COM1 aktiv und Standby, Transponder, der
            // Autopilot samt Höhe und Kurs.
            new("hoehenmesser", 30, 36, 220, 108, Instrumente),
            new("com1-aktiv", 270, 36, 220, 52, Instrumente),
            new("com1-standby", 270, 92, 220, 52, Instrumente),
            new("transponder", 510, 36, 180, 108, Instrumente),
            new("autopilot", 710, 36, 120, 108, Instrumente),
            new("autopilot-hoehe", 850, 36, 120, 52, Instrumente),
            new("autopilot-kurs", 850, 92, 120, 52, Instrumente),

            // Unter dem Brett: die Hebel, fünf Stück nebeneinander.
            new("gas", 30, 296, 180, 84, Hebel),
            new("gemisch", 222, 296, 180, 84, Hebel),
            new("trimmung", 414, 296, 180, 84, Hebel),
            new("klappen", 606, 296, 180, 84, Hebel),
            new("fahrwerk", 798, 296, 172, 84, Hebel),

            // Ganz unten im Bild: Parkbremse und Triebwerk.
            new("parkbremse", 30, 416, 300, 60, Sockel),
            new("triebwerk", 342, 416, 300, 60, Sockel),
        };

        // Die Schalterreihe in der Mitte, acht Knöpfe unter den Instrumenten.
        string[] kennungen =
            { "batterie", "avionik", "pitot", "landelicht", "rolllicht", "positionslicht",
              "blitzlicht", "antikollisionslicht" };
        for (int i = 0; i < kennungen.Length; i++)
        {
            z.Add(new Cockpitzone(kennungen[i], 32 + i * 118, 186, 110, 84, Schalter));
        }
        return z;
    }
}

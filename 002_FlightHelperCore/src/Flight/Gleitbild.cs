using System.Globalization;
using FlightHelper.Core.Checklists;
using FlightHelper.Core.Model;
using FlightHelper.Core.Nav;

namespace FlightHelper.Core.Flight;

/// <summary>Ein Flugplatz in Gleitweite, mit Entfernung und Richtung.</summary>
public sealed record ErreichbarerPlatz(
    string Ident,
    double EntfernungNm,
    double RichtungGrad);

/// <summary>
/// Was sich im Gleitflug erreichen lässt.
/// Keine Vorhersage — aus der aktuellen Höhe geschlossen, als reines Energiebudget.
/// </summary>
public sealed record Gleitbild(
    double ReichweiteNm,
    double Gleitzahl,
    IReadOnlyList<ErreichbarerPlatz> Plaetze)
{
    /// <summary>Der naheliegendste erreichbare Platz.</summary>
    public ErreichbarerPlatz? Bester => Plaetze.Count > 0 ? Plaetze[0] : null;
}

/// <summary>
/// Die Gleitweite einer Flugzeugart — eine Gleitzahl je Bauart, mit Abschlag
/// und ohne Wind gerechnet.
/// </summary>
public static class Gleitweitenrechner
{
    private const double FussJeNm = 6076.0;

    /// <summary>Abschlag: 0,75-fache Gleitweite (75 % Wirksamkeit).</summary>
    private const double Abschlag = 0.75;

    /// <summary>
    /// Untergrenze: unter ihr wird keine Gleitweite gerechnet.
    /// </summary>
    private const double MindesthoeheFuss = 200.0;

    /// <summary>
    /// Gleitzahl einer Flugzeugart: Strecke je Höhenverlust in denselben Einheiten.
    /// </summary>
    public static double Gleitzahl(Flugzeugart art) => art switch
    {
        Flugzeugart.Kolben => 9.0,
        Flugzeugart.Turboprop => 12.0,
        Flugzeugart.Jet => 15.0,
        Flugzeugart.Segelflugzeug => 35.0,
        Flugzeugart.Helikopter => 4.0,
        _ => 0.0,
    };

    /// <summary>
    /// Das Gleitbild aus der aktuellen Höhe — oder <c>null</c>, wenn das Flugzeug
    /// am Boden ist, die Flugzeugart keine Gleitzahl hat oder die Höhe zu gering ist.
    /// </summary>
    public static Gleitbild? Bestimmen(
        AircraftState s,
        Flugzeugart art,
        IReadOnlyList<FlightHelper.Core.Model.AirportInfo> plaetze)
    {
        if (s.OnGround)
        {
            return null;
        }
        var zahl = Gleitzahl(art);
        if (zahl <= 0)
        {
            return null;
        }
        // Über Grund gerechnet; erst ohne AGL-Wert zählt die angezeigte Höhe als Näherung.
        var hoehe = s.AltitudeAglFeet > 0 ? s.AltitudeAglFeet : s.AltitudeIndicatedFeet;
        if (hoehe < MindesthoeheFuss)
        {
            return null;
        }

        var reichweite = hoehe / FussJeNm * zahl * Abschlag;
        var erreichbar = plaetze
            .Select(p => new ErreichbarerPlatz(
                p.Ident,
                GeoMath.DistanceNm(s.LatitudeDegrees, s.LongitudeDegrees,
                    p.Latitude, p.Longitude),
                GeoMath.BearingDegrees(s.LatitudeDegrees, s.LongitudeDegrees,
                    p.Latitude, p.Longitude)))
            .Where(p => p.EntfernungNm <= reichweite)
            .OrderBy(p => p.EntfernungNm)
            .ToList();

        return new Gleitbild(reichweite, zahl, erreichbar);
    }

    /// <summary>Kurze Fassung für den Hauptbildschirm: Weite und näherster Platz.</summary>
    public static string Kurzfassung(Gleitbild bild)
    {
        var weite = bild.ReichweiteNm.ToString("N1", Kultur);
        var bester = bild.Bester;
        if (bester is null)
        {
            return $"{weite} NM · kein Platz in Reichweite";
        }
        return $"{weite} NM · {bester.Ident} in {bester.EntfernungNm.ToString("N1", Kultur)} NM";
    }

    /// <summary>Ausführliche Fassung für die Seite: Methode, Platz und Einschränkung.</summary>
    public static string Hinweis(Gleitbild bild)
    {
        var methode = $"Gleitzahl {bild.Gleitzahl.ToString("N0", Kultur)} zu 1, " +
                      "mit Sicherheitsabschlag und ohne Wind gerechnet.";
        var bester = bild.Bester;
        if (bester is null)
        {
            return "Kein Flugplatz in Gleitweite — bei einem Ausfall zählt ein geeignetes Feld. " + methode;
        }
        var weitere = bild.Plaetze.Count - 1;
        var dazu = weitere > 0 ? $" (dazu {weitere} weitere)" : string.Empty;
        return $"{bester.Ident} liegt auf {bester.RichtungGrad.ToString("N0", Kultur)}°{dazu}. " +
               $"{methode} Gegenwind verkürzt die Strecke deutlich.";
    }

    private static readonly System.Globalization.CultureInfo Kultur =
        System.Globalization.CultureInfo.GetCultureInfo("de-DE");
}

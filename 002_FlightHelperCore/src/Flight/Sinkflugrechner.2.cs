using System.Globalization;
using FlightHelper.Core.Model;

namespace FlightHelper.Core.Flight;

public enum Sinkflugstand
{
    /// <summary>Die Strecke reicht noch — der Sinkbeginn liegt voraus.</summary>
    NochNichtSinken,

    /// <summary>Die Strecke reicht gerade noch.</summary>
    JetztSinken,

    /// <summary>Auch eine steile Rate hilft nicht mehr auf den letzten Meilen.</summary>
    ZuHoch,

    /// <summary>Schon auf Platzrundenhöhe oder tiefer.</summary>
    SchonTief
}

/// <param name="AbzubauenFuss">So viel abzubauen liegt an.</param>
/// <param name="StreckeNoetigNm">Nach der Faustregel 300 ft je Meile.</param>
/// <param name="NochBisSinkbeginnNm">Bei negativem Wert liegt der Sinkbeginn hinter einem.</param>
/// <param name="SinkrateFpm">Die Rate, die nötig ist, auf ganze 50 ft/min gerundet.</param>
public sealed record Sinkflugplan(
    Sinkflugstand Stand,
    int AbzubauenFuss,
    double StreckeNoetigNm,
    double NochBisSinkbeginnNm,
    int SinkrateFpm)
{
    public string Kurzfassung => Stand switch
    {
        Sinkflugstand.NochNichtSinken =>
            $"in {NochBisSinkbeginnNm.ToString("N1", De)} NM · {SinkrateFpm.ToString("N0", De)} ft/min",
        Sinkflugstand.JetztSinken => $"jetzt sinken · {SinkrateFpm.ToString("N0", De)} ft/min",
        Sinkflugstand.ZuHoch => $"zu hoch · {SinkrateFpm.ToString("N0", De)} ft/min nötig",
        _ => "kein Sinkflug nötig"
    };

    private static readonly CultureInfo De = CultureInfo.GetCultureInfo("de-DE");
}

/// <summary>
/// Sinkflug zum Zielplatz auf Platzrundenhöhe.
///
/// 300 ft je Nautische Meile sind nichts anderes als eine Steigung von drei
/// Grad, gerundet; daraus folgt die nötige Strecke. Die Rate kommt aus der
/// aktuellen Grundgeschwindigkeit.
///
/// Am Boden, näher als 0,5 NM am Ziel oder mit weniger als 40 Knoten über
/// Grund gibt es keinen Plan. Was nicht mehr über der Platzrundenhöhe liegt,
/// gilt als erledigt: kein Sinkflug nötig.
/// </summary>
public static class Sinkflugrechner
{
    /// <summary>Die Faustregel: 300 ft Höhe je nautischer Meile.</summary>
    public const double FussJeNm = 300.0;

    /// <summary>Platzrundenhöhe über dem Platz — das Ziel des Sinkflugs.</summary>
    public const double PlatzrundeFuss = 1000.0;

    /// <summary>Ab dieser nötigen Rate ist man zu hoch.</summary>
    private const int GrenzeSinkrateFpm = 1_000;

    private const double MindestFahrtKnoten = 40.0;

    private const double MindestEntfernungNm = 0.5;

    /// <summary>
    /// Was höchstens so viel über der Platzrundenhöhe liegt, gilt als erreicht;
    /// zugleich die Stufe, auf die die Rate gerundet wird.
    /// </summary>
    private const double ToleranzFuss = 50.0;

    /// <returns>
    /// <c>null</c> am Boden, näher als 0,5 NM am Ziel oder langsamer als 40 kt
    /// über Grund: dort gibt es nichts zu berechnen.
    /// </returns>
    public static Sinkflugplan? Bestimmen(AircraftState s, double platzhoeheFuss, double entfernungNm)
    {
        if (s.OnGround) return null;
        if (entfernungNm < MindestEntfernungNm) return null;
        if (s.GroundSpeedKnots < MindestFahrtKnoten) return null;

        var abzubauen = s.AltitudeIndicatedFeet - (platzhoeheFuss + PlatzrundeFuss);
        if (abzubauen <= ToleranzFuss) return new Sinkflugplan(Sinkflugstand.SchonTief, 0, 0, 0, 0);

        var noetigNm = abzubauen / FussJeNm;
        var nochBis = entfernungNm - noetigNm;

        if (nochBis > 0.2)
        {
            // Faustregel für die Sinkrate: Grundgeschwindigkeit mal fünf.
            return new Sinkflugplan(
                Sinkflugstand.NochNichtSinken, Runden(abzubauen), noetigNm, nochBis,
                Rate(s.GroundSpeedKnots * 5));
        }

        // Die Gesamtstrecke ist knapper als der Weg nach unten — kein Rest übrig:
        // was bleibt, muss in ihr stecken.
        var verbleibendeStundenAnteil = entfernungNm / s.GroundSpeedKnots;
        var verbleibendeMinuten = verbleibendeStundenAnteil * 60.0;
        var fpmNoetig = abzubauen / verbleibendeMinuten;

        return new Sinkflugplan(
            fpmNoetig > GrenzeSinkrateFpm ? Sinkflugstand.ZuHoch : Sinkflugstand.JetztSinken,
            Runden(abzubauen), noetigNm, nochBis, Rate(fpmNoetig));
    }

    public static string Hinweis(Sinkflugplan plan, string ziel)
    {
        var prefix = ziel.Length > 0 ? "nach " + ziel : "zum Zielplatz";
        return plan.Stand switch
        {
            Sinkflugstand.NochNichtSinken =>
                $"{prefix}: {Fuss(plan.AbzubauenFuss)} abzubauen, dafür braucht es " +
                $"{plan.StreckeNoetigNm.ToString("N1", Kultur)} NM (300 ft je Meile). " +
                "Am Sinkbeginn die Leistung zurücknehmen, nicht die Nase drücken.",
            Sinkflugstand.JetztSinken =>
                $"{prefix}: {Fuss(plan.AbzubauenFuss)} bis auf Platzrundenhöhe (1000 ft über dem Platz). " +
                "Leistung zurück und diese Rate halten.",
            Sinkflugstand.ZuHoch =>
                $"{prefix}: {Fuss(plan.AbzubauenFuss)} auf der Reststrecke — mehr, als ein ruhiger Sinkflug " +
                "hergibt. Entweder eine Schleife fliegen und dabei sinken oder mit mehr Rate und wenig " +
                "Leistung herunter, aber die Geschwindigkeit im Auge behalten.",
            _ => "Du bist schon auf Platzrundenhöhe oder tiefer — hier ist nichts mehr zu planen."
        };
    }

    private static string Fuss(int wert) => wert.ToString("N0", Kultur) + " ft";

    /// <summary>Auf ganze 50 ft/min gerundet.</summary>
    private static int Rate(double fpm) =>
        (int)(Math.Round(fpm / ToleranzFuss, MidpointRounding.AwayFromZero) * ToleranzFuss);

    private static int Runden(double wert) => (int)Math.Round(wert, MidpointRounding.AwayFromZero);

    private static readonly CultureInfo Kultur = CultureInfo.GetCultureInfo("de-DE");
}

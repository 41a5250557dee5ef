using FlightHelper.Core.Model;
using FlightHelper.Core.Sprachen;
using System.Globalization;

namespace FlightHelper.Core.Flight;

/// <summary>
/// Der Sinkflugplan: wie das Luftfahrzeug von seiner Flughoehe bis zur
/// Platzrundenhoehe sinkt. Strecken stehen in Meilen, Raten in Fuss je
/// Minute.
/// </summary>
public sealed record Sinkflugplan(Sinkflugstand Stand, int AbzubauenFuss, double StreckeNoetigNm,
    double NochBisSinkbeginnNm, int SinkrateFpm)
{
    /// <summary>
    /// Der kurze Satz, den die Anzeige zum Plan zeigt.
    /// </summary>
    public string Kurzfassung
    {
        get
        {
            return Stand switch
            {
                Sinkflugstand.NochNichtSinken => Sprache.T(
                    "in {0} NM · {1} ft/min",
                    NochBisSinkbeginnNm.ToString("N1", Kultur),
                    SinkrateFpm.ToString("N0", Kultur)
                ),
                Sinkflugstand.JetztSinken => Sprache.T(
                    "jetzt sinken · {0} ft/min",
                    SinkrateFpm.ToString("N0", Kultur)
                ),
                Sinkflugstand.ZuHoch => Sprache.T(
                    "zu hoch · {0} ft/min nötig",
                    SinkrateFpm.ToString("N0", Kultur)
                ),
                _ => Sprache.T("kein Sinkflug nötig"),
            };
        }
    }

    private static CultureInfo Kultur => Sprache.Kultur;
}

/// <summary>
/// Rechnet den Sinkflugplan nach der Regel von 300 Fuss je Meile.
///
/// Ziel ist die Platzrundenhoehe, 1000 Fuss ueber dem Platz. Die Strecke,
/// die zum Abbau der Hoehe noetig ist, wird mit der Entfernung zum Ziel
/// verglichen; die Sinkrate ergibt sich aus der Geschwindigkeit ueber
/// Grund.
/// </summary>
public static class Sinkflugrechner
{
    /// <summary>
    /// So viele Fuss Hoehe werden je Meile Strecke abgebaut.
    /// </summary>
    public const double FussJeNm = 300;

    /// <summary>
    /// So hoch ueber dem Platz liegt die Platzrunde.
    /// </summary>
    public const double PlatzrundeFuss = 1000;

    /// <summary>
    /// Braucht es eine hoehere Sinkrate als diese, ist das Luftfahrzeug
    /// zu hoch fuer einen ruhigen Sinkflug.
    /// </summary>
    private const int GrenzeSinkrateFpm = 1000;

    /// <summary>
    /// Langsamer als diese Geschwindigkeit ueber Grund rechnet der Plan
    /// nicht.
    /// </summary>
    private const double MindestFahrtKnoten = 40;

    /// <summary>
    /// Naeher am Platz als diese Entfernung rechnet der Plan nicht.
    /// </summary>
    private const double MindestEntfernungNm = 0.5;

    /// <summary>
    /// Liegt das Luftfahrzeug hoechstens so weit ueber der
    /// Platzrundenhoehe, ist kein Sinkflug mehr noetig. Zugleich der
    /// Schritt, auf den Sinkraten gerundet werden.
    /// </summary>
    private const double ToleranzFuss = 50;

    /// <summary>
    /// Bestimmt den Sinkflugplan. Gibt null zurueck, wenn das
    /// Luftfahrzeug am Boden ist, dem Platz schon zu nah ist oder zu
    /// langsam fliegt.
    /// </summary>
    /// <param name="s">das Momentbild des Luftfahrzeugs</param>
    /// <param name="platzhoeheFuss">die Hoehe des Zielplatzes in Fuss</param>
    /// <param name="entfernungNm">die restliche Strecke bis zum Ziel in Meilen</param>
    public static Sinkflugplan? Bestimmen(AircraftState s, double platzhoeheFuss, double entfernungNm)
    {
        // Am Boden sinkt niemand.
        if (s.OnGround)
            return null;

        // So nah am Platz gibt es keinen Plan mehr.
        if (entfernungNm < MindestEntfernungNm)
            return null;

        // Zu langsam fuer einen Plan.
        if (s.GroundSpeedKnots < MindestFahrtKnoten)
            return null;

        double abzubauen = s.AltitudeIndicatedFeet - (platzhoeheFuss + PlatzrundeFuss);
        if (abzubauen <= ToleranzFuss)
            return new Sinkflugplan(Sinkflugstand.SchonTief, 0, 0, 0, 0);

        double streckeNoetig = abzubauen / FussJeNm;
        double nochBis = entfernungNm - streckeNoetig;

        // Noch Strecke bis zum Sinkbeginn: die Rate folgt aus der
        // Geschwindigkeit ueber Grund.
        if (nochBis > 0.2)
            return new Sinkflugplan(
                Sinkflugstand.NochNichtSinken,
                Runden(abzubauen),
                streckeNoetig,
                nochBis,
                Rate(s.GroundSpeedKnots * (FussJeNm / 60))
            );

        // Sonst die Rate, die auf der Reststrecke noetig ist.
        double minuten = entfernungNm / s.GroundSpeedKnots * 60;
        double rate = abzubauen / minuten;

        return new Sinkflugplan(
            rate > GrenzeSinkrateFpm ? Sinkflugstand.ZuHoch : Sinkflugstand.JetztSinken,
            Runden(abzubauen),
            streckeNoetig,
            nochBis,
            Rate(rate)
        );
    }

    /// <summary>
    /// Der Hinweistext zum Plan, mit dem Namen des Ziels, falls bekannt.
    /// </summary>
    public static string Hinweis(Sinkflugplan plan, string ziel)
    {
        string wohin = ziel.Length > 0
            ? Sprache.T("nach {0}", ziel)
            : Sprache.T("zum Zielplatz");

        return plan.Stand switch
        {
            Sinkflugstand.NochNichtSinken => Sprache.T(
                "{0}: {1} abzubauen, dafür braucht es {2} NM (300 ft je Meile). Am Sinkbeginn die Leistung zurücknehmen, nicht die Nase drücken.",
                wohin,
                Fuss(plan.AbzubauenFuss),
                plan.StreckeNoetigNm.ToString("N1", Kultur)
            ),
            Sinkflugstand.JetztSinken => Sprache.T(
                "{0}: {1} bis auf Platzrundenhöhe (1000 ft über dem Platz). Leistung zurück und diese Rate halten.",
                wohin,
                Fuss(plan.AbzubauenFuss)
            ),
            Sinkflugstand.ZuHoch => Sprache.T(
                "{0}: {1} auf der Reststrecke — mehr, als ein ruhiger Sinkflug hergibt. Entweder eine Schleife fliegen und dabei sinken oder mit mehr Rate und wenig Leistung herunter, aber die Geschwindigkeit im Auge behalten.",
                wohin,
                Fuss(plan.AbzubauenFuss)
            ),
            _ => Sprache.T("Du bist schon auf Platzrundenhöhe oder tiefer — hier ist nichts mehr zu planen."),
        };
    }

    private static CultureInfo Kultur => Sprache.Kultur;

    /// <summary>
    /// Die Hoehe mit ihrer Einheit.
    /// </summary>
    private static string Fuss(int wert)
    {
        return $"{wert.ToString("N0", Kultur)} ft";
    }

    /// <summary>
    /// Rundet eine Sinkrate auf volle fuenfzig Fuss je Minute.
    /// </summary>
    private static int Rate(double fpm)
    {
        return (int)(Math.Round(fpm / ToleranzFuss, MidpointRounding.AwayFromZero) * ToleranzFuss);
    }

    private static int Runden(double wert)
    {
        return (int)Math.Round(wert, MidpointRounding.AwayFromZero);
    }
}

/*
 * Holds the properties and drawing layers of a round piston-engine gauge; each drawing method
 * takes the shared style object, the centre and a radius and paints one layer. Every angle comes
 * from the same mapping: a value becomes a fraction of its scale, is clamped to 0..1 and is placed
 * on a 240° arc that starts at −120°, so out-of-range values stick to the ends. Skala uses the
 * image's Skalenende for this, the manifold ring uses 10–35 inHg, and the propeller ring uses
 * 0–100 percent. All three properties are registered with AffectsRender, so any change redraws the
 * control.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using FlightHelper.Core.Flight;

namespace FlightHelper.App.Controls;

/// <summary>
/// Ein Rezip-Triebwerksinstrument, das sein Zifferblatt selbst zeichnet: Drehzahlskala mit
/// Grenzbögen, Ladedruckkranz, Propellerring und darunter die Geschwindigkeit über Grund.
/// </summary>
public sealed class Triebwerksanzeige : FrameworkElement
{
    public static readonly DependencyProperty BildProperty =
        DependencyProperty.Register(nameof(Bild), typeof(Triebwerksbild), typeof(Triebwerksanzeige),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty GeschwindigkeitProperty =
        DependencyProperty.Register(nameof(Geschwindigkeit), typeof(string), typeof(Triebwerksanzeige),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty GeschwindigkeitKmhProperty =
        DependencyProperty.Register(nameof(GeschwindigkeitKmh), typeof(string), typeof(Triebwerksanzeige),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

    public Triebwerksbild? Bild
    {
        get => (Triebwerksbild?)GetValue(BildProperty);
        set => SetValue(BildProperty, value);
    }

    public string Geschwindigkeit
    {
        get => (string)GetValue(GeschwindigkeitProperty);
        set => SetValue(GeschwindigkeitProperty, value);
    }

    public string GeschwindigkeitKmh
    {
        get => (string)GetValue(GeschwindigkeitKmhProperty);
        set => SetValue(GeschwindigkeitKmhProperty, value);
    }

    /// <summary>
    /// Fixed German formatting makes "N0" use a dot as the thousands separator whatever the user's
    /// culture, so 1000 becomes "1.000".
    /// </summary>
    private static readonly CultureInfo De = CultureInfo.GetCultureInfo("de-DE");

    /// <summary>
    /// Die Skala läuft über 240° von −120° bis +120°, unten offen.
    /// </summary>
    private const double Anfangswinkel = -120;
    /// <summary>
    /// −120 + 240 = 120, which is why 120 appears as the literal end angle for the arcs.
    /// </summary>
    private const double Skalenbogen = 240;

    public Triebwerksanzeige() => ClipToBounds = true;

    /// <summary>
    /// Links Knoten, rechts km/h, dazwischen die Beschriftung — wenn sie passt.
    /// </summary>
    private void Geschwindigkeitszeile(DrawingContext dc, Instrumentenstil stil, double breite, double hoehe)
    {
        // Nothing is drawn only when both strings are empty; if just one is empty, the other side
        // still appears.
        if (Geschwindigkeit.Length == 0 && GeschwindigkeitKmh.Length == 0) return;

        // The size is 11 % of the width, held between 16 and 26, so a width of 200 gives 22.
        var groesse = Math.Max(16, Math.Min(26, breite * 0.11));
        // Both numbers sit with their lower edge 16 px above the bottom, and the caption sits
        // directly above the knots figure.
        var grundlinie = hoehe - 16;
        var knoten = Instrumentenstil.Zahl(Geschwindigkeit, stil.Schrift, groesse);
        var kmh = Instrumentenstil.Zahl(GeschwindigkeitKmh, stil.Schrift, groesse);
        var beschriftung = Instrumentenstil.Text("ÜBER GRUND", stil.Leise, Math.Max(7, groesse * 0.4));

        dc.DrawText(knoten, new Point(4, grundlinie - knoten.Height));
        dc.DrawText(kmh, new Point(breite - kmh.Width - 4, grundlinie - kmh.Height));
        // A caption wider than the width minus 8 px is skipped rather than shrunk.
        if (beschriftung.Width > breite - 8) return;
        dc.DrawText(beschriftung, new Point((breite - beschriftung.Width) / 2,
            grundlinie - knoten.Height - beschriftung.Height));
    }

    /// <summary>
    /// Die Grenzbögen grün, gelb und rot, darauf die Skalenstriche und — bei genug Platz — die Zahlen.
    /// </summary>
    private void Skala(DrawingContext dc, Instrumentenstil stil, Point mitte, double radius, Triebwerksbild bild)
    {
        // For radius 100 the band is 7 wide and its centre lies at 95.5, so its outer edge stays 1
        // px inside the radius.
        var bandbreite = Math.Max(3, radius * 0.07);
        var bandradius = radius - bandbreite / 2 - 1;

        var grenzen = bild.Grenzen;
        if (grenzen is not null)
        {
            // Green runs from GruenAb to GelbAb, and yellow is drawn only when GelbAb < RotAb. Red
            // always runs from RotAb to the scale end at 120°.
            Instrumentenstil.Bogen(dc, mitte, bandradius, Winkel(bild, grenzen.GruenAb), Winkel(bild, grenzen.GelbAb),
                stil.Grenze, bandbreite, false);
            if (grenzen.GelbAb < grenzen.RotAb)
            {
                Instrumentenstil.Bogen(dc, mitte, bandradius, Winkel(bild, grenzen.GelbAb), Winkel(bild, grenzen.RotAb),
                    stil.Achtung, bandbreite, false);
            }
            Instrumentenstil.Bogen(dc, mitte, bandradius, Winkel(bild, grenzen.RotAb), 120,
                stil.Gefahr, bandbreite, false);
        }

        // On a Zehnstel scale, ticks are 250 apart and labels appear every 500, divided by 100
        // (2500 shows as "25"); otherwise ticks are 10 apart and labels appear every 20.
        var schritt = bild.Skala == Triebwerksskala.Zehnstel ? 250.0 : 10.0;
        var grossschritt = schritt * 2;
        // The 0.01 tolerance, here and in the modulo test, keeps the last tick and the major ticks
        // despite rounding drift from repeated addition.
        for (var wert = 0.0; wert <= bild.Skalenende + 0.01; wert += schritt)
        {
            var volle = Math.Abs(wert % grossschritt) < 0.01;
            var winkel = Winkel(bild, wert);
            stil.Marke(dc, mitte, bandradius - bandbreite / 2, winkel, volle);
            // Numbers appear only from radius 34 upward, at 72 % of the radius, with a font of 15
            // % of the radius and at least 8.
            if (volle && !(radius < 34))
            {
                var zahl = bild.Skala == Triebwerksskala.Zehnstel
                    ? (wert / 100).ToString("N0", De)
                    : wert.ToString("N0", De);
                var stelle = Instrumentenstil.AufDemRing(mitte, radius * 0.72, winkel);
                Instrumentenstil.Schreiben(dc, zahl, stil.Schrift, Math.Max(8, radius * 0.15),
                    stelle.X, stelle.Y, true, true, false);
            }
        }
    }

    /// <summary>
    /// Der Ladedruck als Kranz außen: Striche von 10 bis 35 inHg, der gefüllte Bogen bis zum
    /// aktuellen Wert und ein Keil als Zeiger.
    /// </summary>
    private static void Ladedruckkranz(DrawingContext dc, Instrumentenstil stil, Point mitte, double radius,
                                       Triebwerksbild bild)
    {
        var innen = radius * 0.84;
        var ringradius = (radius + innen) / 2;
        var ringbreite = radius - innen;

        Instrumentenstil.Bogen(dc, mitte, ringradius, Anfangswinkel, 120, stil.Zifferblatt, ringbreite, false);
        Instrumentenstil.Bogen(dc, mitte, innen, Anfangswinkel, 120, stil.Linie, 1, false);

        // Ticks mark 10, 15 … 35 inHg; ticks at multiples of ten are thicker and reach 85 % into
        // the ring instead of 50 %.
        for (var wert = 10.0; wert <= 35.01; wert += 5)
        {
            var zehner = Math.Abs(wert % 10) < 0.01;
            var winkel = Ladedruckwinkel(wert);
            dc.DrawLine(new Pen(stil.Leise, zehner ? 1.6 : 1),
                Instrumentenstil.AufDemRing(mitte, radius - 1, winkel),
                Instrumentenstil.AufDemRing(mitte, radius - ringbreite * (zehner ? 0.85 : 0.5), winkel));
        }

        // Without a pressure value only the empty ring and its ticks remain. The pointer then uses
        // the image's LadedruckAnteil, not Ladedruckwinkel.
        if (bild.LadedruckInHg is null) return;

        var zeigerwinkel = Anfangswinkel + Skalenbogen * bild.LadedruckAnteil;
        var keilfarbe = bild.Laeuft ? stil.GestelltLeise : stil.Leise;
        // The filled arc is skipped when the pointer is within half a degree of the start, so no
        // sliver is drawn.
        if (zeigerwinkel > -119.5)
        {
            Instrumentenstil.Bogen(dc, mitte, ringradius, Anfangswinkel, zeigerwinkel, stil.Erhoben,
                ringbreite * 0.9, false);
        }

        // The wedge is a triangle whose tip lies inside the inner edge and whose base of width
        // keilbreite lies on the outer edge.
        var keilbreite = Math.Max(4, radius * 0.1);
        var keil = new StreamGeometry();
        using (var ctx = keil.Open())
        {
            ctx.BeginFigure(Instrumentenstil.AufDemRing(mitte, innen - ringbreite * 0.35, zeigerwinkel), true, true);
            ctx.LineTo(Keilecke(mitte, radius - 1, zeigerwinkel, keilbreite, true), true, false);
            ctx.LineTo(Keilecke(mitte, radius - 1, zeigerwinkel, keilbreite, false), true, false);
        }
        keil.Freeze();
        dc.DrawGeometry(keilfarbe, new Pen(stil.Zifferblatt, 0.8), keil);
    }

    private static Point Keilecke(Point mitte, double radius, double winkel, double breite, bool links)
    {
        // Half the base width is turned into an angle through arc length, width / 2 / radius in
        // radians then to degrees: width 10 at radius 99 gives about 2.9°.
        var halberWinkel = breite / 2 / radius * (180 / Math.PI);
        return Instrumentenstil.AufDemRing(mitte, radius, winkel + (links ? -halberWinkel : halberWinkel));
    }

    /// <summary>
    /// 10 inHg maps to −120°, 22.5 to 0° and 35 to +120°; values outside that range are clamped.
    /// </summary>
    private static double Ladedruckwinkel(double wert) =>
        Anfangswinkel + Skalenbogen * Math.Clamp((wert - 10) / 25, 0, 1);

    /// <summary>
    /// Die Propellerstellung als innerer Ring; ohne Wert nur gestrichelt.
    /// </summary>
    private static void Propellerring(DrawingContext dc, Instrumentenstil stil, Point mitte, double radius,
                                      double? prozent)
    {
        var ringradius = radius * 0.5;
        var staerke = Math.Max(2.5, radius * 0.05);
        const double ende = 120;

        // Without a value, only a dashed full arc is drawn, with no fill and no knob.
        if (prozent is null)
        {
            var gestrichelt = new Pen(stil.Linie, staerke * 0.8)
            {
                DashStyle = new DashStyle(new[] { 1.2, 2.2 }, 0),
                StartLineCap = PenLineCap.Round,
                EndLineCap = PenLineCap.Round,
            };
            dc.DrawGeometry(null, gestrichelt, Instrumentenstil.Bogenform(mitte, ringradius, Anfangswinkel, ende));
            return;
        }

        Instrumentenstil.Bogen(dc, mitte, ringradius, Anfangswinkel, ende, stil.Linie, staerke, true);
        // The percentage is clamped to 0..100, so 50 gives 0°, straight up.
        var winkel = Anfangswinkel + Skalenbogen * Math.Clamp(prozent.Value, 0, 100) / 100;
        // The filled part needs an angle above the start, but the knob is drawn even at 0 %.
        if (winkel > Anfangswinkel)
        {
            Instrumentenstil.Bogen(dc, mitte, ringradius, Anfangswinkel, winkel, stil.Gestellt, staerke, true);
        }
        var knopf = Instrumentenstil.AufDemRing(mitte, ringradius, winkel);
        dc.DrawEllipse(stil.Gestellt, new Pen(stil.Zifferblatt, staerke * 0.4), knopf,
            staerke * 0.62, staerke * 0.62);
    }

    private static double Winkel(Triebwerksbild bild, double wert)
    {
        // A Skalenende of 0 or less is replaced by 1 to avoid dividing by zero; any positive value
        // then maps to +120°.
        var ende = bild.Skalenende > 0 ? bild.Skalenende : 1;
        return Anfangswinkel + Skalenbogen * Math.Clamp(wert / ende, 0, 1);
    }
}

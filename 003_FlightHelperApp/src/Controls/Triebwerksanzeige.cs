/*
 * Draws one engine as a round gauge: an RPM scale with green, yellow and red limit bands, a
 * manifold-pressure ring for 10 to 35 inHg around the edge, a propeller ring at half the radius,
 * and both ground-speed strings in the bottom corners. Every scale uses Anfangswinkel and
 * Skalenbogen, so all values land on the same 240-degree sweep from -120 to +120 degrees. The
 * helpers take centre and radius from their caller, read the engine data from a Triebwerksbild and
 * take colours and shared drawing routines from an Instrumentenstil.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using FlightHelper.App.Windows;
using FlightHelper.Core.Flight;
using FlightHelper.Core.Sprachen;

namespace FlightHelper.App.Controls;

/// <summary>
/// Ein einzelnes Triebwerk als Rundinstrument, Skala im Uhrzeigersinn.
/// </summary>
public sealed class Triebwerksanzeige : FrameworkElement
{
    /// <summary>
    /// The engine data the gauge draws; AffectsRender means assigning a new Triebwerksbild triggers
    /// a redraw.
    /// </summary>
    public static readonly DependencyProperty BildProperty = DependencyProperty.Register(
        nameof(Bild), typeof(Triebwerksbild), typeof(Triebwerksanzeige),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>Beide Groundspeed-Zeilen als Text: <c>52 kt</c> und <c>96 km/h</c>.</summary>
    public static readonly DependencyProperty GeschwindigkeitProperty = DependencyProperty.Register(
        nameof(Geschwindigkeit), typeof(string), typeof(Triebwerksanzeige),
        new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty GeschwindigkeitKmhProperty = DependencyProperty.Register(
        nameof(GeschwindigkeitKmh), typeof(string), typeof(Triebwerksanzeige),
        new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Start of every sweep in degrees; with the 240-degree Skalenbogen every scale ends at +120.
    /// </summary>
    private const double Anfangswinkel = -120;
    private const double Skalenbogen = 240;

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
    /// Clipping keeps corner text and outer arcs inside the element.
    /// </summary>
    public Triebwerksanzeige() => ClipToBounds = true;

    /// <summary>
    /// Scale digits are formatted with the culture from Sprache.Kultur, so number style follows the
    /// chosen language.
    /// </summary>
    private static CultureInfo Kultur => Sprache.Kultur;

    /// <summary>
    /// Das Gehäuse mit der Skala, am Verstellpropeller dazu der Ladedruckkranz, innen der
    /// Propellerring, der Zeiger, die Zahl im Ablesefenster und unten die Fußzeile.
    /// </summary>
    protected override void OnRender(DrawingContext dc)
    {
        double breite = ActualWidth;
        double hoehe = ActualHeight;
        if (breite <= 0 || hoehe <= 0)
        {
            return;
        }

        Instrumentenstil stil = new Instrumentenstil(this);
        dc.DrawRectangle(stil.Kachel, null, new Rect(0, 0, breite, hoehe));
        Triebwerksbild? bild = Bild;
        if (bild == null)
        {
            return;
        }
        // The bottom 18 px hold the footer; the ground-speed row, when set, takes 40 px above it.
        double unten = 18 + (Geschwindigkeit.Length > 0 || GeschwindigkeitKmh.Length > 0 ? 40 : 0);
        double aussen = Math.Max(22, Math.Min(breite, hoehe - unten) / 2 - 4);
        Point mitte = new Point(breite / 2, aussen + 4);
        double radius = stil.Geraet(dc, mitte, aussen);
        // Only a variable-pitch propeller reports a lever position; then the outer 16% of the dial
        // belong to the manifold-pressure ring and the RPM scale moves inside it.
        double skalenradius = radius;
        if (bild.PropellerProzent != null)
        {
            Ladedruckkranz(dc, stil, mitte, radius, bild);
            skalenradius = radius * 0.84 - 2;
        }
        // Without an engine there is no propeller lever either, so the ring is left out.
        if (bild.Skala != Triebwerksskala.Keine || bild.PropellerProzent != null)
        {
            Propellerring(dc, stil, mitte, skalenradius, bild.PropellerProzent);
        }
        if (bild.Skala != Triebwerksskala.Keine)
        {
            Skala(dc, stil, mitte, skalenradius, bild);
            Brush farbe = !bild.Laeuft ? stil.Leise
                : bild.Bereich == Drehzahlbereich.Rot ? stil.Gefahr
                : bild.Bereich == Drehzahlbereich.Gelb ? stil.Achtung
                : stil.Schrift;
            stil.Zeiger(dc, mitte, skalenradius, Winkel(bild, bild.Wert), farbe);
        }
        // The reading sits in the open bottom of the sweep, below the propeller ring.
        string ablesung = bild.Einheit.Length > 0 ? bild.Werttext + " " + bild.Einheit : bild.Werttext;
        stil.Ablesefenster(dc, ablesung, bild.Laeuft ? stil.Schrift : stil.Leise,
            new Point(mitte.X, mitte.Y + radius * 0.66), radius * 0.9, radius * 0.2);
        Geschwindigkeitszeile(dc, stil, breite, hoehe);
        Instrumentenstil.EingepasstSchreiben(dc, bild.Fusszeile,
            bild.Bereich == Drehzahlbereich.Rot ? stil.Gefahr : stil.Leise, 11, breite, hoehe - 2);
    }

    /// <summary>Beide Geschwindigkeiten unten links und rechts von der Armatur.</summary>
    private void Geschwindigkeitszeile(DrawingContext dc, Instrumentenstil stil, double breite, double hoehe)
    {
        // Nothing is drawn only when both strings are empty; if just one is set, it still appears
        // together with the label.
        if (Geschwindigkeit.Length == 0 && GeschwindigkeitKmh.Length == 0)
        {
            return;
        }

        // Font size is 11% of the width, clamped to 16..26: a 200 px gauge gets 22, a 100 px gauge
        // the minimum 16.
        double schriftgrad = Math.Max(16, Math.Min(26, breite * 0.11));
        double y = hoehe - 16;
        FormattedText links = Instrumentenstil.Zahl(Geschwindigkeit, stil.Schrift, schriftgrad);
        FormattedText rechts = Instrumentenstil.Zahl(GeschwindigkeitKmh, stil.Schrift, schriftgrad);
        FormattedText bezeichnung = Instrumentenstil.Text(Sprache.IstEnglisch ? "GROUND SPEED" : "ÜBER GRUND", stil.Leise, Math.Max(7, schriftgrad * 0.4));
        dc.DrawText(links, new Point(4, y - links.Height));
        dc.DrawText(rechts, new Point(breite - rechts.Width - 4, y - rechts.Height));
        // The label is centred above the figures only if it fits between 4 px margins; on narrow
        // gauges it is left out.
        if (bezeichnung.Width <= breite - 8)
        {
            dc.DrawText(bezeichnung, new Point((breite - bezeichnung.Width) / 2, y - links.Height - bezeichnung.Height));
        }
    }

    private void Skala(DrawingContext dc, Instrumentenstil stil, Point mitte, double radius, Triebwerksbild bild)
    {
        // The band is 7% of the radius thick, at least 3 px, and its centre sits half that plus 1
        // px inside the edge, so radius 100 gives ring 7 and radiusMarken 95.5.
        double ring = Math.Max(3, radius * 0.07);
        double radiusMarken = radius - ring / 2 - 1;
        Drehzahlgrenzen? grenzen = bild.Grenzen;
        if (grenzen != null)
        {
            Instrumentenstil.Bogen(dc, mitte, radiusMarken, Winkel(bild, grenzen.GruenAb), Winkel(bild, grenzen.GelbAb), stil.Grenze, ring, false);
            // When GelbAb is not below RotAb the yellow band is skipped and green meets red
            // directly.
            if (grenzen.GelbAb < grenzen.RotAb)
            {
                Instrumentenstil.Bogen(dc, mitte, radiusMarken, Winkel(bild, grenzen.GelbAb), Winkel(bild, grenzen.RotAb), stil.Achtung, ring, false);
            }
            Instrumentenstil.Bogen(dc, mitte, radiusMarken, Winkel(bild, grenzen.RotAb), Anfangswinkel + Skalenbogen, stil.Gefahr, ring, false);
        }
        // Hundreds-of-RPM scales tick every 250 and label every 500; all others tick every 10 and
        // label every 20.
        double schritt = bild.Skala == Triebwerksskala.Drehzahl ? 250 : 10;
        double hauptschritt = schritt * 2;
        for (double wert = 0; wert <= bild.Skalenende + 0.010; wert += schritt)
        {
            bool hauptmarke = Math.Abs(wert % hauptschritt) < 0.010;
            double winkel = Winkel(bild, wert);
            // Ticks start at the band's inner edge, radiusMarken - ring/2.
            stil.Marke(dc, mitte, radiusMarken - ring / 2, winkel, hauptmarke);
            // Digits only from radius 34 up; smaller gauges show bare ticks.
            if (hauptmarke && radius >= 34)
            {
                // In hundreds mode the label is divided by 100, so the 2500 mark reads 25.
                string ziffer = bild.Skala == Triebwerksskala.Drehzahl ? (wert / 100).ToString("N0", Kultur) : wert.ToString("N0", Kultur);
                Point lage = Instrumentenstil.AufDemRing(mitte, radius * 0.72, winkel);
                Instrumentenstil.Schreiben(dc, ziffer, stil.Schrift, Math.Max(8, radius * 0.15), lage.X, lage.Y, true, true);
            }
        }
    }

    private static void Ladedruckkranz(DrawingContext dc, Instrumentenstil stil, Point mitte, double radius, Triebwerksbild bild)
    {
        // The pressure ring is the outer 16% of the radius, drawn as one arc of width ringbreite
        // around ringmitte.
        double innen = radius * 0.84;
        double ringmitte = (radius + innen) / 2;
        double ringbreite = radius - innen;
        Instrumentenstil.Bogen(dc, mitte, ringmitte, Anfangswinkel, Anfangswinkel + Skalenbogen, stil.Zifferblatt, ringbreite, false);
        Instrumentenstil.Bogen(dc, mitte, innen, Anfangswinkel, Anfangswinkel + Skalenbogen, stil.Linie, 1, false);
        // zehn bis 35 inHg: jede Fünf ein Strich, jede Zehn ein langer
        for (double wert = Triebwerksbild.LadedruckAnfang; wert <= 35.01; wert += 5)
        {
            // Strokes at 10, 20 and 30 reach 85% into the ring, those at 15, 25 and 35 half.
            bool haupt = Math.Abs(wert % 10) < 0.010;
            double winkel = Ladedruckwinkel(wert);
            dc.DrawLine(new Pen(stil.Leise, haupt ? 1.6 : 1.0),
                Instrumentenstil.AufDemRing(mitte, radius - 1, winkel), Instrumentenstil.AufDemRing(mitte, radius - ringbreite * (haupt ? 0.85 : 0.5), winkel));
        }
        // Without a pressure reading only the empty scale is drawn, with no fill and no wedge.
        if (bild.LadedruckInHg == null)
        {
            return;
        }
        // The pointer comes from the share LadedruckAnteil over the full sweep, not from
        // Ladedruckwinkel; 0.5 puts it at 0 degrees, mid-scale.
        double zeiger = Anfangswinkel + Skalenbogen * bild.LadedruckAnteil;
        Brush fuellung = bild.Laeuft ? stil.GestelltLeise : stil.Leise;
        // The half-degree threshold keeps a share of 0 from drawing a zero-length fill arc.
        if (zeiger > Anfangswinkel + 0.5)
        {
            Instrumentenstil.Bogen(dc, mitte, ringmitte, Anfangswinkel, zeiger, stil.Erhoben, ringbreite * 0.9, false);
        }
        // der Zeiger als flacher Keil auf diesem Ring
        double keilbreite = Math.Max(4, radius * 0.10);
        StreamGeometry keil = new StreamGeometry();
        using (StreamGeometryContext sg = keil.Open())
        {
            // The wedge's tip reaches inside the ring, 35% of its width below innen, while its
            // base spans keilbreite along radius - 1.
            sg.BeginFigure(Instrumentenstil.AufDemRing(mitte, innen - ringbreite * 0.35, zeiger), true, true);
            sg.LineTo(Keilecke(mitte, radius - 1, zeiger, keilbreite, true), true, false);
            sg.LineTo(Keilecke(mitte, radius - 1, zeiger, keilbreite, false), true, false);
        }
        keil.Freeze();
        dc.DrawGeometry(fuellung, new Pen(stil.Zifferblatt, 0.8), keil);
    }

    private static Point Keilecke(Point mitte, double radius, double winkel, double breite, bool links)
    {
        // Half the base width becomes an angle as arc length over radius, converted to degrees:
        // width 10 at radius 100 gives 0.05 rad, about 2.9 degrees either side.
        double halberWinkel = breite / 2 / radius * (180.0 / Math.PI);
        return Instrumentenstil.AufDemRing(mitte, radius, winkel + (links ? -halberWinkel : halberWinkel));
    }

    /// <summary>Die Stellung auf der Ladedruckskala in Winkeln — sie reicht nur von 10 bis 35.</summary>
    private static double Ladedruckwinkel(double wert) =>
        Anfangswinkel + Skalenbogen * Math.Clamp((wert - Triebwerksbild.LadedruckAnfang) / (Triebwerksbild.LadedruckEnde - Triebwerksbild.LadedruckAnfang), 0, 1);

    private static void Propellerring(DrawingContext dc, Instrumentenstil stil, Point mitte, double radius, double? prozent)
    {
        double ringmitte = radius * 0.5;
        double ring = Math.Max(2.5, radius * 0.05);
        // ende holds the end angle of the sweep, +120 degrees.
        double ende = Anfangswinkel + Skalenbogen;
        if (prozent == null)
        {
            // ohne Meldung gestrichelt statt als leerer Kreis: leerer Fortschrittsring liest sich als 0 Prozent
            Pen punkte = new Pen(stil.Linie, ring * 0.8)
            {
                DashStyle = new DashStyle([1.2, 2.2], 0),
                StartLineCap = PenLineCap.Round,
                EndLineCap = PenLineCap.Round
            };
            dc.DrawGeometry(null, punkte, Instrumentenstil.Bogenform(mitte, ringmitte, Anfangswinkel, ende));
            return;
        }

        Instrumentenstil.Bogen(dc, mitte, ringmitte, Anfangswinkel, ende, stil.Linie, ring, true);
        // Percent is clamped to 0..100 and mapped onto the sweep: 50 gives 0 degrees and 150 is
        // drawn as 100.
        double zeiger = Anfangswinkel + Skalenbogen * Math.Clamp(prozent.Value, 0, 100) / 100.0;
        // At 0% no fill arc is drawn, but the head dot still marks the start.
        if (zeiger > Anfangswinkel)
        {
            Instrumentenstil.Bogen(dc, mitte, ringmitte, Anfangswinkel, zeiger, stil.Gestellt, ring, true);
        }
        Point kopf = Instrumentenstil.AufDemRing(mitte, ringmitte, zeiger);
        dc.DrawEllipse(stil.Gestellt, new Pen(stil.Zifferblatt, ring * 0.4), kopf, ring * 0.62, ring * 0.62);
    }

    private static double Winkel(Triebwerksbild bild, double wert)
    {
        // A Skalenende of zero or less falls back to 1, avoiding division by zero; every positive
        // value then clamps to the end.
        double ende = bild.Skalenende > 0 ? bild.Skalenende : 1;
        // Example: Skalenende 3000 and value 750 give -120 + 240 × 0.25 = -60 degrees; values
        // outside the scale stick to its ends.
        return Anfangswinkel + Skalenbogen * Math.Clamp(wert / ende, 0, 1);
    }
}

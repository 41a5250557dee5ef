using System.Windows;
using System.Windows.Media;
using FlightHelper.Core.Flight;

namespace FlightHelper.App.Controls;

/// <summary>
/// Der Höhenmesser als Rundinstrument: Skala mit einem Umlauf je 1000 Fuß,
/// Zeiger und Ablesefenster für Fuß und Meter, rechts daneben das
/// Steigratenband und am unteren Rand die Zahlenzeile mit der Steigrate.
/// </summary>
public sealed class Hoehenmesseranzeige : FrameworkElement
{
    /// <summary>Einteilungsschritt im Bild: 50 Fuß feiner, 100 Fuß mit Zahl.</summary>
    private const double Nebenschritt = 50;
    private const double Hauptschritt = 100;

    public static readonly DependencyProperty BildProperty =
        DependencyProperty.Register(
            nameof(Bild), typeof(Hoehenmesserbild), typeof(Hoehenmesseranzeige),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    public Hoehenmesserbild Bild
    {
        get => (Hoehenmesserbild)GetValue(BildProperty);
        set => SetValue(BildProperty, value);
    }

    public Hoehenmesseranzeige()
    {
        ClipToBounds = true;
    }

    protected override void OnRender(DrawingContext dc)
    {
        var breite = ActualWidth;
        var hoehe = ActualHeight;

        if (breite <= 0 || hoehe <= 0)
            return;

        var stil = new Instrumentenstil(this);

        dc.DrawRectangle(stil.Kachel, null, new Rect(0, 0, breite, hoehe));

        var bild = Bild;

        if (bild is null)
            return;

        // Rechts bleibt Platz für das Steigratenband, unten für die
        // Zahlenzeile; das Gerät nimmt den Rest.
        var bandbreite = Math.Clamp(breite * 0.1, 12, 22);
        var bandrand = bandbreite + 10;
        const double zeilenhoehe = 20;
        var platz = breite - bandrand;
        var radius = Math.Max(20, Math.Min(platz, hoehe - zeilenhoehe) / 2 - 4);
        var mitte = new Point(platz / 2, radius + 4);

        var radiusReal = stil.Geraet(dc, mitte, radius);

        Skala(dc, stil, mitte, radiusReal);
        stil.Zeiger(dc, mitte, radiusReal, bild.Zeigeranteil * 360.0, stil.Schrift);

        // Das Ablesefenster steht knapp über der Mitte
        var fenster = stil.Ablesefenster(dc, bild.Hoehentext + " ft", stil.Schrift,
            new Point(mitte.X, mitte.Y - radiusReal * 0.06), radiusReal * 1.15, radiusReal * 0.30);

        // Die metrische Höhe ist dieselbe Messung in der anderen Einheit.
        if (radiusReal >= 44)
            stil.Ablesefenster(dc, bild.Metertext, stil.Leise,
                new Point(mitte.X, fenster.Bottom + radiusReal * 0.15), radiusReal * 0.8,
                radiusReal * 0.17);

        Steigratenband(dc, stil, bild, new Rect(breite - bandbreite - 6, 8,
            bandbreite, radius * 2 - 8));

        // Die Zahlenzeile mit der Steigrate liegt am unteren Rand.
        Ratenzeile(dc, stil, bild, breite, hoehe);
    }

    private static void Skala(DrawingContext dc, Instrumentenstil stil, Point mitte, double radius)
    {
        var ring = radius - 2;

        for (double feet = 0; feet < 999.99; feet += Nebenschritt)
        {
            var haupt = Math.Abs(feet % Hauptschritt) < 0.01;

            // Ein Umlauf sind 1000 Fuß, die Zahlen stehen in Hunderten.
            var winkel = feet / 1000.0 * 360.0;

            if (!haupt && radius < 34)
                continue; // zu klein für feine Striche
            stil.Marke(dc, mitte, ring, winkel, haupt);

            if (haupt && radius >= 30)
            {
                var stelle = Instrumentenstil.AufDemRing(mitte, radius * 0.74, winkel);
                Instrumentenstil.Schreiben(dc, (feet / Hauptschritt).ToString("0"), stil.Schrift,
                    Math.Max(8, radius * 0.16), stelle.X, stelle.Y, true, true, false);
            }
        }
    }

    /// <summary>
    /// Das Steigratenband: ein schmales Instrument im Hochformat mit eigenem
    /// Rand, Mittellinie und Marken beim halben Ausschlag. Der Balken wächst
    /// beim Steigen nach oben und beim Sinken nach unten; bei gehaltener
    /// Höhe bleibt er weg.
    /// </summary>
    private static void Steigratenband(DrawingContext dc, Instrumentenstil stil, Hoehenmesserbild bild,
                                       Rect band)
    {
        if (band.Height < 24 || band.Width < 6)
            return;

        var rand = new Pen(stil.Linie, 1);
        dc.DrawRoundedRectangle(stil.Zifferblatt, rand, band, 3, 3);

        var mitte = band.Top + band.Height / 2;
        var halb = band.Height / 2 - 3;

        foreach (var stufe in new[] { 0.5, -0.5 })
        {
            var oben = mitte - halb * stufe;
            dc.DrawLine(rand, new Point(band.Left + 2, oben), new Point(band.Right - 2, oben));
        }

        dc.DrawLine(new Pen(stil.Leise, 1.4), new Point(band.Left, mitte), new Point(band.Right, mitte));

        if (bild.HaeltHoehe)
            return;

        var anteil = halb * bild.Steigrateanteil;
        var nadel = new Rect(band.Left + 2, anteil > 0 ? mitte - anteil : mitte, band.Width - 4, Math.Abs(anteil));
        dc.DrawRectangle(stil.Schrift, null, nadel);
    }

    /// <summary>
    /// Die Zahlenzeile am unteren Rand: links die Steigrate, bei gehaltener
    /// Höhe leise gesetzt, rechts die Bewegung, sofern beides nebeneinander
    /// passt.
    /// </summary>
    private static void Ratenzeile(DrawingContext dc, Instrumentenstil stil, Hoehenmesserbild bild,
                                   double breite, double hoehe)
    {
        var groesse = Math.Max(9, Math.Min(13, breite * 0.075));
        var rate = Instrumentenstil.Zahl(bild.Steigratentext, bild.HaeltHoehe ? stil.Leise : stil.Schrift, groesse);
        var bewegung = Instrumentenstil.Text(bild.Bewegungstext, stil.Leise, Math.Max(7, groesse * 0.78));

        var zeile = hoehe - 3;
        dc.DrawText(rate, new Point(4, zeile - rate.Height));

        if (rate.Width + bewegung.Width + 12 <= breite)
            dc.DrawText(bewegung, new Point(breite - bewegung.Width - 4,
                zeile - bewegung.Height - 1));
    }
}

/*
 * Draws a wind indicator as one round instrument from a Windbild and a preformatted temperature
 * string. A dial with ticks sits at the top of the tile, the wind arrow turns to the relative
 * angle, and the knots show in a reading window with the unit below it. The direction text sits
 * top left, the temperature top right and a short text along the bottom. Both properties redraw on
 * change, and Instrumentenstil supplies the colours and shared drawing routines.
 */
using System.Windows;
using System.Windows.Media;
using FlightHelper.App.Windows;
using FlightHelper.Core.Nav;

namespace FlightHelper.App.Controls;

/// <summary>
/// Die Windrose: die Ringblende mit Nasenmarke am oberen Rand, der Pfeil in relativer Windrichtung,
/// die Knoten im Ablesefenster, Richtung und Temperatur in der Kopfzeile und der Kurztext unten.
/// </summary>
public sealed class Windrose : FrameworkElement
{
    public static readonly DependencyProperty WindProperty = DependencyProperty.Register(
        nameof(Wind), typeof(Windbild), typeof(Windrose),
        new FrameworkPropertyMetadata(default(Windbild), FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty TemperaturProperty = DependencyProperty.Register(
        nameof(Temperatur), typeof(string), typeof(Windrose),
        new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

    public Windrose() => ClipToBounds = true;

    public Windbild Wind
    {
        get => (Windbild)GetValue(WindProperty);
        set => SetValue(WindProperty, value);
    }

    /// <summary>Bereits formatiert mit Celsiuszeichen — die Rose liest keine Einheiten.</summary>
    public string Temperatur
    {
        get => (string)GetValue(TemperaturProperty);
        set => SetValue(TemperaturProperty, value);
    }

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
        Windbild wind = Wind;
        // The dial fits the smaller of the width and the height minus 24 px, which stays free for
        // the short text, less a 4 px margin, and never shrinks below 20. Example: 200 × 224 gives
        // radius 96 and centre y 100.
        double radius = Math.Max(20, Math.Min(breite, hoehe - 24) / 2 - 4);
        Point mitte = new Point(breite / 2, radius + 4);
        // Geraet draws the housing and returns the radius r that every later part uses in place of
        // radius.
        double r = stil.Geraet(dc, mitte, radius);
        // Twelve ticks every 30 degrees; those at 0, 90, 180 and 270 are major.
        for (int grad = 0; grad < 360; grad += 30)
        {
            stil.Marke(dc, mitte, r, grad, grad % 90 == 0);
        }
        Nasenmarke(dc, stil, mitte, r);
        if (!wind.Windstille)
        {
            // bei Windstille kein Zeiger: er sagt dann nichts
            Zeiger(dc, stil, mitte, r, wind.RelativGrad);
        }
        // The reading window sits just above centre, and the rectangle it returns places the kt
        // unit below it; calm greys the knots with Leise.
        Rect fenster = stil.Ablesefenster(dc, wind.Knotentext, wind.Windstille ? stil.Leise : stil.Schrift, new Point(mitte.X, mitte.Y - r * 0.04), r * 0.66, r * 0.34);
        Instrumentenstil.Schreiben(dc, "kt", stil.Leise, Math.Max(8, r * 0.14), mitte.X, fenster.Bottom + r * 0.10, true, true);
        // Richtung links oben, Temperatur rechts oben
        double kopfgrad = Math.Max(9, r * 0.22);
        Instrumentenstil.Schreiben(dc, wind.Richtungstext, stil.Leise, kopfgrad, 2, 0);
        // Temperature is drawn right-aligned only when the string is not empty.
        if (Temperatur.Length > 0)
        {
            FormattedText messung = Instrumentenstil.Zahl(Temperatur, stil.Leise, kopfgrad);
            dc.DrawText(messung, new Point(breite - messung.Width - 2, 0));
        }
        // The short text is drawn at size 11 across the full width at the bottom edge.
        Instrumentenstil.EingepasstSchreiben(dc, wind.Kurztext, stil.Leise, 11, breite, hoehe - 2);
    }

    private static void Nasenmarke(DrawingContext dc, Instrumentenstil stil, Point mitte, double radius)
    {
        // The tip sits 4% of the radius inside the ring and the base 0.9 × hoehe outside it, so
        // the triangle points inward from the top.
        Point spitze = new Point(mitte.X, mitte.Y - radius + radius * 0.04);
        double hoehe = Math.Max(3, radius * 0.10);
        StreamGeometry dreieck = new StreamGeometry();
        using (StreamGeometryContext sg = dreieck.Open())
        {
            sg.BeginFigure(spitze, true, true);
            sg.LineTo(new Point(mitte.X - hoehe, mitte.Y - radius - hoehe * 0.9), true, false);
            sg.LineTo(new Point(mitte.X + hoehe, mitte.Y - radius - hoehe * 0.9), true, false);
        }
        dreieck.Freeze();
        dc.DrawGeometry(stil.Schrift, null, dreieck);
    }

    private static void Zeiger(DrawingContext dc, Instrumentenstil stil, Point mitte, double radius, double relativGrad)
    {
        // The shaft runs from 94% to 50% of the radius along relativGrad, with its round cap at
        // the outer end.
        Point spitze = Instrumentenstil.AufDemRing(mitte, radius * 0.94, relativGrad);
        Point fuss = Instrumentenstil.AufDemRing(mitte, radius * 0.50, relativGrad);
        dc.DrawLine(new Pen(stil.Grenze, Math.Max(2, radius * 0.035)) { StartLineCap = PenLineCap.Round }, spitze, fuss);
        double basisradius = radius * 0.74;
        StreamGeometry pfeilspitze = new StreamGeometry();
        using (StreamGeometryContext sg = pfeilspitze.Open())
        {
            // The arrowhead's tip is the inner end, fuss, and its base lies at 74% of the radius,
            // 8 degrees either side, so the arrow points toward the centre.
            sg.BeginFigure(fuss, true, true);
            sg.LineTo(Instrumentenstil.AufDemRing(mitte, basisradius, relativGrad - 8), true, false);
            sg.LineTo(Instrumentenstil.AufDemRing(mitte, basisradius, relativGrad + 8), true, false);
        }
        pfeilspitze.Freeze();
        dc.DrawGeometry(stil.Grenze, null, pfeilspitze);
    }
}

/*
 * Draws a trim indicator as a framed tile with a centre line and a filled bar that grows from the
 * centre in proportion to Anteil, clamped to −1..1. Senkrecht switches the axis. Horizontally,
 * negative values grow left and positive values grow right; vertically, positive values grow up
 * and negative values grow down. Neutral picks the quiet colour instead of the active one, and all
 * three properties redraw the control when they change.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace FlightHelper.App.Controls;

/// <summary>
/// Der Trimmbalken: der Ausschlag von der Mitte aus, waagerecht oder senkrecht.
/// </summary>
public sealed class Trimmbalken : FrameworkElement
{
    public static readonly DependencyProperty AnteilProperty =
        DependencyProperty.Register(nameof(Anteil), typeof(double), typeof(Trimmbalken),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty NeutralProperty =
        DependencyProperty.Register(nameof(Neutral), typeof(bool), typeof(Trimmbalken),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty SenkrechtProperty =
        DependencyProperty.Register(nameof(Senkrecht), typeof(bool), typeof(Trimmbalken),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

    public double Anteil
    {
        get => (double)GetValue(AnteilProperty);
        set => SetValue(AnteilProperty, value);
    }

    public bool Neutral
    {
        get => (bool)GetValue(NeutralProperty);
        set => SetValue(NeutralProperty, value);
    }

    public bool Senkrecht
    {
        get => (bool)GetValue(SenkrechtProperty);
        set => SetValue(SenkrechtProperty, value);
    }

    protected override void OnRender(DrawingContext dc)
    {
        var breite = ActualWidth;
        var hoehe = ActualHeight;
        if (breite <= 0 || hoehe <= 0) return;

        var stil = new Instrumentenstil(this);
        var rahmen = new Pen(stil.Linie, 1);
        dc.DrawRoundedRectangle(stil.Kachel, rahmen, new Rect(0, 0, breite, hoehe), 3, 3);

        // The centre along the active axis also limits the bar: its longest length is mitte − 2.
        var mitte = Senkrecht ? hoehe / 2 : breite / 2;
        dc.DrawLine(rahmen,
            Senkrecht ? new Point(1, mitte) : new Point(mitte, 1),
            Senkrecht ? new Point(breite - 1, mitte) : new Point(mitte, hoehe - 1));

        var aktiv = stil.Grenze;
        var leise = stil.Leise;
        // Magnitudes below 0.0001 leave only the frame and the centre line.
        var anteil = Math.Clamp(Anteil, -1, 1);
        if (Math.Abs(anteil) < 0.0001) return;

        // At least 2 px, so small deflections stay visible; width 100 with Anteil −0.5 gives 0.5 ×
        // 48 = 24 px, spanning 26 to 50.
        var laenge = Math.Max(Math.Abs(anteil) * (mitte - 2), 2);
        var farbe = Neutral ? leise : aktiv;

        if (Senkrecht)
        {
            // A positive value extends upward from the centre, a negative one downward.
            var oben = anteil > 0 ? mitte - laenge : mitte;
            dc.DrawRoundedRectangle(farbe, null, new Rect(2, oben, breite - 4, laenge), 2, 2);
            return;
        }

        // A negative value starts left of the centre and ends at it, a positive one starts at the
        // centre.
        var links = anteil < 0 ? mitte - laenge : mitte;
        dc.DrawRoundedRectangle(farbe, null, new Rect(links, 2, laenge, hoehe - 4), 2, 2);
    }
}

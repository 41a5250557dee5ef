/*
 * Draws a trim tile: a rounded frame, a line across its middle and, for a non-zero Anteil, a
 * rounded bar whose length is proportional to Anteil. Senkrecht picks the axis and Neutral the bar
 * colour, and all three properties redraw on change.
 */
using System.Windows;
using System.Windows.Media;
using FlightHelper.App.Windows;

namespace FlightHelper.App.Controls;

/// <summary>
/// Eine Trimmanzeige als flache Kachel, in der der farbige Balken von der Mitte aus wächst —
/// nach links oder rechts, nach unten oder oben.
/// Der Mittelstrich steht für die neutrale Stellung.
/// </summary>
public sealed class Trimmbalken : FrameworkElement
{
    public static readonly DependencyProperty AnteilProperty = DependencyProperty.Register(
        nameof(Anteil), typeof(double), typeof(Trimmbalken),
        new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty NeutralProperty = DependencyProperty.Register(
        nameof(Neutral), typeof(bool), typeof(Trimmbalken),
        new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty SenkrechtProperty = DependencyProperty.Register(
        nameof(Senkrecht), typeof(bool), typeof(Trimmbalken),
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
        double breite = ActualWidth;
        double hoehe = ActualHeight;
        // A zero-sized element draws nothing, and no Instrumentenstil is built.
        if (breite <= 0 || hoehe <= 0)
        {
            return;
        }
        Instrumentenstil stil = new Instrumentenstil(this);
        Pen rahmen = new Pen(stil.Linie, 1);
        dc.DrawRoundedRectangle(stil.Kachel, rahmen, new Rect(0, 0, breite, hoehe), 3, 3);
        // der Mittelstrich ist die neutrale Stellung, von der aus der Balken wächst
        double mitte = Senkrecht ? hoehe / 2 : breite / 2;
        dc.DrawLine(rahmen,
            Senkrecht ? new Point(1, mitte) : new Point(mitte, 1),
            Senkrecht ? new Point(breite - 1, mitte) : new Point(mitte, hoehe - 1));

        // Anteil is clamped to -1..1; values within 0.0001 of zero leave only the frame and centre
        // line.
        double anteil = Math.Clamp(Anteil, -1.0, 1.0);
        if (Math.Abs(anteil) < 0.0001)
        {
            return;
        }

        // Full deflection reaches mitte - 2, matching the 2 px inset, and any non-zero share gets
        // at least 2 px. Example: width 200, Anteil -0.5 gives mitte 100, laenge 49 and a bar from
        // 51 to 100.
        double laenge = Math.Max(Math.Abs(anteil) * (mitte - 2), 2);
        // Neutral true draws the bar in the quiet Leise colour, otherwise in Grenze; Neutral
        // defaults to true.
        Brush farbe = Neutral ? stil.Leise : stil.Grenze;
        if (Senkrecht)
        {
            // positiv wächst der Balken von der Mitte nach oben, negativ nach unten
            double oben = anteil > 0 ? mitte - laenge : mitte;
            dc.DrawRoundedRectangle(farbe, null, new Rect(2, oben, breite - 4, laenge), 2, 2);
        }
        else
        {
            // positiv wächst der Balken von der Mitte nach rechts, negativ nach links
            double links = anteil < 0 ? mitte - laenge : mitte;
            dc.DrawRoundedRectangle(farbe, null, new Rect(links, 2, laenge, hoehe - 4), 2, 2);
        }
    }
}

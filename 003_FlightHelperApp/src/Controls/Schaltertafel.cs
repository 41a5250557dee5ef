/*
 * Draws a panel of indicator lamps in a grid of two columns, with as many rows as the lamp count
 * needs. OnRender first fills the whole area with the tile brush, then gives every lamp an equal
 * cell with a fixed gap between cells. Feld draws each cell as a tinted, outlined box when the
 * lamp is on and a plain box when it is off, and shrinks the short label until it fits. Lampen is
 * registered with AffectsRender, so assigning a different list redraws the panel.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using FlightHelper.Core.Flight;

namespace FlightHelper.App.Controls;

/// <summary>
/// Ein Feld Kontrollleuchten, das sein Raster selbst aus der Zahl der Lampen rechnet.
/// </summary>
public sealed class Schaltertafel : FrameworkElement
{
    public static readonly DependencyProperty LampenProperty =
        DependencyProperty.Register(nameof(Lampen), typeof(IReadOnlyList<Lampe>), typeof(Schaltertafel),
            new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.AffectsRender));

    public IReadOnlyList<Lampe>? Lampen
    {
        get => (IReadOnlyList<Lampe>?)GetValue(LampenProperty);
        set => SetValue(LampenProperty, value);
    }

    private const int Spalten = 2;
    private const double Luft = 4;

    /// <summary>
    /// Clipping keeps rows that run past the bottom at the minimum cell height, and labels that are
    /// still too wide, inside the control.
    /// </summary>
    public Schaltertafel() => ClipToBounds = true;

    protected override void OnRender(DrawingContext dc)
    {
        var breite = ActualWidth;
        var hoehe = ActualHeight;
        if (breite <= 0 || hoehe <= 0) return;

        var stil = new Instrumentenstil(this);
        dc.DrawRectangle(stil.Kachel, null, new Rect(0, 0, breite, hoehe));

        var lampen = Lampen;
        if (lampen is null || lampen.Count == 0) return;

        // Rows round up, so 5 lamps give ceil(2.5) = 3 rows and the last row holds one lamp in the
        // left column.
        var zeilen = (int)System.Math.Ceiling(lampen.Count / (double)Spalten);
        // There is only one gap, between the two columns, so a width of 100 gives two cells of
        // (100 - 4) / 2 = 48.
        var feldBreite = (breite - Luft) / Spalten;
        // Gaps lie only between rows, so 3 rows in a height of 60 give (60 - 8) / 3 ≈ 17.3; the
        // floor of 14 can push later rows past the bottom.
        var feldHoehe = System.Math.Max(14, (hoehe - Luft * (zeilen - 1)) / zeilen);

        for (var i = 0; i < lampen.Count; i++)
        {
            // Cells fill row by row, so index 3 lands in column 1 of row 1.
            var spalte = i % Spalten;
            var zeile = i / Spalten;
            Feld(dc, stil, lampen[i], new Rect(spalte * (feldBreite + Luft), zeile * (feldHoehe + Luft),
                feldBreite, feldHoehe));
        }
    }

    private static void Feld(DrawingContext dc, Instrumentenstil stil, Lampe lampe, Rect platz)
    {
        // Any colour other than Gruen or Bernstein falls back to the quiet brush.
        var farbe = lampe.Farbe switch
        {
            Lampenfarbe.Gruen => stil.Grenze,
            Lampenfarbe.Bernstein => stil.Achtung,
            _ => stil.Leise,
        };

        // The radius is capped at 4 and at a quarter of the cell height, so low cells keep
        // sensible corners.
        var eckenradius = System.Math.Min(4, platz.Height / 4);

        if (lampe.An)
        {
            // The brush is cloned so the 16 % opacity affects only this fill, not the border and
            // label that use the same colour.
            var fuellung = farbe.Clone();
            fuellung.Opacity = 0.16;
            fuellung.Freeze();
            dc.DrawRoundedRectangle(fuellung, new Pen(farbe, 1.2), platz, eckenradius, eckenradius);
        }
        else
        {
            dc.DrawRoundedRectangle(stil.Zifferblatt, new Pen(stil.Linie, 1), platz, eckenradius, eckenradius);
        }

        // The font size is 45 % of the cell height, held between 7 and 11; the loop below then
        // steps down by 0.5 until the text leaves 3 px on each side or the size reaches 6.
        var groesse = System.Math.Max(7, System.Math.Min(11, platz.Height * 0.45));
        var text = Instrumentenstil.Text(lampe.Kurz, lampe.An ? farbe : stil.Leise, groesse);
        // Zu lang für die Zelle? Lieber kleiner als abgeschnitten — so lange kleiner, bis es passt.
        while (text.Width > platz.Width - 6 && groesse > 6)
        {
            groesse -= 0.5;
            text = Instrumentenstil.Text(lampe.Kurz, lampe.An ? farbe : stil.Leise, groesse);
        }

        // The label is centred in its cell both ways.
        dc.DrawText(text, new Point(
            platz.X + (platz.Width - text.Width) / 2,
            platz.Y + (platz.Height - text.Height) / 2));
    }
}

/*
 * Keeps hue, saturation and brightness in three separate fields as the one source of truth. Each
 * input path writes those fields and then calls Uebernehmen: dragging in the field, dragging on
 * the hue bar, the RGB sliders, the hex box and Setzen. Uebernehmen derives Farbe through NachRgb,
 * writes it back into the sliders, numbers, hex box and marker positions, and then raises
 * FarbeGeaendert. While it writes, _aktualisiert is set so the slider and hex handlers ignore
 * their own echoes.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FlightHelper.App.Controls;

/// <summary>
/// Ein Farbwähler im eigenen Design: das große Feld aus Sättigung und
/// Helligkeit, der Farbtonbalken, daneben die Zahlengrößen Rot, Grün und
/// Blau mit dem Hex-Wert. Farbton, Sättigung und Helligkeit werden getrennt
/// gehalten, damit ein Grauton beim Wählen nicht durch die Umrechnung in
/// eine bunte Farbe springt.
/// </summary>
public partial class Farbwaehler : UserControl
{
    /// <summary>
    /// Pointer positions are divided by these sizes to get fractions, and Uebernehmen multiplies by
    /// them to place the markers, so both directions share one scale; X = 140 in the field means
    /// saturation 0.5.
    /// </summary>
    private const double Feldbreite = 280;
    private const double Feldhoehe = 170;
    private const double Farbtonbreite = 280;

    /// <summary>Gewählte Farbe.</summary>
    public Color Farbe { get; private set; } = Colors.Red;

    /// <summary>
    /// Hue is held in degrees 0 to 360, and saturation and brightness as 0 to 1.
    /// </summary>
    private double _farbton;
    private double _saettigung;
    private double _helligkeit;
    /// <summary>
    /// True only while Uebernehmen is writing into the controls.
    /// </summary>
    private bool _aktualisiert;
    /// <summary>
    /// Set on mouse down and cleared on mouse up, so moves only count during a drag that started on
    /// the same element.
    /// </summary>
    private bool _ziehtImFeld;
    private bool _ziehtAmFarbton;

    public Farbwaehler()
    {
        InitializeComponent();
        // Also paints ProbeAlt red, because alsBisher defaults to true.
        Setzen(Colors.Red);
        // Erst fertig geladen ist die Anzeige aufgebaut, vorher sind
        // Farbe und Marke nicht an ihrem Platz.
        Loaded += (_, _) => Uebernehmen(stelleHex: true);
    }

    /// <summary>Farbe als RGB-Hex ("#RRGGBB").</summary>
    public string Hex => $"#{Farbe.R:X2}{Farbe.G:X2}{Farbe.B:X2}";

    /// <summary>Feuert bei jeder Änderung der ausgewählten Farbe.</summary>
    public event EventHandler FarbeGeaendert;

    // ---- Setze -------------------------------------------------------

    /// <summary>
    /// Setzt eine Farbe. Mit <paramref name="alsBisher"/> wird sie zugleich
    /// als bisherige Farbe gezeigt.
    /// </summary>
    public void Setzen(Color farbe, bool alsBisher = true)
    {
        if (alsBisher && ProbeAlt is not null)
            ProbeAlt.Background = new SolidColorBrush(farbe);

        (_farbton, _saettigung, _helligkeit) = NachHsv(farbe);
        Uebernehmen();
    }

    /// <summary>"#RRGGBB" oder "RRGGBB" als Farbe festsetzen.</summary>
    public void Setzen(string hex, bool alsBisher = true)
    {
        // An unreadable hex string leaves the colour and both previews unchanged.
        if (AusHex(hex) is not Color c)
            return;

        Setzen(c, alsBisher);
    }

    /// <summary>Wandelt "#RRGGBB" oder "RRGGBB" in eine Farbe um, wenn möglich.</summary>
    public static Color? AusHex(string hex)
    {
        // A null input stays null and fails the check below; " #FF8000 " becomes "FF8000", and
        // every leading '#' is removed.
        var ziffern = hex?.Trim().TrimStart('#');

        // Exactly six hex digits, in upper or lower case, are required, so an alpha channel or the
        // short three-digit form returns null.
        if (ziffern is not { Length: 6 } || !ziffern.All(Uri.IsHexDigit))
            return null;

        // "FF8000" gives 255, 128 and 0.
        var r = byte.Parse(ziffern[0..2], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        var g = byte.Parse(ziffern[2..4], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        var b = byte.Parse(ziffern[4..6], NumberStyles.HexNumber, CultureInfo.InvariantCulture);

        return Color.FromRgb(r, g, b);
    }

    // ---- Zeigereien ---------------------------------------------------

    private void Feld_MouseDown(object sender, MouseButtonEventArgs e)
    {
        _ziehtImFeld = true;
        ((UIElement)sender).CaptureMouse();
        // Capturing the mouse keeps move and up events arriving when the pointer leaves the field.
        FeldAnwenden(e.GetPosition((IInputElement)sender));
    }

    private void Feld_MouseMove(object sender, MouseEventArgs e)
    {
        if (_ziehtImFeld && e.LeftButton == MouseButtonState.Pressed)
            FeldAnwenden(e.GetPosition((IInputElement)sender));
    }

    private void Feld_MouseUp(object sender, MouseButtonEventArgs e)
    {
        _ziehtImFeld = false;
        ((UIElement)sender).ReleaseMouseCapture();
    }

    private void FeldAnwenden(Point ort)
    {
        // Y is inverted so the top edge is full brightness; Y = 85 of 170 gives brightness 0.5,
        // and points outside are clamped to the edge.
        _saettigung = Math.Clamp(ort.X / Feldbreite, 0.0, 1.0);
        _helligkeit = 1.0 - Math.Clamp(ort.Y / Feldhoehe, 0.0, 1.0);
        Uebernehmen();
    }

    private void Farbton_MouseDown(object sender, MouseButtonEventArgs e)
    {
        _ziehtAmFarbton = true;
        ((UIElement)sender).CaptureMouse();
        FarbtonAnwenden(e.GetPosition((IInputElement)sender));
    }

    private void Farbton_MouseMove(object sender, MouseEventArgs e)
    {
        if (_ziehtAmFarbton && e.LeftButton == MouseButtonState.Pressed)
            FarbtonAnwenden(e.GetPosition((IInputElement)sender));
    }

    private void Farbton_MouseUp(object sender, MouseButtonEventArgs e)
    {
        _ziehtAmFarbton = false;
        ((UIElement)sender).ReleaseMouseCapture();
    }

    private void FarbtonAnwenden(Point ort)
    {
        // X = 70 of 280 gives hue 90; the right edge gives 360, which NachRgb draws as red.
        _farbton = Math.Clamp(ort.X / Farbtonbreite, 0.0, 1.0) * 360.0;
        Uebernehmen();
    }

    // ---- Regler und Hex -----------------------------------------------

    private void Regler_Changed(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        if (_aktualisiert)
            return;

        (_farbton, _saettigung, _helligkeit) = NachHsv(
            Color.FromRgb((byte)ReglerR.Value, (byte)ReglerG.Value, (byte)ReglerB.Value));
        Uebernehmen();
    }

    private void Hex_Changed(object sender, TextChangedEventArgs e)
    {
        if (_aktualisiert || AusHex(HexFeld.Text) is not Color c)
            return;

        (_farbton, _saettigung, _helligkeit) = NachHsv(c);
        // The box is not rewritten, so text being typed keeps its caret and its casing; "#ff8000"
        // stays lowercase.
        Uebernehmen(stelleHex: false);
    }

    // ---- Darstellung zeichnen ----------------------------------------

    private void Uebernehmen(bool stelleHex = true)
    {
        // Does nothing until the named elements of the markup exist.
        if (Farbtonflaeche is null)
            return;

        _aktualisiert = true;

        // The finally block clears the flag even if a write throws, otherwise later input would be
        // ignored.
        try
        {
            Farbe = NachRgb(_farbton, _saettigung, _helligkeit);
            // The field background shows the pure hue at full saturation and brightness.
            Farbtonflaeche.Fill = new SolidColorBrush(NachRgb(_farbton, 1.0, 1.0));
            ProbeNeu.Background = new SolidColorBrush(Farbe);

            // These assignments raise Regler_Changed, which returns at once because the flag is
            // set.
            ReglerR.Value = Farbe.R;
            ReglerG.Value = Farbe.G;
            ReglerB.Value = Farbe.B;

            WertR.Text = Farbe.R.ToString(CultureInfo.InvariantCulture);
            WertG.Text = Farbe.G.ToString(CultureInfo.InvariantCulture);
            WertB.Text = Farbe.B.ToString(CultureInfo.InvariantCulture);

            if (stelleHex)
                HexFeld.Text = Hex;

            // Die Marken werden um ihre halbe Größe versetzt, damit ihre
            // Mitte auf der gewählten Stelle sitzt.
            Canvas.SetLeft(Feldmarke, _saettigung * Feldbreite - Feldmarke.Width / 2);
            Canvas.SetTop(Feldmarke, (1.0 - _helligkeit) * Feldhoehe - Feldmarke.Height / 2);
            // The outer marker simply copies the position of the inner one.
            Canvas.SetLeft(FeldmarkeAussen, Canvas.GetLeft(Feldmarke));
            Canvas.SetTop(FeldmarkeAussen, Canvas.GetTop(Feldmarke));

            Canvas.SetLeft(Farbtonmarke, _farbton / 360.0 * Farbtonbreite - Farbtonmarke.Width / 2);
        }
        finally
        {
            _aktualisiert = false;
        }

        // The event is raised after the flag is cleared, so a handler may call Setzen again.
        FarbeGeaendert?.Invoke(this, EventArgs.Empty);
    }

    // ---- Umrechnung ---------------------------------------------------

    private static (double Ton, double Saettigung, double Helligkeit) NachHsv(Color farbe)
    {
        // (255, 128, 0) gives r = 1, g ≈ 0.502 and b = 0, with a span of 1 and hue 60 · 0.502 ≈
        // 30.1.
        var r = farbe.R / 255.0;
        var g = farbe.G / 255.0;
        var b = farbe.B / 255.0;

        var max = Math.Max(r, Math.Max(g, b));
        var min = Math.Min(r, Math.Min(g, b));
        var spanne = max - min;

        var ton = 0.0;

        if (spanne > 0)
        {
            if (max == r)
                ton = 60.0 * ((g - b) / spanne % 6.0);
            else if (max == g)
                ton = 60.0 * ((b - r) / spanne + 2.0);
            else
                ton = 60.0 * ((r - g) / spanne + 4.0);
        }

        // C# % keeps the sign, so (255, 0, 128) yields about −30.1, which becomes 329.9.
        if (ton < 0)
            ton += 360.0;

        // For black the saturation is set to 0 to avoid dividing by zero.
        return (ton, max == 0 ? 0.0 : spanne / max, max);
    }

    private static Color NachRgb(double ton, double saettigung, double helligkeit)
    {
        var chroma = helligkeit * saettigung;
        // For hue 30 with s = v = 1: chroma 1, 30/60 % 2 = 0.5, so the middle value is 0.5, giving
        // (255, 128, 0) after rounding.
        var zwischen = chroma * (1.0 - Math.Abs(ton / 60.0 % 2.0 - 1.0));
        var grund = helligkeit - chroma;

        // Hue 360 falls into the last arm, where the middle value is 0, so it yields red like hue
        // 0.
        var (r, g, b) = ton switch
        {
            < 60 => (chroma, zwischen, 0.0),
            < 120 => (zwischen, chroma, 0.0),
            < 180 => (0.0, chroma, zwischen),
            < 240 => (0.0, zwischen, chroma),
            < 300 => (zwischen, 0.0, chroma),
            _ => (chroma, 0.0, zwischen),
        };

        return Color.FromRgb(
            (byte)Math.Round((r + grund) * 255.0),
            (byte)Math.Round((g + grund) * 255.0),
            (byte)Math.Round((b + grund) * 255.0));
    }
}

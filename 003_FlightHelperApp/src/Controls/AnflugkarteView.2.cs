/*
 * Draws a course-up, top-down sketch of the approach in the bound Sicht, or a hint text when it
 * has no plan. OnRender scales the map so the farthest approach point fits the outer ring. It then
 * converts every map point through one local projection around the own position and course. It
 * draws, in order, the rings, runway, legs, aircraft symbol, north arrow and text, so later items
 * lie on top. Brushes are looked up from resources on each render, with built-in colors when a key
 * is missing.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using FlightHelper.App.ViewModels;
using FlightHelper.Core.Nav;

namespace FlightHelper.App.Controls;

/// <summary>
/// Zeichnet die Landehilfe als Draufsicht.
/// </summary>
/// <remarks>
/// Sie skizziert den Anflug von oben, maßstabstreu nach Platzkoordinaten und mit dem Kurs
/// nach oben; ein kleiner Pfeil zeigt Norden. Das Flugzeugsymbol steht fest in der Bildmitte,
/// die Bahn und die Meilenkreise ziehen sich durchs Bild. Das ist eine Hilfe und ersetzt weder
/// die Navigation noch den Sichtflug.
/// </remarks>
public sealed class AnflugkarteView : FrameworkElement
{
    /// <summary>
    /// AffectsRender makes WPF invalidate the visual whenever a different value is assigned, so a
    /// new Sicht leads to a fresh OnRender.
    /// </summary>
    public static readonly DependencyProperty SichtProperty =
        DependencyProperty.Register(nameof(Sicht), typeof(Anflugsicht), typeof(AnflugkarteView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    public Anflugsicht? Sicht
    {
        get => (Anflugsicht?)GetValue(SichtProperty);
        set => SetValue(SichtProperty, value);
    }

    private static readonly CultureInfo De = CultureInfo.GetCultureInfo("de-DE");

    /// <summary>Kleinster gezeigter Bereich in Meilen, damit am Platz die Bahn nicht riesig wird.</summary>
    private const double MinBereichNm = 1.5;

    /// <summary>Größter Bereich, danach ist der Anflug nicht mehr zu erkennen.</summary>
    private const double MaxBereichNm = 12;

    public AnflugkarteView()
    {
        // Keeps legs and labels that fall beyond the outer ring from drawing outside the control.
        ClipToBounds = true;
    }

    /// <summary>Zeichnet den sichtbaren Ausschnitt des Anflugs aus Pinseln und vorberechneten Punkten.</summary>
    protected override void OnRender(DrawingContext dc)
    {
        var breite = ActualWidth;
        var hoehe = ActualHeight;
        // Before layout, or when collapsed, the size is zero and nothing can be scaled.
        if (breite <= 0 || hoehe <= 0) return;

        // Looking brushes up here, not caching them, lets replaced resource brushes appear on the
        // next render.
        var grund = Pinsel("BgBrush", Color.FromRgb(11, 15, 20));
        var linie = Pinsel("LineBrush", Color.FromRgb(42, 54, 68));
        var text = Pinsel("TextBrush", Color.FromRgb(230, 237, 243));
        var leise = Pinsel("MutedBrush", Color.FromRgb(138, 154, 168));
        var akzent = Pinsel("AccentBrush", Color.FromRgb(54, 211, 153));
        var warn = Pinsel("WarnBrush", Color.FromRgb(255, 176, 32));
        dc.DrawRectangle(grund, null, new Rect(0, 0, breite, hoehe));

        var sicht = Sicht;
        var plan = sicht?.Plan;
        // Without a plan only the hint, or a default sentence, is drawn, centred, with
        // MaxBereichNm (12) as the font size.
        if (plan == null)
        {
            Schreiben(dc, sicht?.Hinweis ?? "Kein Anflug bekannt.", leise, MaxBereichNm, breite / 2, hoehe / 2,
                mittig: true);
            return;
        }

        // The centre sits below the middle, leaving more room above for the course-up approach
        // ahead.
        var mitte = new Point(breite / 2, hoehe * 0.58);
        var radiusSchirm = Math.Min(breite, hoehe) * 0.42;
        // Example: farthest point 4 NM gives a range of 4.6 NM; in a 400 by 300 control the radius
        // is 126 px, so proNm is about 27.4. Farthest 0.5 NM clamps up to 1.5, and farthest 20 NM
        // clamps to 12, leaving points off the ring and clipped.
        var bereich = Math.Clamp(Weiteste(sicht!, plan) * 1.15, MinBereichNm, MaxBereichNm);
        var proNm = radiusSchirm / bereich;

        Entfernungsringe(dc, mitte, radiusSchirm, bereich, linie, leise);
        // Kartenrechner.AufSchirm gives offsets relative to the own position and course; scaling
        // by proNm and shifting to the centre puts the own position under the aircraft symbol.
        Point Uz(Kartenpunkt p) { var (o, n) = Kartenrechner.AufSchirm(p, sicht!.Eigene, sicht.KursGrad); return new Point(mitte.X + o * proNm, mitte.Y + n * proNm); }

        Piste(dc, plan, Uz, linie, text);
        Beine(dc, plan, Uz, akzent, warn, text, leise, proNm);
        Flugzeug(dc, mitte, text);
        // The non-null plan already proves sicht is set here.
        Nordpfeil(dc, sicht.KursGrad, breite, hoehe, leise);

        Schreiben(dc, sicht.Kopf, leise, 11, 8, 16);

        var hilfe = sicht.Hilfe;
        // The ILS line is skipped when Hilfe is null or not usable.
        if (hilfe is { Brauchbar: true })
        {
            // An angle is shown only when a glide path is flagged and its angle is positive.
            var gleit = hilfe.HatGleitweg && hilfe.GleitwinkelGrad > 0
                ? $" · {hilfe.GleitwinkelGrad.ToString("N1", De)}°"
                : " · ohne Gleitweg";
            Schreiben(dc, $"ILS {hilfe.Megahertz.ToString("F2", De)} · Kurs {hilfe.LandekursMissweisend:F0}°{gleit}",
                akzent, 11, 8, 30);
        }

        Schreiben(dc, $"{sicht.HoeheFuss.ToString("N0", De)} ft", text, 13, 8, hoehe - 20, vonUnten: true);
        // Compares with field elevation plus 1000 ft: at 3500 ft over a 1200 ft field the result
        // is 1300 ft above, in the warning colour. Within 99 ft either way nothing is shown.
        var abwaerts = sicht.HoeheFuss - (plan.PlatzhoeheFuss + 1000);
        if (Math.Abs(abwaerts) >= 100)
        {
            Schreiben(dc, abwaerts > 0 ? $"{abwaerts.ToString("N0", De)} ft über Platzrundenhöhe"
                                       : $"{(-abwaerts).ToString("N0", De)} ft darunter",
                abwaerts > 0 ? warn : leise, 11, 8, hoehe - 4, vonUnten: true);
        }
    }

    /// <summary>Meilenkreise im gewählten Bereich, ersetzen einen Maßstab, den es nicht gibt.</summary>
    private void Entfernungsringe(DrawingContext dc, Point mitte, double radius, double bereich, Brush linie, Brush leise)
    {
        // The outer ring marks the full range and the inner ring half of it, each labelled at its
        // top with at most one decimal.
        var stift = new Pen(linie, 1);
        dc.DrawEllipse(null, stift, mitte, radius, radius);
        dc.DrawEllipse(null, stift, mitte, radius / 2, radius / 2);
        Schreiben(dc, $"{bereich:0.#} NM", leise, 10, mitte.X + 4, mitte.Y - radius + 2);
        Schreiben(dc, $"{bereich / 2:0.#} NM", leise, 10, mitte.X + 4, mitte.Y - radius / 2 + 2);
    }

    /// <summary>Die Bahn als breiter Strich von der Schwelle zum Ende, mit ihrer Bezeichnung.</summary>
    private static void Piste(DrawingContext dc, Anflugplan plan, System.Func<Kartenpunkt, Point> aufSchirm, Brush linie, Brush text)
    {
        var schwelle = aufSchirm(plan.Schwelle);
        var ende = aufSchirm(plan.Pistenende);
        // Yields 8 px for a runway of non-zero length and 6 px otherwise.
        var breite = Math.Max(6, Abstand(plan.Schwelle, plan.Pistenende) > 0 ? 8 : 6);
        dc.DrawLine(new Pen(new SolidColorBrush(Color.FromRgb(58, 74, 92)), breite), schwelle, ende);
        Schreiben(dc, plan.Piste, text, MaxBereichNm, ende.X + 6, ende.Y - 6);
    }

    /// <summary>Vorbereitende Beine sind gestrichelt, die übrigen voll.</summary>
    private void Beine(DrawingContext dc, Anflugplan plan, System.Func<Kartenpunkt, Point> aufSchirm,
        Brush akzent, Brush warn, Brush text, Brush leise, double proNm)
    {
        foreach (var bein in plan.Beine)
        {
            // Initial approach legs get the warning colour and only a 0.25 NM circle around their
            // start with the name, with no line.
            var farbe = bein.Art == Beinart.Anfangsanflug ? warn : akzent;
            var stift = new Pen(farbe, bein.Vorbereitung ? 2 : 2.5);
            // Preparatory legs are dashed with 3 units on and 3 off.
            if (bein.Vorbereitung) stift.DashStyle = new DashStyle(new double[] { 3, 3 }, 0);

            if (bein.Art == Beinart.Anfangsanflug)
            {
                var mitte = aufSchirm(bein.Von);
                dc.DrawEllipse(null, stift, mitte, 0.25 * proNm, 0.25 * proNm);
                Schreiben(dc, bein.Name, warn, 10, mitte.X + 0.3 * proNm, mitte.Y - 6);
                continue;
            }

            var von = aufSchirm(bein.Von);
            var nach = aufSchirm(bein.Nach);
            dc.DrawLine(stift, von, nach);
            // Each other leg ends in a dot, with its target altitude above and its name below.
            dc.DrawEllipse(farbe, null, nach, 3, 3);
            Schreiben(dc, $"{bein.SollhoeheFuss.ToString("N0", De)} ft", text, 11, nach.X + 6, nach.Y - 14);
            Schreiben(dc, bein.Name, leise, 9, nach.X + 6, nach.Y + 1);
        }
    }

    /// <summary>Flugzeugsymbol mit der Spitze nach oben, in Flugrichtung.</summary>
    private static void Flugzeug(DrawingContext dc, Point mitte, Brush text)
    {
        var geo = new StreamGeometry();
        using (var ctx = geo.Open())
        {
            // A filled diamond runs from the nose 11 px above the centre to the tail 10 px below
            // it. The 22 by 4 rectangle below forms the wings.
            ctx.BeginFigure(new Point(mitte.X, mitte.Y - 11), isFilled: true, isClosed: true);
            ctx.LineTo(new Point(mitte.X + 4, mitte.Y + 1), isStroked: true, isSmoothJoin: false);
            ctx.LineTo(new Point(mitte.X, mitte.Y + 10), isStroked: true, isSmoothJoin: false);
            ctx.LineTo(new Point(mitte.X - 4, mitte.Y + 1), isStroked: true, isSmoothJoin: false);
        }
        geo.Freeze();
        dc.DrawGeometry(text, null, geo);
        dc.DrawRectangle(text, null, new Rect(mitte.X - 11, mitte.Y + 2, 22, 4));
    }

    /// <summary>Kleiner Pfeil mit N, damit die Himmelsrichtung ohne Kompass erkennbar bleibt.</summary>
    private void Nordpfeil(DrawingContext dc, double kurs, double breite, double hoehe, Brush leise)
    {
        var basis = new Point(breite - 26, 30);
        // The map is course-up, so north turns against the course: at course 90 the sine is -1 and
        // the tip lies 14 px left of the base.
        var winkel = -kurs * Math.PI / 180;
        var spitze = new Point(basis.X + Math.Sin(winkel) * 14, basis.Y - Math.Cos(winkel) * 14);
        var fuss = new Point(basis.X - Math.Sin(winkel) * 10, basis.Y + Math.Cos(winkel) * 10);
        dc.DrawLine(new Pen(leise, 1.5), fuss, spitze);
        dc.DrawEllipse(leise, null, spitze, 2.5, 2.5);
        Schreiben(dc, "N", leise, 10, spitze.X + 4, spitze.Y - 8);
    }

    /// <summary>
    /// Empty text draws nothing. With mittig, x and y mark the text centre, and with vonUnten, y
    /// marks its lower edge.
    /// </summary>
    private static void Schreiben(DrawingContext dc, string inhalt, Brush pinsel, double groesse, double x, double y,
        bool mittig = false, bool vonUnten = false)
    {
        if (string.IsNullOrEmpty(inhalt)) return;
        var ft = new FormattedText(inhalt, De, FlowDirection.LeftToRight,
            Instrumentenstil.Beschriftung, groesse, pinsel, 1.25);
        if (mittig)
        {
            dc.DrawText(ft, new Point(x - ft.Width / 2, y - ft.Height / 2));
            return;
        }
        dc.DrawText(ft, new Point(x, vonUnten ? y - ft.Height : y));
    }

    /// <summary>
    /// Takes the largest distance from the own position to every leg end and both runway ends. The
    /// two appended runway points keep the sequence non-empty, so Max has a value.
    /// </summary>
    private static double Weiteste(Anflugsicht sicht, Anflugplan plan)
        => plan.Beine.SelectMany(b => new[] { b.Von, b.Nach })
                     .Append(plan.Schwelle)
                     .Append(plan.Pistenende)
                     .Max(p => Abstand(sicht.Eigene, p));

    /// <summary>
    /// Distance is the length of the difference vector, measured through AbstandNm.
    /// </summary>
    private static double Abstand(Kartenpunkt a, Kartenpunkt b) => new Kartenpunkt(a.OstNm - b.OstNm, a.NordNm - b.NordNm).AbstandNm;

    /// <summary>
    /// TryFindResource searches this element and its ancestors up to the application resources. A
    /// missing key or a non-brush value falls back to the given colour.
    /// </summary>
    private Brush Pinsel(string schluessel, Color ersatz)
        => TryFindResource(schluessel) as Brush ?? new SolidColorBrush(ersatz);
}

/*
 * Draws a course-up approach chart around the own aircraft, which stays fixed just below the
 * centre. OnRender reads the theme brushes and falls back to a hint text when there is no view or
 * plan. Otherwise it picks a scale so the farthest chart point fits inside the outer ring. It then
 * maps every chart point to the screen through the local function AufSchirm and draws rings, runway,
 * legs, aircraft and north arrow, followed by the header, ILS and altitude text.
 */
using System.Windows;
using System.Windows.Media;
using FlightHelper.App.ViewModels;
using FlightHelper.Core.Model;
using FlightHelper.Core.Nav;
using FlightHelper.Core.Sprachen;

namespace FlightHelper.App.Controls;

/// <summary>
/// Anflugkarte: die Bahn und ihre Anflugbeine maßstäblich um das eigene Flugzeug.
/// Farben aus Theme-Werten.
/// </summary>
public sealed class AnflugkarteView : FrameworkElement
{
    /// <summary>
    /// AffectsRender makes WPF call OnRender again whenever a different Anflugsicht instance is
    /// assigned.
    /// </summary>
    public static readonly DependencyProperty SichtProperty =
        DependencyProperty.Register(nameof(Sicht), typeof(Anflugsicht), typeof(AnflugkarteView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    public Anflugsicht? Sicht
    {
        get => (Anflugsicht?)GetValue(SichtProperty);
        set => SetValue(SichtProperty, value);
    }

    /// <summary>
    /// Limits for the range of the outer ring, in nautical miles.
    /// </summary>
    private const double MinBereichNm = 1.5, MaxBereichNm = 12.0;

    /// <summary>
    /// Keeps legs and labels that project outside the control from drawing over neighbouring
    /// elements.
    /// </summary>
    public AnflugkarteView() => ClipToBounds = true;

    private static System.Globalization.CultureInfo Kultur => Sprache.Kultur;

    protected override void OnRender(DrawingContext dc)
    {
        double w = ActualWidth, h = ActualHeight;
        if (w <= 0 || h <= 0) return;

        // Each brush is looked up as a theme resource, and the given colour is used only when the
        // key is missing.
        Brush grund = Pinsel("BgBrush", Color.FromRgb(11, 15, 20));
        Brush linie = Pinsel("LineBrush", Color.FromRgb(42, 54, 68));
        Brush text = Pinsel("TextBrush", Color.FromRgb(230, 237, 243));
        Brush leise = Pinsel("MutedBrush", Color.FromRgb(138, 154, 168));
        Brush akzent = Pinsel("AccentBrush", Color.FromRgb(54, 211, 153));
        Brush warn = Pinsel("WarnBrush", Color.FromRgb(255, 176, 32));

        dc.DrawRectangle(grund, null, new Rect(0, 0, w, h));
        Anflugsicht? sicht = Sicht;
        Anflugplan? plan = sicht?.Plan;
        if (sicht is null || plan is null)
        {
            // Without a view or plan, only its hint (or the default text) is shown, centred.
            Schreiben(dc, sicht?.Hinweis ?? Sprache.T("Kein Anflug bekannt."), leise, 12, w / 2, h / 2, true);
            return;
        }

        // Nicht mittig, sondern etwas unter der Mitte.
        Point mitte = new(w / 2, h * 0.58);
        // Radius of the outer ring, 42% of the shorter side.
        double radius = Math.Min(w, h) * 0.42;
        // The farthest point gets 15% margin and is then clamped: 4 NM gives 4.6 NM, 0.5 NM gives
        // 1.5 NM, and 20 NM gives 12 NM, in which case the far points fall outside the ring and
        // may be clipped.
        double bereich = Math.Clamp(Weiteste(sicht, plan) * 1.15, MinBereichNm, MaxBereichNm);
        // Pixels per nautical mile, e.g. 500×400 px gives radius 168, and with a 4.6 NM range
        // about 36.5 px/NM.
        double proNm = radius / bereich;
        // Positive ostwaerts moves right and positive hinten moves down, so points behind the
        // aircraft appear below it.
        Point AufSchirm(Kartenpunkt p)
        {
            (double ostwaerts, double hinten) = Kartenrechner.AufSchirm(p, sicht.Eigene, sicht.KursGrad);
            return new Point(mitte.X + ostwaerts * proNm, mitte.Y + hinten * proNm);
        }

        Entfernungsringe(dc, mitte, radius, bereich, linie, leise);
        Piste(dc, plan, AufSchirm, linie, text);
        Beine(dc, plan, AufSchirm, akzent, warn, text, leise, proNm);
        Flugzeug(dc, mitte, text);
        Nordpfeil(dc, sicht.KursGrad, w, h, leise);

        Schreiben(dc, sicht.Kopf, leise, 11, 8, 16);

        Landehilfe? hilfe = sicht.Hilfe;
        if (hilfe is not null && hilfe.Brauchbar)
        {
            // A glide angle is shown only when the aid has a glide path and the angle is positive.
            string gleitweg = hilfe.HatGleitweg && hilfe.GleitwinkelGrad > 0
                ? " · " + hilfe.GleitwinkelGrad.ToString("N1", Kultur) + "°"
                : " · " + Sprache.T("ohne Gleitweg");
            Schreiben(dc, Sprache.T("ILS {0} · Kurs {1:F0}°{2}", hilfe.Megahertz.ToString("F2", Kultur), hilfe.LandekursMissweisend, gleitweg),
                      akzent, 11, 8, 30);
        }

        Schreiben(dc, sicht.HoeheFuss.ToString("N0", Kultur) + " ft", text, 13, 8, h - 20, vonUnten: true);
        // Circuit height is taken as field elevation plus 1000 ft; field 500 ft at 2100 ft gives
        // 600 ft above.
        double ueberRunde = sicht.HoeheFuss - (plan.PlatzhoeheFuss + Anflugplaner.PlatzrundeFuss);
        // Deviations under 100 ft, e.g. 1450 ft against 1500 ft, produce no line.
        if (Math.Abs(ueberRunde) >= 100)
            Schreiben(dc, ueberRunde > 0
                    ? Sprache.T("{0} ft über Platzrundenhöhe", ueberRunde.ToString("N0", Kultur))
                    : Sprache.T("{0} ft darunter", Math.Abs(ueberRunde).ToString("N0", Kultur)),
                ueberRunde > 0 ? warn : leise, 11, 8, h - 4, vonUnten: true);
    }

    /// <summary>
    /// Two rings at the full and half range, each labelled just below its top edge.
    /// </summary>
    private void Entfernungsringe(DrawingContext dc, Point mitte, double radius, double bereich, Brush linie, Brush leise)
    {
        var pen = new Pen(linie, 1);
        dc.DrawEllipse(null, pen, mitte, radius, radius);
        dc.DrawEllipse(null, pen, mitte, radius / 2, radius / 2);
        Schreiben(dc, $"{bereich:0.#} NM", leise, 10, mitte.X + 4, mitte.Y - radius + 2);
        Schreiben(dc, $"{bereich / 2:0.#} NM", leise, 10, mitte.X + 4, mitte.Y - radius / 2 + 2);
    }

    private static void Piste(DrawingContext dc, Anflugplan plan, Func<Kartenpunkt, Point> aufSchirm, Brush linie, Brush text)
    {
        Point schwelle = aufSchirm(plan.Schwelle), ende = aufSchirm(plan.Pistenende);
        // The width is 8 px when threshold and runway end differ, otherwise 6 px.
        int staerke = Math.Max(6, Abstand(plan.Schwelle, plan.Pistenende) > 0 ? 8 : 6);
        dc.DrawLine(new Pen(new SolidColorBrush(Color.FromRgb(58, 74, 92)), staerke), schwelle, ende);
        // The runway name sits just past the far end.
        Schreiben(dc, plan.Piste, text, 12, ende.X + 6, ende.Y - 6);
    }

    /// <summary>
    /// Holds are drawn as a circle of 0.25 NM radius around Von and labelled in the warning colour.
    /// Other legs are drawn as a line Von→Nach with a dot, target altitude and name at Nach.
    /// Preparatory legs are thinner and dashed.
    /// </summary>
    private void Beine(DrawingContext dc, Anflugplan plan, Func<Kartenpunkt, Point> aufSchirm,
                       Brush akzent, Brush warn, Brush text, Brush leise, double proNm)
    {
        foreach (Anflugbein bein in plan.Beine)
        {
            Brush farbe = bein.Art == Beinart.Schleife ? warn : akzent;
            var pen = new Pen(farbe, bein.Vorbereitung ? 2 : 2.5) { DashStyle = bein.Vorbereitung ? new DashStyle(new double[] { 3, 3 }, 0) : DashStyles.Solid };
            if (bein.Art == Beinart.Schleife)
            {
                Point mitte = aufSchirm(bein.Von);
                dc.DrawEllipse(null, pen, mitte, 0.25 * proNm, 0.25 * proNm);
                Schreiben(dc, bein.Name, warn, 10, mitte.X + 0.3 * proNm, mitte.Y - 6);
                // For holds Nach is not used.
                continue;
            }
            Point von = aufSchirm(bein.Von), nach = aufSchirm(bein.Nach);
            dc.DrawLine(pen, von, nach);
            dc.DrawEllipse(farbe, null, nach, 3, 3);
            Schreiben(dc, bein.SollhoeheFuss.ToString("N0", Kultur) + " ft", text, 11, nach.X + 6, nach.Y - 14);
            Schreiben(dc, bein.Name, leise, 9, nach.X + 6, nach.Y + 1);
        }
    }

    /// <summary>Das eigene Flugzeug, Spitze nach vorn.</summary>
    private static void Flugzeug(DrawingContext dc, Point mitte, Brush text)
    {
        // Fuselage as a four-point shape with the tip up, plus a wing bar; it is always at the
        // centre because the chart turns instead.
        var rumpf = new StreamGeometry();
        using (StreamGeometryContext g = rumpf.Open())
        {
            g.BeginFigure(new Point(mitte.X, mitte.Y - 11), true, true);
            g.LineTo(new Point(mitte.X + 4, mitte.Y + 1), true, false);
            g.LineTo(new Point(mitte.X, mitte.Y + 10), true, false);
            g.LineTo(new Point(mitte.X - 4, mitte.Y + 1), true, false);
        }
        // Freezing makes the geometry read-only so WPF can render it without change tracking.
        rumpf.Freeze();
        dc.DrawGeometry(text, null, rumpf);
        dc.DrawRectangle(text, null, new Rect(mitte.X - 11, mitte.Y + 2, 22, 4));
    }

    private void Nordpfeil(DrawingContext dc, double kurs, double breite, double hoehe, Brush leise)
    {
        Point ecke = new(breite - 26, 30);
        // The arrow turns by minus the course: at course 90° the angle is −90°, so the tip lies 14
        // px left of the corner.
        double winkel = -kurs * Math.PI / 180.0;
        var spitze = new Point(ecke.X + Math.Sin(winkel) * 14, ecke.Y - Math.Cos(winkel) * 14);
        var fuss = new Point(ecke.X - Math.Sin(winkel) * 10, ecke.Y + Math.Cos(winkel) * 10);
        dc.DrawLine(new Pen(leise, 1.5), fuss, spitze);
        dc.DrawEllipse(leise, null, spitze, 2.5, 2.5);
        Schreiben(dc, "N", leise, 10, spitze.X + 4, spitze.Y - 8);
    }

    /// <summary>
    /// Empty or null text draws nothing; mittig centres the text on (x, y), and vonUnten makes y
    /// its bottom edge.
    /// </summary>
    private static void Schreiben(DrawingContext dc, string inhalt, Brush pinsel, double groesse, double x, double y,
                                  bool mittig = false, bool vonUnten = false)
    {
        if (string.IsNullOrEmpty(inhalt)) return;
        var ft = new FormattedText(inhalt, Kultur, FlowDirection.LeftToRight, Instrumentenstil.Beschriftung, groesse, pinsel, 1.25);
        if (mittig) dc.DrawText(ft, new Point(x - ft.Width / 2, y - ft.Height / 2));
        else dc.DrawText(ft, new Point(x, vonUnten ? y - ft.Height : y));
    }

    /// <summary>
    /// Farthest distance from the own aircraft over all leg end points, threshold and runway end;
    /// the two appended points keep Max from failing when there are no legs.
    /// </summary>
    private static double Weiteste(Anflugsicht sicht, Anflugplan plan)
        => plan.Beine.SelectMany(b => new[] { b.Von, b.Nach })
            .Append(plan.Schwelle).Append(plan.Pistenende)
            .Max(p => Abstand(sicht.Eigene, p));

    /// <summary>
    /// Length of the difference vector between the two points.
    /// </summary>
    private static double Abstand(Kartenpunkt a, Kartenpunkt b)
        => new Kartenpunkt(a.OstNm - b.OstNm, a.NordNm - b.NordNm).AbstandNm;

    /// <summary>
    /// A resource that is missing or not a brush yields a new solid brush on every call.
    /// </summary>
    private Brush Pinsel(string schluessel, Color ersatz)
        => TryFindResource(schluessel) as Brush ?? new SolidColorBrush(ersatz);
}

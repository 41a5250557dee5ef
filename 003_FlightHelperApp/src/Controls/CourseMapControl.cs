/*
 * Draws a heading-up course rose from the aircraft state and the Windbild: the compass card turns
 * against the heading, with a mark at the top for the nose. With an active flight plan the desired
 * track shows as a bug on the rim and the bearing to the next waypoint as the needle. The wind
 * arrow points in from the side the wind comes from. Heading and wind stand in the top corners,
 * the plan values along the bottom.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using FlightHelper.Core.Model;
using FlightHelper.Core.Nav;
using FlightHelper.Core.Sprachen;

namespace FlightHelper.App.Controls;

/// <summary>
/// Die Kurskarte: eine Kursrose mit Sollkurs, Peilung zum nächsten Wegpunkt und Wind.
/// </summary>
public sealed class CourseMapControl : FrameworkElement
{
    public static readonly DependencyProperty ZustandProperty = DependencyProperty.Register(
        nameof(Zustand), typeof(AircraftState), typeof(CourseMapControl),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty WindProperty = DependencyProperty.Register(
        nameof(Wind), typeof(Windbild), typeof(CourseMapControl),
        new FrameworkPropertyMetadata(default(Windbild), FrameworkPropertyMetadataOptions.AffectsRender));

    public CourseMapControl() => ClipToBounds = true;

    public AircraftState? Zustand
    {
        get => (AircraftState?)GetValue(ZustandProperty);
        set => SetValue(ZustandProperty, value);
    }

    public Windbild Wind
    {
        get => (Windbild)GetValue(WindProperty);
        set => SetValue(WindProperty, value);
    }

    private static CultureInfo Kultur => Sprache.Kultur;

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
        AircraftState? zustand = Zustand;
        if (zustand == null)
        {
            Instrumentenstil.Schreiben(dc, Sprache.T("Noch keine Daten vom Simulator."), stil.Leise, 12,
                breite / 2, hoehe / 2, true, true);
            return;
        }

        // The dial keeps 18 px at the top for the corner texts and 20 px at the bottom for the
        // plan line.
        double aussen = Math.Max(20, Math.Min(breite, hoehe - 38) / 2 - 4);
        Point mitte = new Point(breite / 2, 18 + aussen + 2);
        double r = stil.Geraet(dc, mitte, aussen);
        double kurs = zustand.HeadingMagneticDegrees;
        for (int grad = 0; grad < 360; grad += 10)
        {
            double winkel = grad - kurs;
            bool haupt = grad % 30 == 0;
            stil.Marke(dc, mitte, r, winkel, haupt);
            if (haupt && r >= 34)
            {
                Point lage = Instrumentenstil.AufDemRing(mitte, r * 0.74, winkel);
                Instrumentenstil.Schreiben(dc, Rosenzeichen(grad), grad % 90 == 0 ? stil.Schrift : stil.Leise,
                    Math.Max(8, r * 0.13), lage.X, lage.Y, true, true);
            }
        }
        Nasenmarke(dc, stil, mitte, r);

        if (zustand.HasActiveFlightPlan)
        {
            // Sollkurs als Marke am Rand, Peilung als Zeiger.
            Instrumentenstil.Bogen(dc, mitte, r * 0.95, zustand.DesiredTrackDegrees - kurs - 4,
                zustand.DesiredTrackDegrees - kurs + 4, stil.Grenze, Math.Max(3, r * 0.08));
            stil.Zeiger(dc, mitte, r, zustand.WaypointBearingDegrees - kurs, stil.Gestellt);
        }

        Windbild wind = Wind;
        if (!wind.Windstille)
        {
            // The arrow starts at the rim on the side the wind comes from and points inward.
            Point aussenPunkt = Instrumentenstil.AufDemRing(mitte, r * 0.92, wind.RelativGrad);
            Point innenPunkt = Instrumentenstil.AufDemRing(mitte, r * 0.62, wind.RelativGrad);
            dc.DrawLine(new Pen(stil.Achtung, Math.Max(2, r * 0.03)) { StartLineCap = PenLineCap.Round }, aussenPunkt, innenPunkt);
            dc.DrawEllipse(stil.Achtung, null, innenPunkt, Math.Max(2.5, r * 0.04), Math.Max(2.5, r * 0.04));
        }

        double kopfgrad = Math.Max(9, r * 0.13);
        Instrumentenstil.Schreiben(dc, Math.Round(kurs).ToString("000", Kultur) + "°", stil.Schrift, kopfgrad, 2, 0, ziffern: true);
        if (!wind.Windstille)
        {
            FormattedText windtext = Instrumentenstil.Zahl(wind.Richtungstext + " / " + wind.Knotentext + " kt", stil.Achtung, kopfgrad);
            dc.DrawText(windtext, new Point(breite - windtext.Width - 2, 0));
        }
        string plan = zustand.HasActiveFlightPlan
            ? Sprache.T("Sollkurs {0}° · Peilung {1}° · {2} {3} NM",
                Math.Round(zustand.DesiredTrackDegrees).ToString("000", Kultur),
                Math.Round(zustand.WaypointBearingDegrees).ToString("000", Kultur),
                zustand.NextWaypointId, zustand.NextWaypointDistanceNm.ToString("N1", Kultur))
            : Sprache.T("Kein Flugplan aktiv.");
        Instrumentenstil.EingepasstSchreiben(dc, plan, stil.Leise, 11, breite, hoehe - 2);
    }

    /// <summary>Die vier Himmelsrichtungen als Buchstaben, die übrigen Dreißiger als Zehnerzahl.</summary>
    private static string Rosenzeichen(int grad) => grad switch
    {
        0 => "N",
        90 => Sprache.IstEnglisch ? "E" : "O",
        180 => "S",
        270 => "W",
        _ => (grad / 10).ToString(Kultur),
    };

    /// <summary>Das Dreieck oben am Rand steht für die Nase.</summary>
    private static void Nasenmarke(DrawingContext dc, Instrumentenstil stil, Point mitte, double radius)
    {
        double groesse = Math.Max(3, radius * 0.08);
        StreamGeometry dreieck = new StreamGeometry();
        using (StreamGeometryContext sg = dreieck.Open())
        {
            sg.BeginFigure(new Point(mitte.X, mitte.Y - radius + groesse * 1.6), true, true);
            sg.LineTo(new Point(mitte.X - groesse, mitte.Y - radius), true, false);
            sg.LineTo(new Point(mitte.X + groesse, mitte.Y - radius), true, false);
        }
        dreieck.Freeze();
        dc.DrawGeometry(stil.Schrift, null, dreieck);
    }
}

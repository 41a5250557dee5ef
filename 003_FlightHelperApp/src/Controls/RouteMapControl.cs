/*
 * Draws the flight plan from a RouteSnapshot, north up: the legs as one line through the points,
 * airports as rings, other waypoints as dots, the next waypoint in the warning colour, and the
 * aircraft as a small arrow along its heading. All points and the aircraft are fitted into the
 * control with a flat projection that shortens longitude by the cosine of the mid latitude.
 * Without a route only the title and the snapshot's problem text are shown.
 */
using System.Windows;
using System.Windows.Media;
using FlightHelper.Core.Sprachen;

namespace FlightHelper.App.Controls;

/// <summary>
/// Die Flugroute als Karte, Norden oben, mit dem Flugzeug darauf. Sie zeichnet nur, was der
/// <see cref="RouteSnapshot"/> hält.
/// </summary>
public sealed class RouteMapControl : FrameworkElement
{
    public static readonly DependencyProperty SnapshotProperty = DependencyProperty.Register(
        nameof(Snapshot), typeof(RouteSnapshot), typeof(RouteMapControl),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    public RouteMapControl() => ClipToBounds = true;

    public RouteSnapshot? Snapshot
    {
        get => (RouteSnapshot?)GetValue(SnapshotProperty);
        set => SetValue(SnapshotProperty, value);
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
        dc.DrawRectangle(stil.Zifferblatt, null, new Rect(0, 0, breite, hoehe));
        RouteSnapshot? route = Snapshot;
        if (route == null)
        {
            return;
        }
        Instrumentenstil.Schreiben(dc, route.Title, stil.Leise, 11, 8, 4);
        if (!route.HasRoute)
        {
            Instrumentenstil.Schreiben(dc, route.Problem.Length > 0 ? route.Problem : Sprache.T("keine Route"),
                stil.Leise, 12, breite / 2, hoehe / 2, true, true);
            return;
        }

        // The box around every point and the aircraft; at least 0.05° across so a single spot
        // still gets a scale.
        double nord = route.Points.Max(p => p.Latitude), sued = route.Points.Min(p => p.Latitude);
        double ost = route.Points.Max(p => p.Longitude), west = route.Points.Min(p => p.Longitude);
        if (route.HasAircraft)
        {
            nord = Math.Max(nord, route.AircraftLatitude);
            sued = Math.Min(sued, route.AircraftLatitude);
            ost = Math.Max(ost, route.AircraftLongitude);
            west = Math.Min(west, route.AircraftLongitude);
        }
        double laengenmass = Math.Cos((nord + sued) / 2 * Math.PI / 180);
        double spanneX = Math.Max(0.05, (ost - west) * laengenmass);
        double spanneY = Math.Max(0.05, nord - sued);
        // 28 px margin at the sides, 22 px at the top for the title and 24 px at the bottom for
        // the info line.
        double platzX = Math.Max(10, breite - 56);
        double platzY = Math.Max(10, hoehe - 46);
        double mass = Math.Min(platzX / spanneX, platzY / spanneY);
        double linksRand = (breite - spanneX * mass) / 2;
        double obenRand = 22 + (platzY - spanneY * mass) / 2;
        Point Auf(double breitengrad, double laengengrad) => new Point(
            linksRand + (laengengrad - west) * laengenmass * mass,
            obenRand + (nord - breitengrad) * mass);

        Pen strecke = new Pen(stil.Grenze, 2) { LineJoin = PenLineJoin.Round };
        for (int i = 1; i < route.Points.Count; i++)
        {
            RoutePoint von = route.Points[i - 1], nach = route.Points[i];
            dc.DrawLine(strecke, Auf(von.Latitude, von.Longitude), Auf(nach.Latitude, nach.Longitude));
        }
        foreach (RoutePoint punkt in route.Points)
        {
            Point lage = Auf(punkt.Latitude, punkt.Longitude);
            Brush farbe = punkt.IsNext ? stil.Achtung : stil.Schrift;
            if (punkt.IsAirport)
            {
                dc.DrawEllipse(stil.Zifferblatt, new Pen(farbe, 2), lage, 5, 5);
            }
            else
            {
                dc.DrawEllipse(farbe, null, lage, 3, 3);
            }
            Instrumentenstil.Schreiben(dc, punkt.Ident, farbe, 10, lage.X + 7, lage.Y - 7);
        }
        if (route.HasAircraft)
        {
            Flugzeug(dc, stil, Auf(route.AircraftLatitude, route.AircraftLongitude), route.AircraftHeading);
        }
        Instrumentenstil.EingepasstSchreiben(dc, route.Info, stil.Leise, 11, breite, hoehe - 4);
    }

    /// <summary>Ein Pfeil in Flugrichtung, die Spitze 9 px vor der Lage.</summary>
    private static void Flugzeug(DrawingContext dc, Instrumentenstil stil, Point lage, double kurs)
    {
        StreamGeometry pfeil = new StreamGeometry();
        using (StreamGeometryContext sg = pfeil.Open())
        {
            sg.BeginFigure(Instrumentenstil.AufDemRing(lage, 9, kurs), true, true);
            sg.LineTo(Instrumentenstil.AufDemRing(lage, 7, kurs + 140), true, false);
            sg.LineTo(Instrumentenstil.AufDemRing(lage, 3, kurs + 180), true, false);
            sg.LineTo(Instrumentenstil.AufDemRing(lage, 7, kurs - 140), true, false);
        }
        pfeil.Freeze();
        dc.DrawGeometry(stil.Gestellt, new Pen(stil.Zifferblatt, 1), pfeil);
    }
}

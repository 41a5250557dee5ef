/*
 * Draws the airports around the aircraft, north up, with the aircraft in the centre pointing
 * along its heading. Each listed airport becomes a MapAirport (bearing and distance from the
 * aircraft) and is placed on that bearing at its distance. The outer ring reaches a little past
 * the farthest airport, between 5 and 60 NM. Without a state or airports only a hint is shown.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using FlightHelper.App.ViewModels;
using FlightHelper.Core.Model;
using FlightHelper.Core.Nav;
using FlightHelper.Core.Sprachen;

namespace FlightHelper.App.Controls;

/// <summary>
/// Die Übersichtskarte: die nahen Flugplätze nach Peilung und Entfernung um das eigene
/// Flugzeug, Norden oben.
/// </summary>
public sealed class OverviewMapControl : FrameworkElement
{
    public static readonly DependencyProperty PlaetzeProperty = DependencyProperty.Register(
        nameof(Plaetze), typeof(IEnumerable<AirportListItemViewModel>), typeof(OverviewMapControl),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty ZustandProperty = DependencyProperty.Register(
        nameof(Zustand), typeof(AircraftState), typeof(OverviewMapControl),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>Limits for the range of the outer ring, in nautical miles.</summary>
    private const double MinBereichNm = 5, MaxBereichNm = 60;

    public OverviewMapControl() => ClipToBounds = true;

    public IEnumerable<AirportListItemViewModel>? Plaetze
    {
        get => (IEnumerable<AirportListItemViewModel>?)GetValue(PlaetzeProperty);
        set => SetValue(PlaetzeProperty, value);
    }

    public AircraftState? Zustand
    {
        get => (AircraftState?)GetValue(ZustandProperty);
        set => SetValue(ZustandProperty, value);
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
        AircraftState? zustand = Zustand;
        List<MapAirport> plaetze = zustand == null || Plaetze == null
            ? []
            : Plaetze.Select(p => new MapAirport(p.Ident,
                GeoMath.BearingDegrees(zustand.LatitudeDegrees, zustand.LongitudeDegrees, p.Info.Latitude, p.Info.Longitude),
                GeoMath.DistanceNm(zustand.LatitudeDegrees, zustand.LongitudeDegrees, p.Info.Latitude, p.Info.Longitude)))
                .ToList();
        if (zustand == null || plaetze.Count == 0)
        {
            Instrumentenstil.Schreiben(dc, Sprache.T("Keine Flugplätze gemeldet."), stil.Leise, 12,
                breite / 2, hoehe / 2, true, true);
            return;
        }

        Point mitte = new Point(breite / 2, hoehe / 2);
        double radius = Math.Max(10, Math.Min(breite, hoehe) / 2 - 14);
        double bereich = Math.Clamp(plaetze.Max(p => p.DistanceNm) * 1.15, MinBereichNm, MaxBereichNm);
        double proNm = radius / bereich;
        Pen ring = new Pen(stil.Linie, 1);
        dc.DrawEllipse(null, ring, mitte, radius, radius);
        dc.DrawEllipse(null, ring, mitte, radius / 2, radius / 2);
        Instrumentenstil.Schreiben(dc, $"{bereich:0} NM", stil.Leise, 10, mitte.X + 4, mitte.Y - radius + 2);
        Instrumentenstil.Schreiben(dc, "N", stil.Leise, 11, mitte.X, mitte.Y - radius - 7, true, true);

        // Airports beyond the outer ring are left out rather than drawn at its edge.
        foreach (MapAirport platz in plaetze.Where(p => p.DistanceNm <= bereich))
        {
            Point lage = Instrumentenstil.AufDemRing(mitte, platz.DistanceNm * proNm, platz.BearingDegrees);
            dc.DrawEllipse(stil.Zifferblatt, new Pen(stil.Grenze, 2), lage, 4, 4);
            Instrumentenstil.Schreiben(dc, platz.Ident, stil.Schrift, 10, lage.X + 6, lage.Y - 7);
        }

        // Das eigene Flugzeug in der Mitte, die Spitze in Flugrichtung.
        double kurs = zustand.HeadingMagneticDegrees;
        StreamGeometry pfeil = new StreamGeometry();
        using (StreamGeometryContext sg = pfeil.Open())
        {
            sg.BeginFigure(Instrumentenstil.AufDemRing(mitte, 10, kurs), true, true);
            sg.LineTo(Instrumentenstil.AufDemRing(mitte, 8, kurs + 140), true, false);
            sg.LineTo(Instrumentenstil.AufDemRing(mitte, 3, kurs + 180), true, false);
            sg.LineTo(Instrumentenstil.AufDemRing(mitte, 8, kurs - 140), true, false);
        }
        pfeil.Freeze();
        dc.DrawGeometry(stil.Gestellt, null, pfeil);
    }
}

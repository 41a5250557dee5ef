/*
 * Draws the fuel state from a Kraftstoffbild as a round needle gauge. The housing and dial come
 * from Instrumentenstil, and the scale runs over 250 degrees from -125 to +125. When Anteil is
 * known, a needle points to the fraction of capacity. The quantity sits in a centred readout, with
 * two text lines below the dial. Stand picks one colour for both needle and readout: Knapp warns,
 * Reserve alerts and anything else uses the normal text colour. AffectsRender redraws the gauge on
 * every new Bild.
 */
using System;
using System.Windows;
using System.Windows.Media;
using FlightHelper.Core.Flight;

namespace FlightHelper.App.Controls;

/// <summary>Der Kraftstoffstand als Nadelmesser: die Menge im Ablesefenster, der Zeiger nach
/// dem Anteil am Fassungsvermögen, darunter Verbrauch, Restzeit und Hinweis. Ist das
/// Fassungsvermögen nicht bekannt, bleibt ein gestrichelter Ring.</summary>
public sealed class Kraftstoffanzeige : FrameworkElement
{
	private const double Anfangswinkel = -125.0;
	private const double Skalenbogen = 250.0;
	/// <summary>
	/// The red band covers the lowest sixth of the scale, about 41.7 of the 250 degrees, starting
	/// at the empty end.
	/// </summary>
	private const double RoterAnteil = 10.0 / 60.0;

	public static readonly DependencyProperty BildProperty = DependencyProperty.Register(nameof(Bild),
		typeof(Kraftstoffbild), typeof(Kraftstoffanzeige),
		new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

	public Kraftstoffbild? Bild
	{
		get => (Kraftstoffbild?)GetValue(BildProperty);
		set => SetValue(BildProperty, value);
	}

	public Kraftstoffanzeige()
	{
		ClipToBounds = true;
	}

	protected override void OnRender(DrawingContext dc)
	{
		double breite = ActualWidth;
		double hoehe = ActualHeight;
		if (breite <= 0 || hoehe <= 0) return;
		Instrumentenstil stil = new(this);
		dc.DrawRectangle(stil.Kachel, null, new Rect(0, 0, breite, hoehe));
		Kraftstoffbild? bild = Bild;
		if (bild is null) return;
		// The dial radius is half the smaller of the width and the height less 38, minus 4, but at
		// least 22. The 38 pixels are kept for the text lines. At 200 by 200 this gives a radius
		// of 77, with the centre 81 pixels from the top.
		double anzeige = Math.Max(22, Math.Min(breite, hoehe - 38) / 2 - 4);
		Point mitte = new(breite / 2, anzeige + 4);
		double radius = stil.Geraet(dc, mitte, anzeige);
		Brush zeiger = bild.Stand switch
		{
			Kraftstoffstand.Knapp => stil.Achtung,
			Kraftstoffstand.Reserve => stil.Gefahr,
			_ => stil.Schrift,
		};
		Skala(dc, stil, mitte, radius, bild);
		if (bild.Anteil is double anteil)
			stil.Zeiger(dc, mitte, radius, Winkel(anteil), zeiger);
		stil.Ablesefenster(dc, bild.Menge, zeiger, new Point(mitte.X, mitte.Y - radius * 0.02),
			radius * 0.86, radius * 0.26);
		// The first text line has its lower edge 18 pixels above the bottom of the control. The
		// footer has its lower edge 2 pixels above the bottom.
		double textZeile = hoehe - 38 + 8;
		Instrumentenstil.EingepasstSchreiben(dc, bild.Verbrauch + "  ·  noch " + bild.Restzeit,
			stil.Schrift, 12, breite, textZeile + 12);
		// Without a distance text the footer shows only the hint, with no leading separator.
		string fussZeile = bild.Strecke.Length > 0 ? bild.Strecke + " · " + bild.Hinweis : bild.Hinweis;
		Instrumentenstil.EingepasstSchreiben(dc, fussZeile,
			bild.Stand == Kraftstoffstand.Reserve ? stil.Gefahr : stil.Leise, 11, breite, hoehe - 2);
	}

	private void Skala(DrawingContext dc, Instrumentenstil stil, Point mitte, double radius, Kraftstoffbild bild)
	{
		double breite = Math.Max(3, radius * 0.07);
		double ring = radius - breite / 2 - 1;
		if (bild.Anteil is null)
		{
			// Kein Fassungsvermögen bekannt: gestrichelter Ring ohne Zeiger.
			dc.DrawGeometry(null, new Pen(stil.Linie, breite * 0.7)
			{
				DashStyle = new DashStyle(new[] { 1.4, 2.4 }, 0),
				StartLineCap = PenLineCap.Round,
				EndLineCap = PenLineCap.Round,
			}, Instrumentenstil.Bogenform(mitte, ring, Anfangswinkel, 125));
			Instrumentenstil.Schreiben(dc, "Fassungsvermögen unbekannt", stil.Leise,
				Math.Max(8, radius * 0.14), mitte.X, mitte.Y + radius * 0.52, true, true);
			return;
		}
		// The grey full arc must be drawn first, since the red band is painted over it.
		Instrumentenstil.Bogen(dc, mitte, ring, Anfangswinkel, 125, stil.Linie, breite);
		Instrumentenstil.Bogen(dc, mitte, ring, Anfangswinkel, Winkel(RoterAnteil), stil.Gefahr, breite);
		(double anteil, string wort)[] marken = { (0, "E"), (0.25, "¼"), (0.5, "½"), (0.75, "¾"), (1, "F") };
		foreach ((double anteil, string wort) in marken)
		{
			double grad = Winkel(anteil);
			bool haupt = wort is "E" or "F" or "½";
			stil.Marke(dc, mitte, ring - breite / 2, grad, haupt);
			// On dials with a radius under 34 pixels only the ticks are drawn, without labels.
			if (radius < 34) continue;
			Point lage = Instrumentenstil.AufDemRing(mitte, radius * 0.70, grad);
			Instrumentenstil.Schreiben(dc, wort, haupt ? stil.Schrift : stil.Leise,
				Math.Max(8, radius * 0.16), lage.X, lage.Y, true, true);
		}
	}

	/// <summary>
	/// Maps a fraction to a dial angle, clamped to the scale. 0 gives -125, 0.5 gives 0 (straight
	/// up, as AufDemRing counts from the top) and 1 gives 125.
	/// </summary>
	private static double Winkel(double anteil) => Anfangswinkel + Skalenbogen * Math.Clamp(anteil, 0, 1);
}

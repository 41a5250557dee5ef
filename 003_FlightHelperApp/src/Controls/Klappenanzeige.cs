/*
 * Draws the flap setting from a Klappenbild as a vertical tray. The tile background comes first.
 * If the aircraft has flaps, each detent gets a tick and a label, the range from the top to the
 * current step is filled and a bar marks that step. A caption runs along the bottom. Bild is
 * registered with AffectsRender, so each new Klappenbild redraws the control.
 */
using System;
using System.Windows;
using System.Windows.Media;
using FlightHelper.Core.Flight;

namespace FlightHelper.App.Controls;

/// <summary>Die Klappenstellung als Stufenschale: eine Marke mit Wort für jede Rast, die
/// gesetzten Stufen gefüllt, die volle Stellung amber, dazu der Knopf auf der aktuellen
/// Stufe und der Text darunter.</summary>
public sealed class Klappenanzeige : FrameworkElement
{
	public static readonly DependencyProperty BildProperty = DependencyProperty.Register(nameof(Bild),
		typeof(Klappenbild), typeof(Klappenanzeige),
		new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

	public Klappenbild? Bild
	{
		get => (Klappenbild?)GetValue(BildProperty);
		set => SetValue(BildProperty, value);
	}

	public Klappenanzeige()
	{
		ClipToBounds = true;
	}

	protected override void OnRender(DrawingContext dc)
	{
		double breite = ActualWidth;
		double hoehe = ActualHeight;
		// A control that has no size yet draws nothing, not even the background.
		if (breite <= 0 || hoehe <= 0) return;
		Instrumentenstil stil = new(this);
		dc.DrawRectangle(stil.Kachel, null, new Rect(0, 0, breite, hoehe));
		Klappenbild? bild = Bild;
		if (bild is null) return;
		// The bottom 18 pixels are kept for the caption. With a height of 100 the tray area is 82
		// pixels high.
		double anzeige = Math.Max(20, hoehe - 18);
		if (!bild.Vorhanden)
		{
			Instrumentenstil.EingepasstSchreiben(dc, bild.Text, stil.Leise, 12, breite, hoehe / 2 + 6);
			return;
		}

		double schalenBreite = Math.Max(10, breite * 0.16);
		Rect schale = new(6, 4, schalenBreite, anzeige - 8);
		dc.DrawRoundedRectangle(stil.Zifferblatt, new Pen(stil.Linie, 1.0), schale, 3, 3);
		int stufen = bild.Rasten;
		// Detent i sits i steps below the tray's top, so the first detent is at the top and the
		// last at the bottom. With Rasten 5 and a tray 74 high (82 less 8), each step is 18.5
		// pixels.
		double schritt = schale.Height / (stufen - 1);
		for (int i = 0; i < stufen; i++)
		{
			double y = schale.Top + schritt * i;
			bool haupt = i == 0 || i == stufen - 1;
			dc.DrawLine(new Pen(haupt ? stil.Schrift : stil.Leise, haupt ? 1.6 : 1.0),
				new Point(schale.Right + 2, y), new Point(schale.Right + (haupt ? 10 : 6), y));
			string wort = i == 0 ? "EIN" : i == stufen - 1 ? "VOLL" : i.ToString();
			Instrumentenstil.Schreiben(dc, wort, haupt ? stil.Schrift : stil.Leise,
				Math.Max(8, Math.Min(11, schritt * 0.5)), schale.Right + 14, y, false, true, false);
		}
		if (!bild.Eingefahren)
		{
			// The fill reaches from the top down to the current step. It is amber once Voll is
			// set, otherwise the info colour. Math.Max keeps at least 2 pixels of it visible.
			double oberste = schritt * bild.Stufe;
			Brush? fuellung = bild.Voll ? stil.Achtung : stil.Gestellt;
			dc.DrawRoundedRectangle(fuellung, null, new Rect(schale.X + 2, schale.Y + 2, schale.Width - 4,
				Math.Max(2, oberste - 2)), 2, 2);
		}
		double knopf = schale.Top + schritt * bild.Stufe;
		dc.DrawRoundedRectangle(stil.Schrift, null, new Rect(schale.X - 3, knopf - 2,
			schale.Width + 6, 4), 2, 2);
		Instrumentenstil.EingepasstSchreiben(dc, bild.Text, stil.Leise, 11, breite, hoehe - 2);
	}
}

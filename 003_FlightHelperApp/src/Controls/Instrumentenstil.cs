using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace FlightHelper.App.Controls;

/// <summary>Die gemeinsamen Pinsel, Schriften und Zeichenhilfen der eingebauten Geräte: die
/// dunklen Flächen, die Linien, die helle Schrift und die Warnfarben. Die Pinsel kommen aus den
/// Ressourcen des Elements, sonst aus festen Farben.</summary>
public sealed class Instrumentenstil
{
	public static readonly Typeface Ziffern = new("Consolas");

	public static readonly Typeface Beschriftung = new(new FontFamily("Segoe UI"), FontStyles.Normal,
		FontWeights.SemiBold, FontStretches.Normal);

	private static readonly CultureInfo De = CultureInfo.GetCultureInfo("de-DE");

	private readonly FrameworkElement _element;

	public Instrumentenstil(FrameworkElement element)
	{
		_element = element;
		Kachel = Pinsel("TileBrush", 21, 28, 36);
		Zifferblatt = Pinsel("BgBrush", 11, 15, 20);
		Erhoben = Pinsel("RaisedBrush", 28, 39, 51);
		Linie = Pinsel("LineBrush", 38, 49, 61);
		Schrift = Pinsel("TextBrush", 230, 237, 243);
		Leise = Pinsel("MutedBrush", 139, 154, 171);
		Grenze = Pinsel("AccentBrush", 57, 217, 138);
		Achtung = Pinsel("WarnBrush", 255, 176, 32);
		Gefahr = Pinsel("AlertBrush", 255, 92, 92);
		Gestellt = Pinsel("InfoBrush", 90, 169, 230);
		GestelltLeise = Zurueckgenommen(Gestellt, Leise);
	}

	public Brush Kachel { get; }
	public Brush Zifferblatt { get; }
	public Brush Erhoben { get; }
	public Brush Linie { get; }
	public Brush Schrift { get; }
	public Brush Leise { get; }
	public Brush Grenze { get; }
	public Brush Achtung { get; }
	public Brush Gefahr { get; }
	public Brush Gestellt { get; }
	public Brush GestelltLeise { get; }

	/// <summary>Zeichnet das Gehäuse und das dunkle Zifferblatt darin und gibt den Radius
	/// des Zifferblatts zurück.</summary>
	public double Geraet(DrawingContext dc, Point mitte, double aussen)
	{
		double rahmen = Math.Max(2.5, aussen * 0.05);
		dc.DrawEllipse(Erhoben, new Pen(Linie, 1.0), mitte, aussen, aussen);
		dc.DrawEllipse(Zifferblatt, null, mitte, aussen - rahmen, aussen - rahmen);
		return aussen - rahmen;
	}

	/// <summary>Ein Streifen zwischen zwei Winkelwerten auf einem Ring; <paramref
	/// name="rund"/> schließt den Streifen mit runden Kappen ab.</summary>
	public static void Bogen(DrawingContext dc, Point mitte, double radius, double von, double bis,
		Brush farbe, double staerke, bool rund = false)
	{
		if (bis <= von) return;
		Pen pen = new(farbe, staerke);
		if (rund)
		{
			pen.StartLineCap = PenLineCap.Round;
			pen.EndLineCap = PenLineCap.Round;
		}
		dc.DrawGeometry(null, pen, Bogenform(mitte, radius, von, bis));
	}

	public static StreamGeometry Bogenform(Point mitte, double radius, double von, double bis)
	{
		StreamGeometry g = new();
		using (StreamGeometryContext ctx = g.Open())
		{
			ctx.BeginFigure(AufDemRing(mitte, radius, von), false, false);
			ctx.ArcTo(AufDemRing(mitte, radius, bis), new Size(radius, radius), 0,
				bis - von > 180, SweepDirection.Clockwise, true, false);
		}
		g.Freeze();
		return g;
	}

	public void Marke(DrawingContext dc, Point mitte, double radius, double winkel, bool haupt)
	{
		dc.DrawLine(new Pen(haupt ? Schrift : Leise, haupt ? 2 : 1) { StartLineCap = PenLineCap.Flat },
			AufDemRing(mitte, radius, winkel),
			AufDemRing(mitte, radius - radius * (haupt ? 0.13 : 0.08), winkel));
	}

	public void Zeiger(DrawingContext dc, Point mitte, double radius, double winkel, Brush farbe)
	{
		double breite = Math.Max(2.0, radius * 0.045);
		StreamGeometry zeiger = new();
		using (StreamGeometryContext ctx = zeiger.Open())
		{
			ctx.BeginFigure(AufDemRing(mitte, radius * 0.88, winkel), true, true);
			ctx.LineTo(AufDemRing(mitte, breite, winkel - 90), true, false);
			ctx.LineTo(AufDemRing(mitte, radius * 0.17, winkel + 180), true, false);
			ctx.LineTo(AufDemRing(mitte, breite, winkel + 90), true, false);
		}
		zeiger.Freeze();
		dc.DrawGeometry(farbe, null, zeiger);
		dc.DrawEllipse(Zifferblatt, new Pen(farbe, Math.Max(1.2, radius * 0.02)),
			mitte, breite * 1.5, breite * 1.5);
	}

	/// <summary>Die Anzeige in einem gerundeten Kasten in der Mitte; die Schrift wird
	/// verkleinert, bis sie passt. Gibt den Kasten zurück.</summary>
	public Rect Ablesefenster(DrawingContext dc, string inhalt, Brush farbe, Point mitte, double breite,
		double hoechstgroesse)
	{
		double groesse = hoechstgroesse;
		FormattedText wert = Zahl(inhalt, farbe, groesse);
		while (wert.Width > breite - hoechstgroesse * 0.5 && groesse > 8)
		{
			groesse -= 0.5;
			wert = Zahl(inhalt, farbe, groesse);
		}

		double hoch = wert.Height + groesse * 0.24;
		Rect fenster = new(mitte.X - breite / 2, mitte.Y - wert.Height / 2 - groesse * 0.12, breite,
			hoch);
		dc.DrawRoundedRectangle(Kachel, new Pen(Linie, 1.0), fenster, groesse * 0.18, groesse * 0.18);
		dc.DrawText(wert, new Point(fenster.X + (fenster.Width - wert.Width) / 2,
			fenster.Y + (fenster.Height - wert.Height) / 2));
		return fenster;
	}

	public static Point AufDemRing(Point mitte, double radius, double grad)
	{
		double rad = grad * Math.PI / 180;
		return new Point(mitte.X + Math.Sin(rad) * radius, mitte.Y - Math.Cos(rad) * radius);
	}

	/// <summary>Eine Beschriftung. <paramref name="mittig"/> hängt das Wort mittig unter
	/// <paramref name="x"/>, <paramref name="mittigHoch"/> stellt es auch senkrecht mittig
	/// an der Stelle ab. <paramref name="ziffern"/> schreibt in die Ziffernschrift, in der
	/// die Messgeräte lesen.</summary>
	public static void Schreiben(DrawingContext dc, string inhalt, Brush pinsel, double groesse,
		double x, double y, bool mittig = false, bool mittigHoch = false, bool ziffern = false)
	{
		if (string.IsNullOrEmpty(inhalt)) return;
		FormattedText text = ziffern ? Zahl(inhalt, pinsel, groesse) : Text(inhalt, pinsel, groesse);
		dc.DrawText(text, new Point(mittig ? x - text.Width / 2 : x,
			mittigHoch ? y - text.Height / 2 : y));
	}

	/// <summary>Eine Beschriftung, mittig über der Unterkante, die so weit verkleinert wird,
	/// bis sie in die Breite passt.</summary>
	public static void EingepasstSchreiben(DrawingContext dc, string inhalt, Brush pinsel, double groesse,
		double breite, double unten)
	{
		if (string.IsNullOrEmpty(inhalt)) return;
		double platz = Math.Max(20, breite - 8);
		double aktuell = groesse;
		while (true)
		{
			FormattedText text = Text(inhalt, pinsel, aktuell);
			if (text.Width <= platz || aktuell <= 7)
			{
				dc.DrawText(text, new Point((breite - text.Width) / 2, unten - text.Height));
				return;
			}
			aktuell -= 0.5;
		}
	}

	public static FormattedText Text(string inhalt, Brush pinsel, double groesse)
		=> new(inhalt, De, FlowDirection.LeftToRight, Beschriftung, groesse, pinsel, 1.25);

	public static FormattedText Zahl(string inhalt, Brush pinsel, double groesse)
		=> new(inhalt, De, FlowDirection.LeftToRight, Ziffern, groesse, pinsel, 1.25);

	/// <summary>Mischt die Farbe mit dem leisen Ton zu einer zurückgenommenen Fassung; sind
	/// es keine einfarbigen Pinsel, bleibt die Farbe.</summary>
	private static Brush Zurueckgenommen(Brush farbe, Brush leise)
	{
		if (farbe is not SolidColorBrush aktiv || leise is not SolidColorBrush stiller)
			return farbe;
		SolidColorBrush gedaempft = new(Color.FromRgb(
			(byte)(aktiv.Color.R * 0.55 + stiller.Color.R * 0.45),
			(byte)(aktiv.Color.G * 0.55 + stiller.Color.G * 0.45),
			(byte)(aktiv.Color.B * 0.55 + stiller.Color.B * 0.45)));
		gedaempft.Freeze();
		return gedaempft;
	}

	private Brush Pinsel(string schluessel, byte r, byte g, byte b)
		=> _element.TryFindResource(schluessel) as Brush ?? new SolidColorBrush(Color.FromRgb(r, g, b));
}

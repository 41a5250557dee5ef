/*
 * Lists the four arrangements of the cockpit view, with the first entry as the default, each
 * paired with a display name and a description. Groups are built by filtering tile kinds through a
 * predicate rather than by keeping a separate list for each view. The fixed arrays act as
 * membership sets for those predicates. Bereich gets a tile's area through Kachelliste.Info.
 */
namespace FlightHelper.Core.Ansichten;

/// <summary>Welche Ansicht welche Kacheln in welcher Anordnung zeigt.</summary>
/// <remarks>
/// Die Gruppen entstehen hier aus Merkmalen der Kacheln, nicht aus einer zweiten Liste je Ansicht.
/// </remarks>
public static class Kachelordnung {
	/// <summary>
	/// Anordnungen der Ansicht Cockpit. Die erste ist die Vorgabe, die übrigen bleiben als Wahl.
	/// </summary>
	public static IReadOnlyList<(Anordnung Art, string Name, string Erklaerung)> Alle { get; } =
	[
		(Anordnung.Aufgabenbloecke, "Aufgabenblöcke",
			"Nach Aufgabe geordnet: Fliegen, Triebwerk und Systeme, Einstellungen im Cockpit."),
		(Anordnung.Instrumentenbrett, "Instrumentenbrett",
			"Reihenfolge wie im Cockpit: Instrumente oben, darunter Systeme, dann der Funkstapel."),
		(Anordnung.Lesezonen, "Lesezonen",
			"Nach Dringlichkeit: was jetzt gilt, darunter was man einmal nachschlägt."),
		(Anordnung.AblesenBedienen, "Ablesen und Bedienen",
			"Zwei Spalten: links, was gemessen wird, rechts, was du selbst stellst."),
	];

	/// <summary>
	/// Eine Gruppe aus den Kacheln, die dazugehören.
	/// </summary>
	private static Kachelgruppe Gruppe(string titel, IEnumerable<Kachelart> kacheln,
		Func<Kachelart, bool> gehoertDazu, double breite = 0)
	{
		// Members keep the order of the incoming sequence, not the order of the predicate's set.
		// For example, filtering every Kachelart value with Funk.Contains gives Hoehenmesser,
		// Funkvorschlag, Com1, Funkspruch, Rufzeichen in enum order. If nothing matches, the group
		// is empty.
		List<Kachelart> mitglieder = [];
		mitglieder.AddRange(kacheln.Where(gehoertDazu));
		return new Kachelgruppe(titel, mitglieder.AsReadOnly(), breite);
	}

	/// <summary>
	/// Holds every entry of Funk plus Schalterfeld and Autopilot, so those tiles belong to more
	/// than one set.
	/// </summary>
	private static readonly Kachelart[] Bedienen =
	[Kachelart.Schalterfeld, Kachelart.Autopilot, Kachelart.Hoehenmesser,
		Kachelart.Funkvorschlag, Kachelart.Com1, Kachelart.Funkspruch, Kachelart.Rufzeichen];

	/// <summary>
	/// Rufzeichen is also in Bedienen and Funk, so one tile can sit in several groups.
	/// </summary>
	private static readonly Kachelart[] Nachschlagen = [Kachelart.Rufzeichen];

	private static readonly Kachelart[] Instrumente =
	[Kachelart.Grundwerte, Kachelart.Windrose, Kachelart.Klappen];

	/// <summary>
	/// Schalterfeld and Autopilot appear here and in Bedienen.
	/// </summary>
	private static readonly Kachelart[] Systeme =
	[Kachelart.Triebwerk, Kachelart.Kraftstoff, Kachelart.Schalterfeld, Kachelart.Autopilot];

	private static readonly Kachelart[] Funk =
	[Kachelart.Hoehenmesser, Kachelart.Funkvorschlag, Kachelart.Com1, Kachelart.Funkspruch, Kachelart.Rufzeichen];

	/// <summary>Welchen Bereich eine Kachel belegt.</summary>
	private static Kachelbereich Bereich(Kachelart art) =>
		Kachelliste.Info(art).Bereich;
}

/// <summary>Anordnung der Kacheln in der Ansicht Cockpit.</summary>
public enum Anordnung
{
	/// <summary>Nach Aufgabe geordnet. Vorbelegung.</summary>
	Aufgabenbloecke,

	/// <summary>Oben Instrumente, darunter Systeme, dann Funk.</summary>
	Instrumentenbrett,

	/// <summary>Nach Dringlichkeit: was jetzt gilt, darunter was man nachschlägt.</summary>
	Lesezonen,

	/// <summary>Zwei Spalten: links, was gemessen wird, rechts, was du setzt.</summary>
	AblesenBedienen,
}

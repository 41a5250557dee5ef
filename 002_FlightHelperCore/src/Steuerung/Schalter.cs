using FlightHelper.Core.Model;

namespace FlightHelper.Core.Steuerung;

/// <summary>
/// Eine anklickbare Stelle im Cockpit, die sagt, in welchem Zustand sie ist und was ein Druck auf
/// die Taste dann tut.
/// </summary>
/// <param name="Kennung">Wie die Fläche im Bild gemeldet wird, etwa <c>gas</c>.</param>
/// <param name="Klartext">Was der Sprecher sagt, etwa <c>Gashebel</c>.</param>
/// <param name="Lesen">Liest den Wert aus dem Zustand des Flugzeugs.</param>
/// <param name="Stellung">Macht daraus das, was gesagt wird, etwa <c>50 Prozent</c>.</param>
/// <param name="Mehr">
/// Wie der Sprecher den Druck auf die Taste beschreibt, wenn der Wert steigt: bei Gas <c>+5%</c>,
/// bei der Parkbremse <c>an</c>.
/// </param>
/// <param name="Weniger">Desgleichen, wenn der Wert fällt.</param>
/// <param name="Mindestaenderung">Was einen Messwert noch als Änderung durchgehen lässt.</param>
public sealed record Schalter(
    string Kennung,
    string Klartext,
    Func<AircraftState, double> Lesen,
    Func<double, string> Stellung,
    string Mehr,
    string Weniger,
    double Mindestaenderung = 0.5)
{
    /// <summary>Weitere Stichworte für diese Fläche.</summary>
    public IReadOnlyList<string> Stichworte { get; init; } = Array.Empty<string>();

    /// <summary>
    /// Eine Kurzform des Namens für die Sidebar; leer, wenn es keine gibt.
    /// </summary>
    public string Kurz { get; init; } = string.Empty;

    /// <summary>
    /// Wie die Fläche in der Sidebar genannt wird: die Kurzform, sofern sie belegt ist, sonst der
    /// <see cref="Klartext"/>.
    /// </summary>
    public string Anzeigename => Kurz.Length > 0 ? Kurz : Klartext;

    /// <summary>Der Zuruf beim Drücken, etwa <c>Gashebel +5%</c> oder <c>Parkbremse an</c>.</summary>
    public string Aktion(double alt, double neu) =>
        Klartext + " " + (neu > alt ? Mehr : Weniger);

    /// <summary>
    /// Was sich an der Stellung geändert hat und was <i>jetzt</i> gilt,
    /// etwa <c>Gashebel: 50 Prozent → 55 Prozent</c>.
    /// </summary>
    public string Wechsel(double alt, double neu) =>
        $"{Klartext}: {Stellung(alt)} → {Stellung(neu)}";

    /// <summary>Was das Instrument jetzt gerade anzeigt.</summary>
    public string Jetzt(AircraftState zustand) => Stellung(Lesen(zustand));

    /// <summary>Ob der Zustand den Ruhewert überschreitet, also dort etwas <i>steht</i>.</summary>
    public bool IstAktiv(AircraftState zustand) => Lesen(zustand) > Ruhewert;

    /// <summary>
    /// Der Wert, über dem die Fläche als aktiv gilt.
    /// </summary>
    public double Ruhewert { get; init; } = 0.5;
}

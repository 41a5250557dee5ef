using FlightHelper.Core.Model;

namespace FlightHelper.Core.Ansichten;

/// <summary>
/// Eine benannte Aufstellung der Kacheln: welche sichtbar sind und in welcher Reihenfolge, dazu
/// die Flugphasen, für die diese Ansicht gilt.
/// </summary>
public sealed class Ansicht
{
    public string Name { get; set; } = string.Empty;

    public List<Kachelart> Sichtbar { get; set; } = [];

    public List<FlightPhase> Phasen { get; set; } = [];

    /// <summary>
    /// Mitgelieferte Ansichten kommen aus Ansichtsvorgaben.Alle; sie lassen sich nicht löschen
    /// und nicht überschreiben, nur zurücksetzen.
    /// </summary>
    public bool Mitgeliefert { get; set; }

    /// <summary>
    /// Wurde die Ansicht seit dem Laden verändert? Nur geänderte mitgelieferte Ansichten ersetzen
    /// beim Laden ihre Vorgabe.
    /// </summary>
    public bool Geaendert { get; set; }

    public bool ZeigtAn(Kachelart art) => Sichtbar.Contains(art);

    public void Einblenden(Kachelart art)
    {
        if (Sichtbar.Contains(art))
        {
            return;
        }
        // An den Werksplatz: vor die erste Kachel, deren Werksplatz dahinter liegt.
        var platz = Kachelliste.Werksplatz(art);
        var vor = Sichtbar.FindIndex(a => Kachelliste.Werksplatz(a) > platz);
        if (vor < 0)
        {
            Sichtbar.Add(art);
        }
        else
        {
            Sichtbar.Insert(vor, art);
        }
    }

    public void Ausblenden(Kachelart art) => Sichtbar.Remove(art);

    public void Umschalten(Kachelart art, bool sichtbar)
    {
        if (sichtbar)
        {
            Einblenden(art);
        }
        else
        {
            Ausblenden(art);
        }
    }

    /// <summary>
    /// Verschiebt eine Kachel dicht vor oder hinter eine andere. Beide müssen ziehbar sein und
    /// zum selben Bereich gehören. Liefert true, wenn sich die Reihenfolge geändert hat.
    /// </summary>
    public bool Verschieben(Kachelart art, Kachelart zielArt, bool dahinter)
    {
        if (art == zielArt)
        {
            return false;
        }
        // Nur bekannte Kacheln.
        if (!Kachelliste.Kennt(art) || !Kachelliste.Kennt(zielArt))
        {
            return false;
        }
        var info = Kachelliste.Info(art);
        var ziel = Kachelliste.Info(zielArt);
        // Nur innerhalb des eigenen Bereichs und nur ziehbare Kacheln.
        if (!info.Ziehbar || !ziel.Ziehbar
            || info.Bereich != ziel.Bereich)
        {
            return false;
        }
        var einst = Sichtbar.IndexOf(art);
        if (einst < 0 || !Sichtbar.Contains(zielArt))
        {
            return false;
        }
        Sichtbar.RemoveAt(einst);
        var neu = Sichtbar.IndexOf(zielArt) + (dahinter ? 1 : 0);
        Sichtbar.Insert(neu, art);
        return einst != neu;
    }

    /// <summary>Die zu einem Status-Bereich zählenden Kacheln dieser Ansicht, in ihrer Reihenfolge.</summary>
    public IEnumerable<Kachelart> ImBereich(Kachelbereich bereich)
        => Sichtbar.Where(a => Kachelliste.Kennt(a) && Kachelliste.Info(a).Bereich == bereich);

    /// <summary>Eine unveränderte Kopie unter neuem Namen.</summary>
    public Ansicht Kopie(string neuerName) => new()
    {
        Name = neuerName,
        Sichtbar = [.. Sichtbar],
        Phasen = [.. Phasen],
        Mitgeliefert = false,
        Geaendert = false,
    };
}

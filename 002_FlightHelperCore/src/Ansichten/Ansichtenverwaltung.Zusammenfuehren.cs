/*
 * Manages the set of views at runtime. It selects a view by name or by flight phase, creates,
 * deletes and resets views, and on construction merges the stored views with the defaults and adds
 * newly known tiles. Every lookup goes through MitNamen, so names are the identity of a view. The
 * operations that remove or replace entries also move Aktive to a list entry.
 */
using FlightHelper.Core.Model;

namespace FlightHelper.Core.Ansichten;

public sealed partial class Ansichtenverwaltung
{
    /// <summary>
    /// The name comparison is exact and case-sensitive. If two views share a name, the first one in
    /// list order wins.
    /// </summary>
    public Ansicht? MitNamen(string name)
        => _ansichten.FirstOrDefault(a => a.Name == name);

    public bool Waehlen(string name)
    {
        var ziel = MitNamen(name);
        // Both an unknown name and the already active view give false, so true means Aktive really
        // changed.
        if (ziel is null || ReferenceEquals(ziel, Aktive))
        {
            return false;
        }
        Aktive = ziel;
        return true;
    }

    /// <summary>Die Ansicht, die eine Flugphase nutzt — oder keine.</summary>
    public Ansicht? FuerPhase(FlightPhase phase)
        => phase is FlightPhase.Unknown ? null : _ansichten.FirstOrDefault(a => a.Phasen.Contains(phase));

    /// <summary>Schaltet bei einem Phasenwechsel auf die Ansicht der Phase um, sofern FolgtFlugphase gilt.</summary>
    public bool PhaseGewechselt(FlightPhase phase)
    {
        // When FolgtFlugphase is off, phase changes never switch the view.
        if (!FolgtFlugphase)
        {
            return false;
        }
        // FuerPhase takes the first view that lists the phase. The merge puts defaults first, so a
        // default beats a user view that claims the same phase.
        var ziel = FuerPhase(phase);
        if (ziel is null || ReferenceEquals(ziel, Aktive))
        {
            return false;
        }
        Aktive = ziel;
        return true;
    }

    // ------------------------------------------------------------------ Sammlung

    public Ansicht? Anlegen(string name, Ansicht vorlage)
    {
        // The trimmed name is used both for the lookup and as the new view's name.
        name = name.Trim();
        if (name.Length == 0)
        {
            return null;
        }
        var alt = MitNamen(name);
        if (alt?.Mitgeliefert == true)
        {
            // Eine mitgelieferte Ansicht wird nie überschrieben — nur zurückgesetzt.
            return null;
        }
        // Kopie clears Mitgeliefert and Geaendert, so the result is always a user view.
        var neu = vorlage.Kopie(name);
        if (alt is null)
        {
            _ansichten.Add(neu);
        }
        else
        {
            // An existing user view with this name is replaced at the same position, which keeps
            // the list order.
            _ansichten[_ansichten.IndexOf(alt)] = neu;
        }
        Aktive = neu;
        return neu;
    }

    public bool Loeschen(string name)
    {
        var ziel = MitNamen(name);
        // Built-in views are refused here, so they can only be reset.
        if (ziel is null || ziel.Mitgeliefert)
        {
            return false;
        }
        _ansichten.Remove(ziel);
        if (ReferenceEquals(ziel, Aktive))
        {
            // If the removed view was active, the first remaining entry takes its place.
            Aktive = _ansichten[0];
        }
        return true;
    }

    /// <summary>Setzt eine mitgelieferte Ansicht auf ihre Vorgabe zurück.</summary>
    public bool Zuruecksetzen(string name)
    {
        var ziel = MitNamen(name);
        var vorgabe = Ansichtsvorgaben.Alle().FirstOrDefault(a => a.Name == name);
        if (ziel is null || vorgabe is null)
        {
            return false;
        }
        var stelle = _ansichten.IndexOf(ziel);
        // The default instance replaces the view at the same position.
        _ansichten[stelle] = vorgabe;
        if (ReferenceEquals(ziel, Aktive))
        {
            Aktive = vorgabe;
        }
        return true;
    }

    /// <summary>Nach einer Änderung an mitgelieferten Ansichten — so werden sie beim Laden übernommen.</summary>
    public void AenderungMerken()
    {
        // Only built-in views are flagged. User views are kept on merge anyway.
        if (Aktive.Mitgeliefert)
        {
            Aktive.Geaendert = true;
        }
    }

    // ------------------------------------------------------------------ Zusammenführen

    private static List<Ansicht> Zusammenfuehren(List<Ansicht>? gespeichert)
    {
        var werk = Ansichtsvorgaben.Alle();
        // With nothing stored, the defaults are returned unchanged.
        if (gespeichert is null || gespeichert.Count == 0)
        {
            return werk;
        }
        // Unbekannte Kacheln und Phasen fallen fort.
        foreach (var gefunden in gespeichert)
        {
            // Cleaning happens before selection, so a stored view that is kept carries only known
            // tiles and phases.
            Saeubern(gefunden);
        }
        List<Ansicht> ergebnis = [];
        foreach (var vorlage in werk)
        {
            var gefunden = gespeichert.FirstOrDefault(a => a.Name == vorlage.Name);
            // For a stored view with a default's name, Geaendert true keeps the stored version.
            // Otherwise the fresh default wins and the stored copy is dropped.
            ergebnis.Add(gefunden is not null && gefunden.Geaendert ? gefunden : vorlage);
        }
        // User views are appended after all defaults, in stored order. A stored view whose name
        // matches a default is not added a second time.
        ergebnis.AddRange(gespeichert.Where(a => !a.Mitgeliefert && werk.All(w => w.Name != a.Name)));
        return ergebnis;
    }

    private static void Saeubern(Ansicht ansicht)
    {
        // Distinct keeps the first occurrence, so the stored order survives.
        ansicht.Sichtbar = [.. ansicht.Sichtbar.Where(a => Enum.IsDefined(a) && Kachelliste.Kennt(a)).Distinct()];
        ansicht.Phasen = [.. ansicht.Phasen.Where(Enum.IsDefined).Distinct()];
    }

    /// <summary>
    /// Kacheln, die seit dem Speichern hinzukamen (nicht in bekannt enthalten), werden beim Laden
    /// in jeder Ansicht an ihrem Werksplatz eingeblendet.
    /// </summary>
    private void NachgereichteEinblenden(List<Kachelart>? bekannt)
    {
        // A null list means no known tiles were saved, so nothing is added.
        if (bekannt is null)
        {
            return;
        }
        // New tiles are those the Kachelliste has but the saved list lacks.
        var neue = Kachelliste.Alle.Select(k => k.Art).Where(a => !bekannt.Contains(a)).ToList();
        if (neue.Count == 0)
        {
            return;
        }
        foreach (var ansicht in _ansichten)
        {
            foreach (var art in neue)
            {
                // Einblenden skips tiles already visible and otherwise inserts at the default
                // position.
                ansicht.Einblenden(art);
            }
        }
    }
}

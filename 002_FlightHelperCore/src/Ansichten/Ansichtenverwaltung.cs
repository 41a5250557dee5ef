/*
 * Keeps the list of dashboard views and the one in force. The constructor merges the saved views
 * with fresh built-ins from Ansichtsvorgaben. It then hands tile kinds that the saved state did
 * not know yet to every view. Only after that does it pick the active view. The built-ins always
 * lead the list, so index 0 is always a built-in, and both the constructor and Loeschen fall back
 * to it. Phase changes, creating, deleting and resetting all work on that one list and on Aktive.
 */
using FlightHelper.Core.Model;

namespace FlightHelper.Core.Ansichten;

/// <summary>
/// Hält die gespeicherten Ansichten und welche gerade gilt, und wechselt
/// auf Wunsch mit der Flugphase die Ansicht.
///
/// Kerngedanke: das Programm kennt seine Ansichten fest, der Profi
/// fügt dazu. Wer das Programm nach einem Update neu öffnet, bekommt
/// neue Kacheln in den vorhandenen Ansichten zugeteilt, ohne dass die
/// Anordnung darüber zurückspringt.
/// </summary>
public sealed class Ansichtenverwaltung
{
    /// <summary>
    /// Built-in views come first, in Ansichtsvorgaben order, then the self-made ones. Built-ins are
    /// never removed, only replaced by another object at the same index.
    /// </summary>
    private readonly List<Ansicht> _ansichten;

    /// <param name="gespeichert">Die Ansichten aus der Einstellung; leer
    /// beim ersten Start, dann gelten die Vorgaben.</param>
    /// <param name="bekannteKacheln">Die Kacheln, die der gespeicherte Stand
    /// schon kannte. Alle übrigen werden in den Ansichten eingeblendet;
    /// fehlt die Angabe, bleiben die Ansichten, wie sie sind.</param>
    /// <param name="aktive">Die zuletzt gewählte Ansicht.</param>
    public Ansichtenverwaltung(
        IEnumerable<Ansicht>? gespeichert,
        IEnumerable<Kachelart>? bekannteKacheln,
        string? aktive,
        bool folgtFlugphase)
    {
        _ansichten = Zusammenfuehren(gespeichert?.ToList());
        // This must run after the merge, so the new tiles reach the list that is actually kept,
        // saved and fresh default views alike.
        NachgereichteEinblenden(bekannteKacheln?.ToList());

        // An unknown or stale name falls back to the first entry, the view named
        // Ansichtsvorgaben.AllesName.
        Aktive = _ansichten.FirstOrDefault(a => a.Name == aktive) ?? _ansichten[0];
        FolgtFlugphase = folgtFlugphase;
    }

    /// <summary>Alle Ansichten in ihrer Reihenfolge — die Vorgaben voran.</summary>
    public IReadOnlyList<Ansicht> Alle => _ansichten;

    /// <summary>Die Ansicht, die gerade gilt.</summary>
    public Ansicht Aktive { get; private set; }

    /// <summary>Die Einstellung „Ansicht an die Flugphase anpassen“.</summary>
    public bool FolgtFlugphase { get; set; }

    /// <summary>Alle Kacheln, die das Programm kennt.</summary>
    public IReadOnlyList<Kachelart> BekannteKacheln
    {
        get
        {
            // Built afresh on every read, in Kachelliste order.
            var ergebnis = new List<Kachelart>();
            ergebnis.AddRange(Kachelliste.Alle.Select(k => k.Art));
            return ergebnis.AsReadOnly();
        }
    }

    /// <summary>Die Ansicht mit diesem Namen, oder nichts.</summary>
    public Ansicht? MitNamen(string name)
    {
        return _ansichten.FirstOrDefault(a => a.Name == name);
    }

    /// <summary>Zeigt die Ansicht mit diesem Namen. Liefert, ob gewechselt wurde.</summary>
    public bool Waehlen(string name)
    {
        var ansicht = MitNamen(name);
        // The check compares references, so picking the view already in force counts as no change
        // and returns false.
        if (ansicht is null || ReferenceEquals(ansicht, Aktive))
        {
            return false;
        }

        Aktive = ansicht;
        return true;
    }

    /// <summary>Die Ansicht, die zu dieser Flugphase offen stünde. Hat keine
    /// der Ansichten diese Phase genannt, ist das Ergebnis nichts.</summary>
    public Ansicht? FuerPhase(FlightPhase phase)
    {
        if (phase == FlightPhase.Unknown)
        {
            // Ohne Flugphase gehört keine Ansicht dazu.
            return null;
        }

        // The first match in list order wins, so a built-in that names a phase shadows a self-made
        // view naming the same phase. E.g. Climb yields "Start & Steigflug".
        return _ansichten.FirstOrDefault(a => a.Phasen.Contains(phase));
    }

    /// <summary>Wechselt zur Ansicht der neuen Phase, wenn die Einstellung
    /// das erlaubt. Liefert, ob gewechselt wurde.</summary>
    public bool PhaseGewechselt(FlightPhase phase)
    {
        // With the setting off, a phase change never moves the view, even if a matching view
        // exists.
        if (!FolgtFlugphase)
        {
            return false;
        }

        var ansicht = FuerPhase(phase);
        if (ansicht is null || ReferenceEquals(ansicht, Aktive))
        {
            return false;
        }

        Aktive = ansicht;
        return true;
    }

    /// <summary>
    /// Legt unter diesem Namen eine Kopie der Vorlage an und macht sie zur
    /// gültigen Ansicht. Eine selbst angelegte Ansicht gleichen Namens wird
    /// dabei ersetzt, eine mitgelieferte nie. Gibt die neue Ansicht zurück,
    /// oder nichts, wenn der Name leer ist oder einer mitgelieferten gehört.
    /// </summary>
    public Ansicht? Anlegen(string name, Ansicht vorlage)
    {
        // Surrounding blanks are dropped before the lookup, so " Funk " meets the built-in "Funk"
        // and is refused.
        name = name.Trim();
        if (name.Length == 0)
        {
            return null;
        }

        var vorhandene = MitNamen(name);
        // Eine mitgelieferte Ansicht gleichen Namens bleibt unangetastet.
        if (vorhandene?.Mitgeliefert == true)
        {
            return null;
        }

        // The template stays in the list untouched; the result of Kopie carries the trimmed name.
        var neu = vorlage.Kopie(name);
        if (vorhandene is null)
        {
            _ansichten.Add(neu);
        }
        else
        {
            // A self-made view of the same name is swapped at its old index, so its place in the
            // list is kept.
            _ansichten[_ansichten.IndexOf(vorhandene)] = neu;
        }
        Aktive = neu;
        return neu;
    }

    /// <summary>Entfernt eine selbst angelegte Ansicht. Die mitgelieferten
    /// bleiben.</summary>
    public bool Loeschen(string name)
    {
        var ansicht = MitNamen(name);
        if (ansicht is null || ansicht.Mitgeliefert)
        {
            return false;
        }

        _ansichten.Remove(ansicht);
        if (ReferenceEquals(ansicht, Aktive))
        {
            // Built-ins cannot be deleted and stand at the front, so index 0 exists here and is a
            // built-in.
            Aktive = _ansichten[0];
        }

        return true;
    }

    /// <summary>Setzt eine Vorgabe auf ihre gelieferte Zusammenstellung zurück.</summary>
    public bool Zuruecksetzen(string name)
    {
        var ansicht = MitNamen(name);
        // Alle() builds new objects on each call, so the view put back is the untouched default. A
        // name found only among self-made views has no default, and the result is false.
        var vorgabe = Ansichtsvorgaben.Alle().FirstOrDefault(a => a.Name == name);
        if (ansicht is null || vorgabe is null)
        {
            return false;
        }

        var stelle = _ansichten.IndexOf(ansicht);
        // The view is replaced at the same index, so the list order stays as it was.
        _ansichten[stelle] = vorgabe;

        if (ReferenceEquals(ansicht, Aktive))
        {
            Aktive = vorgabe;
        }

        return true;
    }

    /// <summary>Hat der Profi die Aktive geändert? Dann gilt die Änderung,
    /// und die Vorgabe soll sich nicht über sie stellen.</summary>
    public void AenderungMerken()
    {
        if (Aktive.Mitgeliefert)
        {
            // Only built-ins carry the flag. Zusammenfuehren keeps a saved built-in only when it
            // is set; otherwise the next start takes the default again.
            Aktive.Geaendert = true;
        }
    }

    /// <summary>
    /// Aus dem Gespeicherten und den Vorgaben die gilt: eine mitgelieferte
    /// Ansicht behält, was der Profi an ihr geändert hat; eine ungeänderte
    /// kommt frisch aus den Vorgaben. Eine selbst angelegte Ansicht, deren
    /// Name einer Vorgabe gleicht, wird von ihr verdeckt, statt dass zwei
    /// Zeilen dieselbe Beschriftung trügen. Was es ausschließlich hier gibt,
    /// bleibt erhalten.
    /// </summary>
    private static List<Ansicht> Zusammenfuehren(List<Ansicht>? gespeichert)
    {
        var werk = Ansichtsvorgaben.Alle();
        if (gespeichert is null || gespeichert.Count == 0)
        {
            return werk;
        }

        // Was aus dem Stand kommt, ist Eingabe: Unbekanntes erst aussortieren.
        foreach (var gespeicherte in gespeichert)
        {
            // Saeubern changes the saved objects in place before any of them can be picked.
            Saeubern(gespeicherte);
        }

        var ergebnis = new List<Ansicht>();
        foreach (var vorlage in werk)
        {
            // The lookup is by name; if the saved state holds a name twice, the first one wins.
            var gefunden = gespeichert.FirstOrDefault(a => a.Name == vorlage.Name);
            // Was der Profi an ihr geändert hat, gilt.
            ergebnis.Add(gefunden is not null && gefunden.Geaendert ? gefunden : vorlage);
        }

        // Was niemand liefert, sondern der Profi angelegt hat, behält seine
        // Stelle; eines gleichen Namens weicht der Vorgabe.
        ergebnis.AddRange(gespeichert.Where(a => !a.Mitgeliefert
                                                 && werk.All(w => w.Name != a.Name)));
        // Saved views marked Mitgeliefert whose name no longer appears among the defaults pass
        // neither loop and are left out.
        return ergebnis;
    }

    /// <summary>Entfernt aus einer gespeicherten Ansicht Kacheln, die das
    /// Programm nicht kennt, und unbekannte Flugphasen, und lässt von beiden
    /// jedes nur einmal stehen.</summary>
    private static void Saeubern(Ansicht ansicht)
    {
        // Enum.IsDefined drops numbers outside Kachelart, and Kachelliste.Kennt drops kinds the
        // tile list has no entry for. Distinct keeps the first occurrence, so the remaining order
        // holds.
        ansicht.Sichtbar = ansicht.Sichtbar
            .Where(a => Enum.IsDefined(a) && Kachelliste.Kennt(a))
            .Distinct()
            .ToList();

        ansicht.Phasen = ansicht.Phasen
            .Where(Enum.IsDefined)
            .Distinct()
            .ToList();
    }

    /// <summary>
    /// Blendet die Kacheln, die das Programm kennt, der gespeicherte Stand
    /// aber noch nicht, in allen Ansichten ein. Ohne Angabe des Bekannten
    /// bleibt alles, wie es ist.
    /// </summary>
    private void NachgereichteEinblenden(List<Kachelart>? bekannt)
    {
        if (bekannt is null)
        {
            return;
        }

        // Example: the saved state knew Grundwerte and Klappen, and Kachelliste also lists
        // Windrose. Only Windrose is missing, and it goes to every view.
        var fehlend = Kachelliste.Alle.Select(k => k.Art).Where(a => !bekannt.Contains(a)).ToList();

        if (fehlend.Count == 0)
        {
            return;
        }

        foreach (var ansicht in _ansichten)
        {
            foreach (var kachel in fehlend)
            {
                // Every view gets every missing kind, including self-made views and fresh
                // defaults.
                ansicht.Einblenden(kachel);
            }
        }
    }
}

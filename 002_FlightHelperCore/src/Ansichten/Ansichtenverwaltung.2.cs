using FlightHelper.Core.Model;

namespace FlightHelper.Core.Ansichten;

/// <summary>
/// Aktive Ansicht und die Zusammenführung aus mitgelieferten und gespeicherten Ansichten.
/// Mit FolgtFlugphase schaltet ein Phasenwechsel auf die Ansicht der neuen Phase um.
/// </summary>
public sealed partial class Ansichtenverwaltung
{
    private readonly List<Ansicht> _ansichten;

    public Ansichtenverwaltung(IEnumerable<Ansicht>? gespeichert, IEnumerable<Kachelart>? bekannteKacheln,
        string? aktive, bool folgtFlugphase)
    {
        _ansichten = Zusammenfuehren(gespeichert?.ToList());
        NachgereichteEinblenden(bekannteKacheln?.ToList());
        Aktive = _ansichten.FirstOrDefault(a => a.Name == aktive) ?? _ansichten[0];
        FolgtFlugphase = folgtFlugphase;
    }

    public IReadOnlyList<Ansicht> Alle => _ansichten;

    public Ansicht Aktive { get; private set; }

    /// <summary>Schaltet von allein auf die Ansicht einer Flugphase um, solange sie verlangt ist.</summary>
    public bool FolgtFlugphase { get; set; }
}

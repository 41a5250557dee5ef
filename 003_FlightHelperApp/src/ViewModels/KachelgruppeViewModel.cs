/*
 * Holds one row of tiles on a view, with its heading and its width. A row with a fixed width keeps
 * it. Otherwise it follows the view's Bandbreite, but never drops below 100. Since Breite is
 * worked out each time it is read, the owning view has to call BandbreiteGeaendert whenever its
 * Bandbreite changes.
 */
using System.Collections.ObjectModel;

namespace FlightHelper.App.ViewModels;

/// <summary>Eine Reihe auf einer Ansicht: ihre Ueberschrift, ihre Breite und ihre Kacheln.</summary>
public sealed class KachelgruppeViewModel : ObservableObject
{
    private readonly AnsichtenViewModel _ansichten;
    /// <summary>
    /// Zero or less means the row has no fixed width. For example, 0 with a Bandbreite of 60 gives
    /// 100, and 0 with 250 gives 250, while 300 always gives 300.
    /// </summary>
    private readonly double _festeBreite;

    public KachelgruppeViewModel(string titel, double festeBreite, AnsichtenViewModel ansichten)
    {
        Titel = titel;
        _festeBreite = festeBreite;
        // Only the view's current Bandbreite is read from this reference.
        _ansichten = ansichten;
    }

    public string Titel { get; }

    public ObservableCollection<KachelViewModel> Kacheln { get; } = [];

    /// <summary>Die feste Breite der Reihe, sonst die Bandbreite der Ansicht, mindestens 100.</summary>
    public double Breite => _festeBreite > 0 ? _festeBreite : Math.Max(_ansichten.Bandbreite, 100);

    /// <summary>Meldet die Breite neu, wenn sich die Bandbreite der Ansicht geaendert hat.</summary>
    public void BandbreiteGeaendert() => Raise(nameof(Breite));
}

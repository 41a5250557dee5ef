using System;
using System.Collections.ObjectModel;
using System.Linq;
using FlightHelper.Core.Model;

namespace FlightHelper.App.ViewModels;

/// <summary>
/// Eine Spalte in gemischter Breite mit zwei Anzeigemethoden,
/// entweder mit fixierter physikalischer Breite oder ein Teil der verfügbaren Fensterbreite.
/// </summary>
public sealed class KachelgruppeViewModel: ObservableObject
{
    public string Titel { get; }
    public double Breite
    {
        get => _festeBreite > 0
            ? _festeBreite
            : Math.Max(_ansichten.Bandbreite, 100);
    }
    
    public ObservableCollection<KachelViewModel> Kacheln { get; } = [];
    
    private readonly AnsichtenViewModel _ansichten;
    private readonly double _festeBreite;

    public KachelgruppeViewModel(string titel, double festeBreite, AnsichtenViewModel ansichten)
    {
        Titel = titel;
        _festeBreite = festeBreite;
        _ansichten = ansichten;
    }
    
    public void BandbreiteGeaendert() => Raise(nameof(Breite));
}

using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using FlightHelper.Core.Ansichten;
using FlightHelper.Core.Flight;

namespace FlightHelper.App.ViewModels;

/// <summary>Eine Kachel des Armaturenbretts.</summary>
public sealed class KachelViewModel : ObservableObject
{
    private readonly MainViewModel _haupt;
    private readonly AnsichtenViewModel _ansichten;
    private readonly Kachelquelle _quelle;

    /// <summary>Der Inhalt kommt von der Hauptseite.</summary>
    public KachelViewModel(Kachelart art, MainViewModel haupt, AnsichtenViewModel ansichten)
    {
        Art = art;
        _haupt = haupt;
        _ansichten = ansichten;
        _quelle = Kachelquellen.Alle[art];

        AusblendenCommand = new RelayCommand(() => _ansichten.Ausblenden(art));
    }

    public Kachelart Art { get; }

    /// <summary>Was auf der Kachel steht.</summary>
    public string Beschriftung => Kachelliste.Info(Art).Klartext;

    /// <summary>Wozu sie da ist.</summary>
    public string Zweck => Kachelliste.Info(Art).Zweck;

    /// <summary>Wie breit die Kachel ist.</summary>
    public double Breite => Kachelliste.Info(Art).Breite;

    /// <summary>Ob sie sich verschieben laesst.</summary>
    public bool Ziehbar => Kachelliste.Info(Art).Ziehbar;
    public bool Oben => Kachelliste.Info(Art).Oben;

    /// <summary>Die Zahl selbst.</summary>
    public string Wert => _quelle.Wert(_haupt);

    /// <summary>Was die Zahl bedeutet — im Kompaktmodus leer.</summary>
    public string Hinweis => _ansichten.Kompakt ? string.Empty : _quelle.Hinweis?.Invoke(_haupt) ?? string.Empty;
    public Brush? Farbe => _quelle.Farbe?.Invoke(_haupt);

    /// <summary>Ob der Wert umgebrochen werden darf — nur der Funkspruch.</summary>
    public bool Umbruch => _quelle.Umbruch;

    /// <summary>Etwas weniger gross als die anderen Zahlen.</summary>
    public bool Klein => _quelle.Klein;

    /// <summary>Gerätezahlen der Funk- und Landehilfekachel — sonst nichts.</summary>
    public ICommand? Befehl => _quelle.Befehl?.Invoke(_haupt);
    public string BefehlText => _quelle.BefehlText;
    public string BefehlTipp => _quelle.BefehlTipp;

    public IReadOnlyList<TrimmzeileViewModel> Trimmzeilen => _haupt.Trimmzeilen;
    public AnflugViewModel Anflug => _haupt.Anflug;
    public Core.Nav.Windbild Windbild => _haupt.Windbild;
    public Triebwerksbild Triebwerksbild => _haupt.Triebwerksbild;
    public Kraftstoffbild Kraftstoffbild => _haupt.Kraftstoffbild;
    public Klappenbild Klappenbild => _haupt.Klappenbild;
    public IReadOnlyList<Lampe> Lampen => _haupt.Lampen;

    public MainViewModel Haupt => _haupt;
    /// <summary>Ob die Kacheln gerade angeordnet werden.</summary>
    public bool Anordnen => _ansichten.Anordnen;

    public RelayCommand AusblendenCommand { get; }

    public void Auffrischen()
    {
        Raise(nameof(Wert));
        Raise(nameof(Hinweis));
        Raise(nameof(Farbe));
        Raise(nameof(Windbild));
        Raise(nameof(Triebwerksbild));
        Raise(nameof(Kraftstoffbild));
        Raise(nameof(Klappenbild));
        Raise(nameof(Lampen));
    }

    public void ModusGeaendert()
    {
        Raise(nameof(Anordnen));
        Raise(nameof(Hinweis));
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FlightHelper.App.Settings;
using FlightHelper.Core.Ansichten;
using FlightHelper.Core.Model;

namespace FlightHelper.App.ViewModels;

/// <summary>
/// Die Ansichten zum Zuschneiden der Oberfläche.
///
/// Eine Ansicht ist eine Auswahl von Kacheln plus ihre Reihenfolge. Die Gruppen ordnet die
/// gewählte <see cref="Kachelordnung"/> zu.
///
/// Die Ansicht ist die veränderliche Seite. Sie hält die Auswahl, den aktiven Namen, die
/// Anordnung, die Kompaktschreibweise und die Schriftweite, und sie wechselt die Ansicht mit der
/// Flugphase, wenn das gewünscht ist. Die Gruppen beschreibt <see cref="Kachelordnung"/>, und die
/// Sicht zeichnet sie lediglich.
/// </summary>
public sealed class AnsichtenViewModel : ObservableObject
{
    private readonly MainViewModel _haupt;
    private readonly AppSettings _einstellungen;
    private readonly Ansichtenverwaltung _verwaltung;
    private bool _auffrischenGeplant;
    private bool _anordnen;
    private double _bandbreite = BasisBandbreite;

    /// <summary>Die anfängliche Bandbreite des Dashboards in Punkt.</summary>
    private const double BasisBandbreite = 900;

    public AnsichtenViewModel(MainViewModel haupt, AppSettings einstellungen)
    {
        _haupt = haupt;
        _einstellungen = einstellungen;

        var einstellung = einstellungen.Ansichten;
        _verwaltung = new Ansichtenverwaltung(
            einstellung.Liste.Count > 0 ? einstellung.Liste : null,
            einstellung.BekannteKacheln,
            einstellung.Aktive,
            einstellung.FolgtFlugphase);

        foreach (var ansicht in _verwaltung.Alle)
        {
            Namen.Add(ansicht.Name);
        }

        UebersichtskarteAusblendenCommand = new RelayCommand(() => Ausblenden(Kachelart.Uebersichtskarte));
        KurskarteAusblendenCommand = new RelayCommand(() => Ausblenden(Kachelart.Kurskarte));
        StreckenkarteAusblendenCommand = new RelayCommand(() => Ausblenden(Kachelart.Streckenkarte));

        Neuaufbau();

        // Die Kacheln zeigen Folgewerte, also bekommen sie zu jeder Änderung des Flugs einen
        // Anstoss, den AuffrischenAnstossen bündelt.
        _haupt.PropertyChanged += (_, _) => AuffrischenAnstossen();
    }

    // ------------------------------------------------------------------ Werkzeugkasten

    /// <summary>
    /// Die Kachelgruppen der aktiven Ansicht nach der gewählten Anordnung, je eine mit ihren
    /// Kacheln.
    /// </summary>
    public ObservableCollection<KachelgruppeViewModel> Gruppen { get; } = [];

    /// <summary>
    /// Die Bandbreite des Dashboards in Punkt. Ändert sie sich um wenigstens einen Punkt, werden
    /// die Gruppen benachrichtigt.
    /// </summary>
    public double Bandbreite { get => _bandbreite; set { if (Math.Abs(_bandbreite - value) < 1) return; _bandbreite = value; foreach (var gruppe in Gruppen) gruppe.BandbreiteGeaendert(); } }

    /// <summary>Die Anordnung der Ablagen.</summary>
    public Anordnung Anordnung
    {
        get => _einstellungen.Ansichten.Anordnung;
        set
        {
            if (_einstellungen.Ansichten.Anordnung == value) return;
            _einstellungen.Ansichten.Anordnung = value;
            SettingsStore.Save(_einstellungen);
            Neuaufbau();
            Raise(nameof(Anordnung));
            Raise(nameof(AnordnungName));
        }
    }

    /// <summary>Die angebotenen Anordnungen (wie <see cref="Kachelordnung.Alle"/> benamt).</summary>
    public IReadOnlyList<string> Anordnungen { get; } = Kachelordnung.Alle.Select(a => a.Name).ToList();

    public string AnordnungName
    {
        get => Kachelordnung.Alle.First(a => a.Anordnung == Anordnung).Name;
        set { var gefunden = Kachelordnung.Alle.FirstOrDefault(a => a.Name == value); if (gefunden.Name != null) Anordnung = gefunden.Anordnung; }
    }

    /// <summary>Die Landekarten-Kachel im Landeblock (siehe Kachelliste.Landeblock).</summary>
    public ObservableCollection<KachelViewModel> Landekarte { get; } = [];

    /// <summary>Die Landewerte-Kacheln im Landeblock (siehe Kachelliste.Landeblock).</summary>
    public ObservableCollection<KachelViewModel> Landewerte { get; } = [];

    /// <summary>Ob der Landeblock eine Kachel zeigt, sonst bleibt der Bereich leer.</summary>
    public bool ZeigtLandeblock => Landekarte.Count > 0 || Landewerte.Count > 0;

    /// <summary>Die Namen der gespeicherten Ansichten, für die Auswahl.</summary>
    public ObservableCollection<string> Namen { get; } = [];

    public IReadOnlyList<Ansicht> AlleAnsichten => _verwaltung.Alle;

    public Ansicht Aktive => _verwaltung.Aktive;

    /// <summary>
    /// Die aktive Ansicht per Namen wählen.
    /// </summary>
    public string AktiverName
    {
        get => _verwaltung.Aktive.Name;
        set { if (value == null || !_verwaltung.Waehlen(value)) return; Neuaufbau(); Raise(nameof(AktiverName)); Merken(); }
    }

    /// <summary>
    /// Ob die aktive Ansicht mit der Flugphase wechseln soll.
    /// </summary>
    public bool FolgtFlugphase
    {
        get => _verwaltung.FolgtFlugphase;
        set { if (_verwaltung.FolgtFlugphase == value) return; _verwaltung.FolgtFlugphase = value; Raise(nameof(FolgtFlugphase)); Merken(); }
    }

    /// <summary>
    /// Ob der Anordnen-Modus aktiv ist. Jede Kachel wird über den Wechsel benachrichtigt.
    /// </summary>
    public bool Anordnen
    {
        get => _anordnen;
        set { if (!Set(ref _anordnen, value)) return; foreach (var k in AlleKacheln()) k.ModusGeaendert(); }
    }

    /// <summary>Die Folgewerte der Kacheln in Kompaktschreibweise.</summary>
    public bool Kompakt
    {
        get => _einstellungen.Ansichten.Kompakt;
        set { if (_einstellungen.Ansichten.Kompakt == value) return; _einstellungen.Ansichten.Kompakt = value; Raise(nameof(Kompakt)); foreach (var k in AlleKacheln()) k.ModusGeaendert(); Merken(); }
    }

    /// <summary>
    /// Der Faktor der Schriftgröße der Kacheln, auf zwei Hundertstel gerundet und zwischen 0,8
    /// und 1,6 begrenzt.
    /// </summary>
    public double Schriftgroesse
    {
        get => _einstellungen.Ansichten.Schriftgroesse;
        set
        {
            var gerundet = Math.Round(Math.Clamp(value, 0.8, 1.6), 2);
            if (Math.Abs(_einstellungen.Ansichten.Schriftgroesse - gerundet) < 0.001) return;
            _einstellungen.Ansichten.Schriftgroesse = gerundet;
            Raise(nameof(Schriftgroesse));
            Merken();
        }
    }

    // ------------------------------------------------------------------ Kartenbereich

    /// <summary>
    /// Welche Karten die aktive Ansicht zeigt. Ausgeblendet werden sie über die
    /// Ausblenden-Befehle unten.
    /// </summary>
    public bool ZeigtUebersichtskarte => Aktive.ZeigtAn(Kachelart.Uebersichtskarte);

    public bool ZeigtKurskarte => Aktive.ZeigtAn(Kachelart.Kurskarte);

    public bool ZeigtStreckenkarte => Aktive.ZeigtAn(Kachelart.Streckenkarte);

    /// <summary>
    /// Ob wenigstens eine Karte eingeblendet ist.
    /// </summary>
    public bool ZeigtKarten => ZeigtUebersichtskarte || ZeigtKurskarte || ZeigtStreckenkarte;

    public RelayCommand UebersichtskarteAusblendenCommand { get; }

    public RelayCommand KurskarteAusblendenCommand { get; }

    public RelayCommand StreckenkarteAusblendenCommand { get; }

    // ------------------------------------------------------------------ Navigationsbereich

    /// <summary>
    /// Die Kacheln des Navigationsbereichs nach der aktiven Ansicht, ohne die Karten und ohne die
    /// Kacheln des Landeblocks.
    /// </summary>
    public ObservableCollection<KachelViewModel> Navigation { get; } = [];

    /// <summary>
    /// Ob der Navigationsbereich etwas zu zeigen hat: Kacheln, Karten oder den Landeblock.
    /// </summary>
    public bool ZeigtNavigationsbereich => Navigation.Count > 0 || ZeigtKarten || ZeigtLandeblock;

    // ------------------------------------------------------------------ Flugphase

    /// <summary>
    /// Die Flugphase hat gewechselt. Wählt die Verwaltung daraufhin eine andere Ansicht, wird
    /// neu aufgebaut und gespeichert.
    /// </summary>
    public void OnPhaseChanged(FlightPhase phase)
    {
        if (_verwaltung.PhaseGewechselt(phase)) { Neuaufbau(); Raise(nameof(AktiverName)); Merken(); }
    }

    // ------------------------------------------------------------------ Kacheln

    public bool ZeigtAn(Kachelart art) => Aktive.ZeigtAn(art);

    public void Umschalten(Kachelart art, bool sichtbar)
    {
        if (Aktive.ZeigtAn(art) == sichtbar) return;
        Aktive.Umschalten(art, sichtbar);
        _verwaltung.AenderungMerken();
        Neuaufbau();
        Merken();
    }

    /// <summary>[Kachel ausblenden] aus dem Befehlsmenü der Kachel.</summary>
    public void Ausblenden(Kachelart art) => Umschalten(art, false);

    public void Verschieben(Kachelart art, Kachelart ziel, bool dahinter)
    {
        if (!Aktive.Verschieben(art, ziel, dahinter)) return;
        _verwaltung.AenderungMerken();
        Neuaufbau();
        Merken();
    }

    // ------------------------------------------------------------------ Verwaltung

    /// <summary>
    /// Eine neue Ansicht aus der aktiven anlegen. False bei ungültigem oder vergebenem Namen,
    /// dann bleibt alles wie es war.
    /// </summary>
    public bool AlsNeueAnsicht(string name)
    {
        if (_verwaltung.Anlegen(name, Aktive) == null) return false;
        NamenAuffrischen();
        Neuaufbau();
        Raise(nameof(AktiverName));
        Merken();
        return true;
    }

    public bool Loeschen(string name)
    {
        if (!_verwaltung.Loeschen(name)) return false;
        NamenAuffrischen();
        Neuaufbau();
        Raise(nameof(AktiverName));
        Merken();
        return true;
    }

    /// <summary>Eine eingebaute Ansicht auf ihren Standard zurücksetzen.</summary>
    public bool Zuruecksetzen(string name)
    {
        if (!_verwaltung.Zuruecksetzen(name)) return false;
        Neuaufbau();
        Merken();
        return true;
    }

    /// <summary>
    /// Die Ansichten, die aktive Ansicht und die bekannten Kacheln in der Einstellungsdatei
    /// ablegen.
    /// </summary>
    public void Merken()
    {
        var einstellung = _einstellungen.Ansichten;
        einstellung.Liste = [.. _verwaltung.Alle];
        einstellung.Aktive = _verwaltung.Aktive.Name;
        einstellung.FolgtFlugphase = _verwaltung.FolgtFlugphase;
        einstellung.BekannteKacheln = [.. _verwaltung.BekannteKacheln];
        SettingsStore.Save(_einstellungen);
    }

    // ------------------------------------------------------------------ intern

    private IEnumerable<KachelViewModel> AlleKacheln() =>
        Gruppen.SelectMany(g => g.Kacheln).Concat(Navigation).Concat(Landekarte).Concat(Landewerte);

    private void NamenAuffrischen()
    {
        Namen.Clear();
        foreach (var ansicht in _verwaltung.Alle) Namen.Add(ansicht.Name);
    }

    private void Neuaufbau()
    {
        Gruppen.Clear();
        foreach (var gruppe in Kachelordnung.Gruppen(Anordnung, Aktive.Sichtbar))
        {
            var ablage = new KachelgruppeViewModel(gruppe.Titel, gruppe.Breite, this);
            foreach (var art in gruppe.Kacheln) ablage.Kacheln.Add(new KachelViewModel(art, _haupt, this));
            Gruppen.Add(ablage);
        }
        Fuellen(Navigation, Kachelbereich.Navigation);
        Landeblock();
        Raise(nameof(Aktive));
        // ZeigtLandeblock hängt an den Sammlungen des Landeblocks und meldet sich nicht von
        // selbst, daher gesondert.
        Raise(nameof(ZeigtLandeblock));
        // Die Kartenstapel lesen diese Werte; ändert sich die Ansicht, ändert sich auch ihre
        // Einblendung.
        Raise(nameof(ZeigtUebersichtskarte));
        Raise(nameof(ZeigtKurskarte));
        Raise(nameof(ZeigtStreckenkarte));
        Raise(nameof(ZeigtKarten));
        Raise(nameof(ZeigtNavigationsbereich));
    }

    private void Fuellen(ObservableCollection<KachelViewModel> ziel, Kachelbereich bereich)
    {
        ziel.Clear();
        foreach (var art in Aktive.ImBereich(bereich))
        {
            // Die Karten und die Kacheln des Landeblocks werden gesondert gezeigt (siehe
            // Landeblock).
            if (Kachelquellen.IstKarte(art) || Kachelliste.ImLandeblock(art)) continue;
            ziel.Add(new KachelViewModel(art, _haupt, this));
        }
    }

    /// <summary>Die Landekarte und die Landewerte im Landeblock.</summary>
    private void Landeblock()
    {
        Landekarte.Clear();
        Landewerte.Clear();
        foreach (var art in Kachelliste.Landeblock)
        {
            if (!Aktive.ZeigtAn(art)) continue;
            var kachel = new KachelViewModel(art, _haupt, this);
            if (art == Kachelart.Anflugkarte) Landekarte.Add(kachel); else Landewerte.Add(kachel);
        }
    }

    /// <summary>
    /// Die Folgewerte der Kacheln werden bei jeder Änderung des Flugs neu berechnet. Damit das
    /// nicht je Änderung geschieht, wird ein einziges Auffrischen aller Kacheln mit
    /// Hintergrund-Priorität geplant, solange noch keines aussteht.
    /// </summary>
    private void AuffrischenAnstossen()
    {
        if (_auffrischenGeplant) return;
        _auffrischenGeplant = true;
        var dispatcher = System.Windows.Application.Current?.Dispatcher;
        if (dispatcher == null) { _auffrischenGeplant = false; return; }

        dispatcher.BeginInvoke(() =>
        {
            _auffrischenGeplant = false;
            foreach (var kachel in AlleKacheln()) kachel.Auffrischen();
        }, System.Windows.Threading.DispatcherPriority.Background);
    }
}

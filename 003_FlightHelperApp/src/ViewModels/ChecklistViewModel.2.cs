using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FlightHelper.App.Settings;
using FlightHelper.Core.Checklists;
using FlightHelper.Core.Flight;
using FlightHelper.Core.Model;

namespace FlightHelper.App.ViewModels;

/// <summary>
/// Hält die FlightHelper-Checkliste dieses Flugzeugs, aufgeteilt in
/// einzelne Listen. Abgehakt wird von Hand.
/// </summary>
public sealed class ChecklistViewModel : ObservableObject
{
    private readonly ChecklistRepository _repository = new();
    private readonly ItemHelpRepository _help = new();

    private Checklist? _checklist;
    private ChecklistList? _currentList;
    private string _lastTitle = string.Empty;
    private Flugzeugart _lastArt = Flugzeugart.Unbekannt;
    private FlightPhase _lastPhase;
    private bool _followPhase = App.Settings.FollowFlightPhase;
    private ChecklistItemViewModel? _selectedItem;

    /// <summary>Punkte der gerade gezeigten Tabelle.</summary>
    public ObservableCollection<ChecklistItemViewModel> Items { get; } = [];

    /// <summary>
    /// Namen der Tabellen für die Auswahl darüber, ohne die Notverfahren.
    /// </summary>
    public ObservableCollection<string> ListNames { get; } = [];

    public ChecklistViewModel()
    {
        _repository.Load();
        _help.Load();

        NextListCommand = new RelayCommand(() => Step(1));
        PreviousListCommand = new RelayCommand(() => Step(-1));
        ResetCommand = new RelayCommand(ResetTicks);
        NotfallCommand = new RelayCommand(NotfallZeigen);
    }

    public RelayCommand NextListCommand { get; }
    public RelayCommand PreviousListCommand { get; }
    public RelayCommand ResetCommand { get; }

    /// <summary>Notverfahren zu diesem Flugzeug?</summary>
    public bool HatNotverfahren => _checklist?.AllLists.Any(l => l.IsEmergency) == true;
    public int NotverfahrenAnzahl => _checklist?.AllLists.Count(l => l.IsEmergency) ?? 0;

    /// <summary>Wird im Notverfahren angezeigt?</summary>
    public bool ImNotverfahren => _currentList?.IsEmergency == true;

    /// <summary>Zeigt das nächste Notverfahren.</summary>
    public RelayCommand NotfallCommand { get; }

    private void NotfallZeigen()
    {
        if (_checklist is null) return;

        var verfahren = _checklist.AllLists.Where(l => l.IsEmergency).ToList();
        if (verfahren.Count == 0) return;

        var naechst = verfahren[
            ((_currentList is null ? -1 : verfahren.FindIndex(l => ReferenceEquals(l, _currentList))) + 1)
            % verfahren.Count];

        FollowPhase = false;
        Show(naechst);
    }

    public string ListTitle => _currentList?.Name ?? "Keine Checkliste";
    
    
    public string SourceText
    {
        get
        {
            if (_checklist is null)
                return "Für dieses Flugzeug ist keine Checkliste vorhanden.";

            // Die Startarten, die keine eigene Liste haben, laufen ehrlich
            // als Allgemeine Liste – nicht als stehe die auf einer anderen.
            if (_checklist.IsGeneric)
                return _checklist.AircraftName
                       + " · allgemeine Liste für "
                       + Artbestimmung.Klartext(_lastArt)
                       + ", für dieses Muster gibt es keine eigene";

            return _checklist.Origin == ChecklistOrigin.NativeFromSim
                       ? _checklist.AircraftName + " · aus dem Simulator"
                       : _checklist.AircraftName + " · mitgeliefert";
        }
    }

    public string ProgressText
    {
        get
        {
            // Hinweise werden nicht mitgezählt – abhaken lassen sie sich nicht.
            int total = Items.Count(i => !i.IsNote);
            if (total == 0) return string.Empty;
            int done = Items.Count(i => i is { IsNote: false, IsDone: true });
            return $"{done} von {total}";
        }
    }

    /// <summary>
    /// Zeigt die Tabelle nach der Flugphase mit. Steht das ab, bleibt die
    /// Anzeige dort, wohin man sie gezogen hat, bis man es selbst wieder
    /// einschaltet.
    /// </summary>
    public bool FollowPhase
    {
        get => _followPhase;
        set
        {
            if (!Set(ref _followPhase, value)) return;
            App.Settings.FollowFlightPhase = value;
            if (value) SelectForPhase(_lastPhase, force: true);
        }
    }

    public void OnAircraftChanged(string simTitle)
        => OnAircraftChanged(simTitle, Flugzeugart.Unbekannt);

    public void OnAircraftChanged(string simTitle, Flugzeugart art)
    {
        if (simTitle == _lastTitle && art == _lastArt) return;
        _lastTitle = simTitle;
        _lastArt = art;
        _checklist = _repository.FindForAircraft(simTitle, art);
        // Namen und Inhalt auf einmal ausgetauscht.
        ListNames.Clear();
        if (_checklist is not null)
            foreach (var list in _checklist.AllLists.Where(l => !l.IsEmergency))
                ListNames.Add(list.Name);

        _currentList = null;
        Items.Clear();
        SelectedItem = null;

        Raise(nameof(SourceText));
        Raise(nameof(ListTitle));
        Raise(nameof(ProgressText));
        Raise(nameof(HatNotverfahren));
        Raise(nameof(NotverfahrenAnzahl));
        Raise(nameof(ImNotverfahren));

        SelectForPhase(_lastPhase, force: true);
    }

    public void OnPhaseChanged(FlightPhase phase)
    {
        if (phase == _lastPhase) return;
        _lastPhase = phase;
        if (FollowPhase) SelectForPhase(phase, force: false);
    }

    public void OnStateChanged(AircraftState state)
    {
        if (Items.Count == 0) return;

        // Die Musterspeeds einmal für alle Zeilen bestimmen.
        var musterspeeds = Musterspeedrechner.Bestimmen(state);

        // Ändert sich der Rat der gewählten Zeile, wird die Hilfe
        // nachgezogen.
        string? actionBefore = _selectedItem?.Action;
        foreach (var it in Items) it.Refresh(state, musterspeeds);
        Raise(nameof(ProgressText));

        if (_selectedItem is not null && _selectedItem.Action != actionBefore)
            Raise(nameof(HelpAction));
    }

    /// <summary>
    /// Zeigt die Tabelle mit diesem Namen; danach folgt die Anzeige nicht
    /// mehr der Flugphase.
    /// </summary>
    public void SelectListByName(string name)
    {
        var list = _checklist?.AllLists.FirstOrDefault(l => l.Name == name);
        if (list is null || ReferenceEquals(list, _currentList)) return;

        FollowPhase = false;
        Show(list);
    }

    private void SelectForPhase(FlightPhase phase, bool force)
    {
        if (_checklist is null) return;
        var match = PhaseListMatcher.Match(_checklist, phase);

        if (match is null)
        {
            // Keine passende Tabelle: einmal auf die erste stellen (sonst
            // stünde beim Umschalten der Leiste alter Text daneben), danach
            // liegt es nahe, die Anzeige bleiben zu lassen.
            if (force) Show(_checklist.AllLists.FirstOrDefault(l => !l.IsEmergency));
            return;
        }

        if (!force && ReferenceEquals(match, _currentList)) return;
        Show(match);
    }

    /// <summary>
    /// Zeigt eine Tabelle und wählt ihren ersten Punkt, der kein Hinweis ist.
    /// </summary>
    private void Show(ChecklistList? list)
    {
        _currentList = list;
        Items.Clear();
        if (list is not null)
            foreach (var it in list.Items)
                Items.Add(new ChecklistItemViewModel(it,
                    _help.Find(_lastTitle, it.Label, _lastArt)));

        SelectedItem = Items.FirstOrDefault(i => !i.IsNote);

        Raise(nameof(ListTitle));
        Raise(nameof(ProgressText));
        Raise(nameof(ImNotverfahren));
        RaiseSelectedListName();
    }

    private void RaiseSelectedListName()
    {
        Raise(nameof(SelectedListName));

        // Nach der Datenbindung noch einmal melden, damit die Auswahl
        // darüber den Namen der gezeigten Tabelle übernimmt.
        var dispatcher = System.Windows.Application.Current?.Dispatcher;
        dispatcher?.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.DataBind,
            new System.Action(() => Raise(nameof(SelectedListName))));
    }

    public string? SelectedListName
    {
        get => _currentList?.Name;
        set => SelectListByName(value!);
    }

    private void Step(int direction)
    {
        if (_checklist is null) return;
        var lists = _checklist.AllLists.Where(l => !l.IsEmergency).ToList();
        if (lists.Count == 0) return;

        int index = (_currentList is null ? -1 : lists.FindIndex(l => ReferenceEquals(l, _currentList)))
                    + direction;
        index = Math.Clamp(index, 0, lists.Count - 1);

        FollowPhase = false;   // von Hand gewählt: nicht mehr der Phase folgen
        Show(lists[index]);
    }

    public ChecklistItemViewModel? SelectedItem
    {
        get => _selectedItem;
        set
        {
            if (!Set(ref _selectedItem, value)) return;
            Raise(nameof(HelpTitle));
            Raise(nameof(HelpAction));
            Raise(nameof(HelpSections));
            Raise(nameof(HelpHint));
        }
    }

    public string HelpTitle => _selectedItem?.Label ?? string.Empty;
    public string HelpAction => _selectedItem?.Action ?? string.Empty;

    /// <summary>
    /// Abschnitte für den Erklärungsbereich. Welcher nichts zu sagen hat,
    /// wird nicht hingeschrieben.
    /// </summary>
    public IReadOnlyList<HelpSection> HelpSections
    {
        get
        {
            var help = _selectedItem?.Help;
            if (help is null) return [];

            return new[]
            {
                new HelpSection("SCHALTER IM COCKPIT",   help.SwitchName),
                new HelpSection("WO SITZT ER",          help.Location),
                new HelpSection("SO BEDIENST DU IHN",    help.Operation),
                new HelpSection("WARUM STEHT DAS AUF DER LISTE", help.Why)
            }.Where(s => s.Text.Length > 0).ToList();
        }
    }

    public string HelpHint =>
        _selectedItem is null
            ? "Klick auf einen Punkt in der Liste — hier steht dann, wie der Schalter heißt, wo er im Cockpit sitzt und wozu er gut ist."
            : _selectedItem.Help is null
                ? "Für diesen Punkt ist noch keine Erklärung hinterlegt."
                : string.Empty;

    /// <summary>
    /// Hakt den gewählten Punkt ab und springt zum nächsten noch offenen,
    /// notfalls wieder vom Anfang der Liste an.
    /// </summary>
    public void TickAndAdvance()
    {
        if (_selectedItem is null) return;
        _selectedItem.ManuallyChecked = true;
        Raise(nameof(ProgressText));

        int from = Items.IndexOf(_selectedItem) + 1;

        // Erst hinter dem gewählten Punkt suchen, dann von vorn.
        var naechster =
            Items.Skip(from).FirstOrDefault(i => i is not null && !i.IsNote && !i.IsDone)
            ?? Items.FirstOrDefault(i => i is not null && !i.IsNote && !i.IsDone);

        if (naechster is not null) SelectedItem = naechster;
    }

    /// <summary>
    /// Blättert von Hand zum nächsten oder vorigen Punkt der Liste, ohne
    /// etwas abzuhaken.
    /// </summary>
    public void StepItem(int direction)
    {
        var items = Items.Where(i => !i.IsNote).ToList();
        if (items.Count == 0) return;

        int index = (_selectedItem is null ? -1 : items.IndexOf(_selectedItem)) + direction;
        index = Math.Clamp(index, 0, items.Count - 1);
        SelectedItem = items[index];
    }

    /// <summary>
    /// Springt von Hand zur nächsten oder vorigen Liste.
    /// </summary>
    public void StepList(int direction) => Step(direction);

    public void ResetAll() => ResetTicks();

    private void ResetTicks()
    {
        foreach (var it in Items)
            it.ManuallyChecked = false;
        Raise(nameof(ProgressText));
    }
}

/// <summary>
/// Ein Abschnitt des Erklärungsbereichs mit Überschrift und Text.
/// </summary>
public sealed record HelpSection(string Heading, string Text);

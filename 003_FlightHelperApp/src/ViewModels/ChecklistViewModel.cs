/*
 * Shows one checklist at a time for the current aircraft and flight phase, and drives the help
 * panel for the selected item. OnAircraftChanged looks up the checklist for the sim title and
 * aircraft kind, fills ListNames and then opens a list through SelectForPhase. OnPhaseChanged
 * switches lists only while FollowPhase is on, and OnStateChanged refreshes the items shown. Every
 * path into a list goes through Show, which rebuilds the item view models, so ticks do not survive
 * a list change. Picking a list by hand, stepping through lists or opening an emergency list turns
 * phase following off and also saves that choice to the settings.
 */
using System.Windows;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using FlightHelper.App.Settings;
using FlightHelper.Core.Checklists;
using FlightHelper.Core.Flight;
using FlightHelper.Core.Model;
using FlightHelper.Core.Sprachen;

namespace FlightHelper.App.ViewModels;

public sealed record HelpSection(string Heading, string Text);

public sealed class ChecklistViewModel : ObservableObject
{
    /// <summary>
    /// Both repositories are loaded once in the constructor, before any lookup in OnAircraftChanged
    /// or Show uses them.
    /// </summary>
    private readonly ChecklistRepository _repository = new();
    private readonly ItemHelpRepository _help = new();

    private Checklist? _checklist;
    private ChecklistList? _currentList;
    private ChecklistItemViewModel? _selectedItem;
    /// <summary>
    /// _lastTitle and _lastArt let OnAircraftChanged ignore repeat calls. Show also passes them to
    /// the help lookup, so help text matches the aircraft shown.
    /// </summary>
    private string _lastTitle = string.Empty;
    private Flugzeugart _lastArt;
    /// <summary>
    /// The field initializer does not go through the FollowPhase setter, so building the view model
    /// neither selects a list nor writes the setting back.
    /// </summary>
    private bool _followPhase = App.Settings.FollowFlightPhase;
    /// <summary>
    /// The phase is kept even while following is off, so turning following back on or changing
    /// aircraft can jump to the list for the current phase.
    /// </summary>
    private FlightPhase _lastPhase;

    public ObservableCollection<ChecklistItemViewModel> Items { get; } = new();

    public ObservableCollection<string> ListNames { get; } = new();

    public ChecklistViewModel()
    {
        _repository.Load();
        _help.Load();

        NextListCommand = new RelayCommand(() => Step(+1));
        PreviousListCommand = new RelayCommand(() => Step(-1));
        ResetCommand = new RelayCommand(ResetTicks);
        NotfallCommand = new RelayCommand(NotfallZeigen);
    }

    public RelayCommand NextListCommand { get; }
    public RelayCommand PreviousListCommand { get; }
    public RelayCommand ResetCommand { get; }

    public RelayCommand NotfallCommand { get; }

    /// <summary>Nur wenn das Muster bzw. die Lackierung gerade eins mitbringt.
    /// Das ist die seltene Liste, und es soll nicht auf jedem Bildschirm ueber einer Sonderleiste stehen.</summary>
    public bool HatNotverfahren => _checklist?.AllLists.Any(l => l.IsEmergency) == true;
    /// <summary>
    /// Gives 0 when no checklist is loaded, because of the ?? fallback.
    /// </summary>
    public int NotverfahrenAnzahl => _checklist?.AllLists.Count(l => l.IsEmergency) ?? 0;

    /// <summary>Solange man im Notverfahren ist, zaehlt der Wechsel der Flugphase nicht -
    /// sonst waere die Liste sofort wieder weg.</summary>
    public bool ImNotverfahren => _currentList?.IsEmergency == true;

    /// <summary>
    /// Cycles through the emergency lists in their order: with three of them, a normal list gives
    /// index -1 and opens the first one; the second gives (1+1)%3 = 2; the third wraps around to
    /// the first. Following is switched off first, so the next phase change does not replace the
    /// emergency list.
    /// </summary>
    private void NotfallZeigen()
    {
        if (_checklist is null) return;
        var notfaelle = _checklist.AllLists.Where(l => l.IsEmergency).ToList();
        if (notfaelle.Count == 0) return;

        var index = _currentList is null ? -1 : notfaelle.FindIndex(l => l == _currentList);
        var naechste = notfaelle[(index + 1) % notfaelle.Count];

        FollowPhase = false;
        Show(naechste);
    }

    // ------------------------------------------------------------- Eigenschaften

    public string ListTitle => _currentList?.Name ?? Sprache.T("Keine Checkliste");

    /// <summary>
    /// There are three cases: no checklist, a generic list for the aircraft kind, or a list whose
    /// origin is either the simulator or one shipped with the app.
    /// </summary>
    public string SourceText =>
        _checklist is null
            ? Sprache.T("Für dieses Flugzeug ist keine Checkliste vorhanden.")
            : _checklist.IsGeneric
                ? Sprache.T("{0} · allgemeine Liste für {1}, für dieses Muster gibt es keine eigene",
                            _checklist.AircraftName, Artbestimmung.Klartext(_lastArt))
                : _checklist.Origin == ChecklistOrigin.Simulator
                    ? Sprache.T("{0} · aus dem Simulator", _checklist.AircraftName)
                    : Sprache.T("{0} · mitgeliefert", _checklist.AircraftName);

    public string ProgressText
    {
        get
        {
            // Notes are not counted. With 5 tasks and 2 of them done the text reads "2 von 5".
            // With no tasks, for example an empty list or only notes, the text stays empty.
            var gesamt = Items.Count(i => !i.IsNote);
            if (gesamt == 0) return string.Empty;

            var geprueft = Items.Count(i => i is not null && !i.IsNote && i.IsDone);
            return Sprache.T("{0} von {1}", geprueft, gesamt);
        }
    }

    // --------------------------------------------------------- Flugphase folgen

    /// <summary>Springt die Liste beim Phasenwechsel selbst zur passenden Checkliste.</summary>
    public bool FollowPhase
    {
        get => _followPhase;
        set
        {
            // When the value is unchanged, nothing is saved and no list is reselected.
            if (!Set(ref _followPhase, value)) return;
            App.Settings.FollowFlightPhase = value;

            // Wer die Folge wieder einschaltet, erwartet, dass es gleich von vorn passt.
            if (value) SelectForPhase(_lastPhase, force: true);
        }
    }

    /// <summary>Das Flugzeug wurde gewechselt - seine Liste wird aufgeschlagen.</summary>
    public void OnAircraftChanged(string simTitle)
        => OnAircraftChanged(simTitle, Flugzeugart.Kolben);

    /// <summary>Seit der Art muss ein Segler nicht mehr auf der Liste eines Hubschraubers landen.</summary>
    public void OnAircraftChanged(string simTitle, Flugzeugart art)
    {
        // A repeat call for the same title and kind leaves the open list and its ticks alone. The
        // same title with a different kind loads again.
        if (simTitle == _lastTitle && art == _lastArt) return;
        _lastTitle = simTitle;
        _lastArt = art;

        // This can be null. The properties below and SelectForPhase all handle the no-checklist
        // case.
        _checklist = _repository.FindForAircraft(simTitle, art);
        ListNames.Clear();
        if (_checklist is not null)
            foreach (var list in _checklist.AllLists.Where(l => !l.IsEmergency))
                ListNames.Add(list.Name);
        // Clearing the current list first means the forced selection below always builds a fresh
        // list for the new aircraft; without a checklist no item, and no help, stays selected.
        _currentList = null;
        Items.Clear();
        SelectedItem = null;

        Raise(nameof(SourceText));
        Raise(nameof(ListTitle));
        Raise(nameof(ProgressText));
        Raise(nameof(HatNotverfahren));
        Raise(nameof(NotverfahrenAnzahl));
        Raise(nameof(ImNotverfahren));

        // force makes sure a list opens even when no list matches the phase. In that case the
        // first normal list is shown.
        SelectForPhase(_lastPhase, force: true);
    }

    public void OnPhaseChanged(FlightPhase phase)
    {
        if (phase == _lastPhase) return;
        _lastPhase = phase;

        // The phase has already been recorded above, so it counts later even when following is off
        // now.
        if (FollowPhase)
            SelectForPhase(phase, force: false);
    }

    public void OnStateChanged(AircraftState state)
    {
        // With no items shown, the speeds are not worked out at all.
        if (Items.Count == 0) return;

        // The speeds are worked out once for each state and shared by every item's Refresh.
        var speeds = Musterspeedrechner.Bestimmen(state);

        // The action text of the selected item is saved before the refresh. HelpAction is raised
        // only if the refresh really changed it.
        var vorher = _selectedItem?.Action;
        foreach (var item in Items)
            item.Refresh(state, speeds);

        Raise(nameof(ProgressText));
        if (_selectedItem is not null && _selectedItem.Action != vorher)
            Raise(nameof(HelpAction));
    }

    // --------------------------------------------------------- Listen durchsuchen

    public void SelectListByName(string name)
    {
        // This search includes emergency lists, unlike ListNames. An unknown name or the list
        // already open does nothing, so following stays on.
        var list = _checklist?.AllLists.FirstOrDefault(l => l.Name == name);
        if (list is null || list == _currentList) return;

        FollowPhase = false;
        Show(list);
    }

    private void SelectForPhase(FlightPhase phase, bool force)
    {
        if (_checklist is null) return;

        // When the checklist has nothing for the phase, a normal update keeps the current list.
        var wanted = PhaseListMatcher.Match(_checklist, phase);
        if (wanted is null)
        {
            // Nichts fuer die Phase hinterlegt - erzwungen wird dann die erste normale Liste gezeigt.
            if (force)
                Show(_checklist.AllLists.FirstOrDefault(l => !l.IsEmergency));
            return;
        }

        // A normal phase update does not rebuild the list already open, so its ticks are kept. A
        // forced call always rebuilds it.
        if (!force && wanted == _currentList) return;
        Show(wanted);
    }

    /// <summary>
    /// Fresh item view models are created each time, so any tick from before is lost. Each item's
    /// help is found by aircraft title, item label and kind.
    /// </summary>
    private void Show(ChecklistList? list)
    {
        _currentList = list;
        Items.Clear();

        if (list is not null)
        {
            foreach (var item in list.Items)
                Items.Add(new ChecklistItemViewModel(item, _help.Find(_lastTitle, item.Label, _lastArt)));
        }

        // Die erste Stelle ist oft ein Hinweis - auf einer Pruefliste geht es los, wo man tatsaechlich arbeitet.
        SelectedItem = Items.FirstOrDefault(i => !i.IsNote);

        // Der Kasten mit den Listennamen bekommt die gewaehlte Liste auch im naechsten
        // Dispatcher-Takt noch einmal gemeldet, sobald er neu gebunden ist.
        Raise(nameof(ListTitle));
        Raise(nameof(ProgressText));
        Raise(nameof(ImNotverfahren));

        // This runs last, after the items and selection are set, so the box sees the finished
        // list.
        RaiseSelectedListName();
    }

    /// <summary>Meldet den Namen der gewaehlten Liste sofort und noch einmal beim Binden.</summary>
    private void RaiseSelectedListName()
    {
        Raise(nameof(SelectedListName));
        // Without an application dispatcher only the immediate notice is sent.
        var dispatcher = Application.Current?.Dispatcher;
        if (dispatcher is null) return;
        // The second notice runs at DataBind priority, after the box has rebound to the new
        // ListNames.
        dispatcher.BeginInvoke(() => Raise(nameof(SelectedListName)), DispatcherPriority.DataBind);
    }

    /// <summary>Fuer den Kasten. Sein Schreiben waehlt immer die Liste zur Phase ab - gemacht wird nur,
    /// was wirklich anders sein soll, sonst landet es bei jeder Phase bei den Vorfluglisten.</summary>
    public string? SelectedListName
    {
        get => _currentList?.Name;
        // Writing the name it already shows is ignored by SelectListByName, so a box that echoes
        // its selection does not turn off following.
        set => SelectListByName(value!);
    }

    private void Step(int direction)
    {
        if (_checklist is null) return;
        // Stepping covers only normal lists. If an emergency list is open, FindIndex gives -1, so
        // both directions lead to the first normal list.
        var lists = _checklist.AllLists.Where(l => !l.IsEmergency).ToList();
        if (lists.Count == 0) return;

        var current = _currentList is null ? -1 : lists.FindIndex(l => l == _currentList);
        // Clamped, with no wrap: with 4 lists, stepping forward from index 3 gives Clamp(4,0,3) =
        // 3. With no list open, Clamp(0,0,3) = 0.
        var target = Math.Clamp(current + direction, 0, lists.Count - 1);

        FollowPhase = false;
        Show(lists[target]);
    }

    // --------------------------------------------------------------- Hilfe-Fenster

    public ChecklistItemViewModel? SelectedItem
    {
        get => _selectedItem;
        set
        {
            // The four help properties depend only on the selected item, so they are raised only
            // when it really changes.
            if (!Set(ref _selectedItem, value)) return;
            Raise(nameof(HelpTitle));
            Raise(nameof(HelpAction));
            Raise(nameof(HelpSections));
            Raise(nameof(HelpHint));
        }
    }

    public string HelpTitle => _selectedItem?.Label ?? string.Empty;
    public string HelpAction => _selectedItem?.Action ?? string.Empty;

    /// <summary>Die vier Abschnitte, wie sie im Hilfe-Fenster angezeigt werden.
    /// Leer, solange zum ausgewaehlten Punkt nichts hinterlegt ist.</summary>
    public IReadOnlyList<HelpSection> HelpSections
    {
        get
        {
            var help = _selectedItem?.Help;
            // There is no help entry, so the panel shows HelpHint instead.
            if (help is null) return Array.Empty<HelpSection>();

            return new[]
            {
                new HelpSection(Sprache.T("SCHALTER IM COCKPIT"), help.SwitchName),
                new HelpSection(Sprache.T("WO SITZT ER"), help.Location),
                new HelpSection(Sprache.T("SO BEDIENST DU IHN"), help.Operation),
                new HelpSection(Sprache.T("WARUM STEHT DAS AUF DER LISTE"), help.Why),
            }.Where(s => s.Text.Length > 0).ToList();
        }
    }

    /// <summary>
    /// The text tells two cases apart: no item selected, or an item with no help entry. It is empty
    /// once help exists.
    /// </summary>
    public string HelpHint => _selectedItem is null
        ? Sprache.T("Klick auf einen Punkt in der Liste — hier steht dann, wie der Schalter heißt, wo er im Cockpit sitzt und wozu er gut ist.")
        : _selectedItem.Help is null
            ? Sprache.T("Für diesen Punkt ist noch keine Erklärung hinterlegt.")
            : string.Empty;

    /// <summary>"Gemacht": Punkt als erledigt markieren und zum naechsten springen.</summary>
    public void TickAndAdvance()
    {
        if (_selectedItem is null) return;

        // The item is marked done by hand. The search then takes the first open task after it, and
        // if there is none, wraps around to the first open task from the top. If every task is
        // done, the selection stays where it is.
        _selectedItem.ManuallyChecked = true;
        Raise(nameof(ProgressText));

        var current = Items.IndexOf(_selectedItem);
        var next = Items.Skip(current + 1).FirstOrDefault(i => i is not null && !i.IsNote && !i.IsDone)
                   ?? Items.FirstOrDefault(i => i is not null && !i.IsNote && !i.IsDone);
        if (next is not null)
            SelectedItem = next;
    }

    /// <summary>Einen Punkt vor oder zurueck.</summary>
    public void StepItem(int direction)
    {
        // Notes are skipped. With no selection, -1 plus the direction is clamped, so either
        // direction selects the first task.
        var tasks = Items.Where(i => !i.IsNote).ToList();
        if (tasks.Count == 0) return;
        var current = _selectedItem is null ? -1 : tasks.IndexOf(_selectedItem);
        SelectedItem = tasks[Math.Clamp(current + direction, 0, tasks.Count - 1)];
    }

    /// <summary>Eine Liste vor oder zurueck.</summary>
    public void StepList(int direction) => Step(direction);

    /// <summary>Nimmt alle Haken der aktuellen Liste zurueck.</summary>
    public void ResetAll() => ResetTicks();

    private void ResetTicks()
    {
        // Only the manual ticks are cleared, on every item including notes.
        foreach (var item in Items) item.ManuallyChecked = false;
        Raise(nameof(ProgressText));
    }
}

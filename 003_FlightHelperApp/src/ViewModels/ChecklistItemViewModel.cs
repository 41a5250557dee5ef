using FlightHelper.Core.Checklists;
using FlightHelper.Core.Flight;
using FlightHelper.Core.Model;

namespace FlightHelper.App.ViewModels;

/// <summary>
/// Ein Eintrag einer Checkliste.
///
/// Der Eintrag gilt als erledigt, wenn er von Hand abgehakt ist oder die automatische Prüfung
/// mit den aktuellen Flugdaten bestanden hat.
/// </summary>
public sealed class ChecklistItemViewModel : ObservableObject
{
    private ChecklistItem _item;
    private bool _manuallyChecked;
    private AutoCheckResult _autoState;
    private string _action;

    public ChecklistItemViewModel(ChecklistItem item, ItemHelp help = null)
    {
        _item = item;
        Label = _item.Label;
        IsNote = _item.IsNote;
        _action = Platzhalter.Einsetzen(_item.Action, null);
        Help = help;
    }

    public string Label { get; }

    public bool IsNote { get; }

    /// <summary>
    /// Die Hilfe zum Eintrag, sofern es eine gibt.
    /// </summary>
    public ItemHelp Help { get; }

    /// <summary>
    /// Die Anleitung des Eintrags, mit den Platzhaltern schon eingesetzt.
    /// </summary>
    public string Action
    {
        get => _action;
        private set => Set(ref _action, value);
    }

    /// <summary>
    /// Ob der Eintrag von Hand abgehakt ist.
    /// </summary>
    public bool ManuallyChecked
    {
        get => _manuallyChecked;
        set { if (Set(ref _manuallyChecked, value)) Raise(nameof(IsDone)); }
    }

    /// <summary>Die Auswertung der Prüfung mit den aktuellen Flugdaten.</summary>
    public AutoCheckResult AutoState
    {
        get => _autoState;
        private set { if (!Set(ref _autoState, value)) return; Raise(nameof(IsDone)); Raise(nameof(IsAutoChecked)); }
    }

    /// <summary>
    /// Ob der Eintrag erledigt ist, von Hand oder durch die Prüfung.
    /// </summary>
    public bool IsDone => _manuallyChecked || _autoState == AutoCheckResult.Satisfied;

    /// <summary>
    /// Ob die Prüfung den Eintrag bestanden hat.
    /// </summary>
    public bool IsAutoChecked => _autoState == AutoCheckResult.Satisfied;

    public bool IsOpenAndCheckable => _autoState == AutoCheckResult.NotSatisfied && !_manuallyChecked;

    /// <summary>Die Auswertung mit den aktuellen Flugdaten bilden.</summary>
    public void Refresh(AircraftState state, Musterspeeds speeds = null)
    {
        Action = Platzhalter.Einsetzen(_item.Action, speeds);
        AutoState = AutoCheckRules.Evaluate(_item, state);
    }

    public void Toggle() => ManuallyChecked = !ManuallyChecked;
}

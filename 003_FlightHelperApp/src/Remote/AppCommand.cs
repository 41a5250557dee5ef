/*
 * AppCommand names every action a phone remote can trigger, from checklist stepping and read-outs
 * to map views, radio and altimeter settings and overlay switches; VoiceKind chooses among three
 * speech engines.
 */

namespace FlightHelper.App.Remote;

/// <summary>
/// Ein Befehl vom Handy — dieselben Dinge, die auch die Tastatur macht.
/// </summary>
public enum AppCommand
{
    TickAndAdvance,
    NextItem,
    PreviousItem,
    NextList,
    PreviousList,
    ResetTicks,
    ReadItem,
    ReadHelp,
    ReadPhase,
    ReadRadio,
    ReadAltimeter,
    ReadCallsign,
    ReadNumbers,
    ShowOverview,
    ShowCourse,
    ShowRoute,
    CloseMap,
    Silence,
    ShowEmergency,
    SetAltimeter,
    SetRadio,
    SetTransponder,
    SetRadioAtis,
    SetRadioGround,
    SetRadioTower,
    ToggleOverlays,
    EditOverlays,
    ToggleControlLearning,
    ShowControls,
    ShowCockpit
}

public enum VoiceKind
{
    Piper,
    Windows,
    Sapi
}

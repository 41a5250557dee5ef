namespace FlightHelper.App.Remote;

/// <summary>Ein am Rechner angeschlossener Joystick, wie er zur Auswahl steht.</summary>
public sealed record Joystickgeraet(int WindowsId, string Kennung, string Name, int Knoepfe, bool HatHut)
{
    public string Beschreibung => HatHut ? $"{Name}: {Knoepfe} Knöpfe + Hut" : $"{Name}: {Knoepfe} Knöpfe";
}

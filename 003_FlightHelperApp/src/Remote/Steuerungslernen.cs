using FlightHelper.App.Settings;
using FlightHelper.Core.Model;
using FlightHelper.Core.Sprachen;
using FlightHelper.Core.Steuerung;

namespace FlightHelper.App.Remote;

/// <summary>
/// Der Lernmodus der Steuerungsansicht: ein Knopf am Joystick wird gedrückt, danach wird beobachtet, was sich im
/// Flugzeug ändert, und die Wirkung in die Zeile des Steuerungsblatts eingetragen.
/// </summary>
public sealed class Steuerungslernen
{
    private readonly Func<AircraftState?> _zustand;
    private readonly Func<List<Steuerungseintrag>> _blatt;
    private readonly Action _speichern;

    public Steuerungslernen(Func<AircraftState?> zustand, Func<List<Steuerungseintrag>> blatt, Action speichern)
    {
        _zustand = zustand;
        _blatt = blatt;
        _speichern = speichern;
    }

    /// <summary>Meldet, was der Lernmodus gesehen und eingetragen hat.</summary>
    public event Action<string>? Gemeldet;

    public bool Aktiv { get; private set; }

    /// <summary>Eine Zeile hat sich geändert — das Steuerungsfenster soll das Blatt neu zeichnen.</summary>
    public event Action? BlattGeaendert;

    /// <summary>Abstand zwischen zwei Blicken auf das Flugzeug.</summary>
    public static readonly TimeSpan Blickabstand = TimeSpan.FromMilliseconds(100);

    /// <summary>Wie lange nach dem Drücken beobachtet wird.</summary>
    public static readonly TimeSpan Beobachtungsdauer = TimeSpan.FromMilliseconds(1200);

    public bool Umschalten()
    {
        Aktiv = !Aktiv;
        return Aktiv;
    }

    public void Beenden()
    {
        Aktiv = false;
    }

    /// <summary>Ein Knopf wurde gedrückt.</summary>
    public void Knopf(Joystickdruck druck)
    {
        if (!Aktiv)
        {
            return;
        }

        AircraftState? vorher = _zustand();
        if (vorher is null)
        {
            Gemeldet?.Invoke(Sprache.T("Keine Verbindung zum Simulator — im Lernmodus muss ein Flug laufen."));
            return;
        }

        _ = Beobachten(druck, vorher);
    }

    /// <summary>
    /// Holt das Flugzeug in kurzen Abständen über den Tastendruck hinaus — eine einzige Sendung nach dem
    /// Druck verpasst Schalter, die Zeit brauchen.
    /// </summary>
    private async Task Beobachten(Joystickdruck druck, AircraftState vorher)
    {
        List<AircraftState> verlauf = [];
        int blicke = Math.Max(1, (int)(Beobachtungsdauer.Ticks / Blickabstand.Ticks));
        for (int i = 0; i < blicke; i++)
        {
            await Task.Delay(Blickabstand);
            verlauf.Add(_zustand()!);
        }

        Auswerten(druck, vorher, verlauf);
    }

    private void Auswerten(Joystickdruck druck, AircraftState vorher, IReadOnlyList<AircraftState> verlauf)
    {
        IReadOnlyList<Aenderung> aenderungen = Aenderungserkennung.VergleicheVerlauf(vorher, verlauf);
        if (aenderungen.Count == 0)
        {
            string eingetragen = Eintragen(druck, string.Empty, selbst: true);
            Gemeldet?.Invoke(Sprache.T("{0}: keine Wirkung im Flugzeug erkannt — {1} Schreib rechts in die Zeile, was der Knopf tut (Sicht, Menü, Kamera).", Joystickdruck.TasteAnzeige(druck.Taste), eingetragen));
            return;
        }

        string wirkung = Aenderungserkennung.Beschreibe(aenderungen);
        Steuerungseintrag? vorhandenerEintrag = _blatt().FirstOrDefault(e => e.Kennung == druck.Kennung);
        if (vorhandenerEintrag?.SelbstEingetragen == true && vorhandenerEintrag.Wirkung.Length > 0)
        {
            // Eine Zeile, die der Nutzer händisch füllt (`selbst: true`), bekommt die Wirkung nicht überschrieben —
            // immer noch gemeldet, damit er weiß, was der Lernmodus gesehen hat und warum die Zeile stehen bleibt.
            Gemeldet?.Invoke(Sprache.T("{0}: beobachtet „{1}“ — dein eigener Eintrag bleibt stehen.", Joystickdruck.TasteAnzeige(druck.Taste), wirkung));
            return;
        }

        Eintragen(druck, wirkung, selbst: false);
        Gemeldet?.Invoke(Joystickdruck.TasteAnzeige(druck.Taste) + ": " + string.Join(", ", aenderungen.Select(a => a.Wechsel)));
    }

    /// <summary>
    /// Setzt den Eintrag ins Blatt, speichert es und meldet, dass sich das Blatt geändert hat.
    /// 
    /// Ohne Wirkung bleibt eine vorhandene Wirkung stehen; `SelbstEingetragen` wird dann nur bei einer neuen Zeile gesetzt.
    /// </summary>
    private string Eintragen(Joystickdruck druck, string wirkung, bool selbst)
    {
        List<Steuerungseintrag> blatt = _blatt();
        Steuerungseintrag? eintrag = blatt.FirstOrDefault(e => e.Kennung == druck.Kennung);
        bool neu = eintrag is null;
        if (eintrag is null)
        {
            eintrag = new Steuerungseintrag { Kennung = druck.Kennung };
            blatt.Add(eintrag);
        }

        eintrag.Geraet = druck.Geraet;
        eintrag.Taste = druck.Taste;
        eintrag.Zeitpunkt = DateTimeOffset.Now;
        if (wirkung.Length > 0)
        {
            eintrag.Wirkung = wirkung;
            eintrag.SelbstEingetragen = selbst;
        }
        else if (neu)
        {
            eintrag.SelbstEingetragen = selbst;
        }

        _speichern();
        BlattGeaendert?.Invoke();

        return neu ? Sprache.T("die Zeile steht jetzt unten.") : Sprache.T("die Zeile steht schon unten.");
    }
}

using FlightHelper.App.Settings;
using FlightHelper.Core.Model;
using FlightHelper.Core.Steuerung;

namespace FlightHelper.App.Remote;

/// <summary>
/// Beobachtet nach einem Joystickknopfdruck ein paar Sekunden lang den
/// Simulator und schreibt ins Steuerungsblatt, was der Knopf im Flugzeug bewirkt.
/// </summary>
public sealed class Steuerungslernen(
    Func<AircraftState?> zustand,
    Func<List<Steuerungseintrag>> blatt,
    Action speichern)
{
    private readonly Func<AircraftState?> _zustand = zustand;
    private readonly Func<List<Steuerungseintrag>> _blatt = blatt;
    private readonly Action _speichern = speichern;

    /// <summary>
    /// Wie oft der Simulator in den Beobachtungsfenstern abgefragt wird.
    /// Zwölf Abfragen in 1,2 Sekunden: genug, um ein Ausfahren oder ein
    /// Einschalten zu sehen, selten genug, den Sim nicht zu stören.
    /// </summary>
    public static readonly TimeSpan Blickabstand = TimeSpan.FromMilliseconds(100);
    public static readonly TimeSpan Beobachtungsdauer = TimeSpan.FromMilliseconds(1200);

    public bool Aktiv { get; private set; }

    /// <summary>Meldung zum Ergebnis eines Knopfdrucks, für die Ansage.</summary>
    public event Action<string>? Gemeldet;

    /// <summary>Das Blatt hat sich geändert — die Ansicht muss neu laden.</summary>
    public event Action? BlattGeaendert;

    public bool Umschalten()
    {
        Aktiv = !Aktiv;
        return Aktiv;
    }

    /// <summary>Die Sitzung endet mit dem Fenster.</summary>
    public void Beenden()
    {
        Aktiv = false;
    }

    /// <summary>
    /// Der Rechner meldet einen Knopfdruck. Bei eingeschaltetem Lernmodus
    /// wird er nicht zum Schalter, sondern zum Fall.
    /// </summary>
    public void Knopf(Joystickdruck druck)
    {
        if (!Aktiv)
        {
            return;
        }

        AircraftState? vorher = _zustand();
        if (vorher is null)
        {
            Gemeldet?.Invoke("Keine Verbindung zum Simulator — im Lernmodus muss ein Flug laufen.");
            return;
        }

        _ = Beobachten(druck, vorher);
    }

    /// <summary>
    /// Mehrere Blicke mit kurzen Pausen statt nur zwei. Ein Schalter, der
    /// verzögert oder nur kurz wirkt, zeigt sich nur im Verlauf.
    /// </summary>
    private async Task Beobachten(Joystickdruck druck, AircraftState vorher)
    {
        List<AircraftState> verlauf = new();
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
        IReadOnlyList<Aenderung> wechsel = Aenderungserkennung.VergleicheVerlauf(vorher, verlauf);

        if (wechsel.Count == 0)
        {
            string wo = Eintragen(druck, string.Empty, selbst: true);
            Gemeldet?.Invoke($"{druck.Taste}: keine Wirkung im Flugzeug erkannt — {wo} Schreib rechts in die Zeile, was der Knopf tut (Sicht, Menü, Kamera).");
            return;
        }

        string zusammen = Aenderungserkennung.Beschreibe(wechsel);
        Steuerungseintrag? vorhandene = _blatt().FirstOrDefault(e => e.Kennung == druck.Kennung);

        // Der eigene Eintrag gewinnt immer, bis man ihn löscht.
        if (vorhandene is { SelbstEingetragen: true, Wirkung.Length: > 0 })
        {
            Gemeldet?.Invoke($"{druck.Taste}: beobachtet „{zusammen}“ — dein eigener Eintrag bleibt stehen.");
            return;
        }

        Eintragen(druck, zusammen, selbst: false);
        Gemeldet?.Invoke($"{druck.Taste}: {string.Join(", ", wechsel.Select(a => a.Wechsel))}");
    }

    private string Eintragen(Joystickdruck druck, string wirkung, bool selbst)
    {
        List<Steuerungseintrag> blatt = _blatt();
        Steuerungseintrag? vorhandene = blatt.FirstOrDefault(e => e.Kennung == druck.Kennung);
        bool neu = vorhandene is null;

        if (vorhandene is null)
        {
            vorhandene = new Steuerungseintrag { Kennung = druck.Kennung };
            blatt.Add(vorhandene);
        }

        vorhandene.Geraet = druck.Geraet;
        vorhandene.Taste = druck.Taste;
        vorhandene.Zeitpunkt = DateTimeOffset.Now;

        if (wirkung.Length > 0)
        {
            vorhandene.Wirkung = wirkung;
            vorhandene.SelbstEingetragen = selbst;
        }
        else if (neu)
        {
            // „keine Wirkung erkannt" ist nur eine Behauptung — der Schreiber
            // muss die Zeile nehmen dürfen, ohne dass die Vermutung stehenbleibt.
            vorhandene.SelbstEingetragen = selbst;
        }

        _speichern();
        BlattGeaendert?.Invoke();
        return neu ? "die Zeile steht jetzt unten." : "die Zeile steht schon unten.";
    }
}

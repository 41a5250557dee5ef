using FlightHelper.Core.Model;

namespace FlightHelper.Core.Steuerung;

/// <summary>Ein Schalter, der sich bewegt hat, mit dem Wert davor und danach.</summary>
public sealed record Aenderung(Schalter Schalter, double Alt, double Neu)
{
    /// <summary>Etwa <c>Klappen: Stufe 0 → Stufe 1</c>.</summary>
    public string Wechsel => Schalter.Wechsel(Alt, Neu);
}

/// <summary>
/// Vergleicht das Flugzeug vor einem Tastendruck mit den Blicken danach und nennt jeden Schalter
/// der <see cref="Schalterliste"/>, der sich um mindestens seine
/// <see cref="Schalter.Mindestaenderung"/> bewegt hat.
/// </summary>
public static class Aenderungserkennung
{
    /// <summary>
    /// Je Schalter zählt der Blick, der am weitesten vom Wert davor abweicht: so fällt auch ein
    /// Schalter auf, der nur während des Drückens steht (Radbremse). Fehlende Blicke zählen nicht.
    /// </summary>
    public static IReadOnlyList<Aenderung> VergleicheVerlauf(AircraftState vorher, IReadOnlyList<AircraftState?> verlauf)
    {
        List<Aenderung> aenderungen = [];
        foreach (var schalter in Schalterliste.Alle)
        {
            var alt = schalter.Lesen(vorher);
            var neu = alt;
            foreach (var zustand in verlauf)
            {
                if (zustand is null) continue;
                var wert = schalter.Lesen(zustand);
                if (Math.Abs(wert - alt) > Math.Abs(neu - alt)) neu = wert;
            }
            if (Math.Abs(neu - alt) >= schalter.Mindestaenderung)
            {
                aenderungen.Add(new Aenderung(schalter, alt, neu));
            }
        }
        return aenderungen;
    }

    /// <summary>Die Wirkung für das Steuerungsblatt, etwa <c>Klappen ausfahren, Gas erhöhen</c>.</summary>
    public static string Beschreibe(IReadOnlyList<Aenderung> aenderungen)
        => string.Join(", ", aenderungen.Select(a => a.Schalter.Aktion(a.Alt, a.Neu)));
}

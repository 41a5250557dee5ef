using FlightHelper.Core.Model;
using FlightHelper.Core.Nav;

namespace FlightHelper.App.ViewModels;

/// Berechnet die Anflugansicht zum geladenen Flugplatz: wählt das Pistenende
/// (von Hand, aus dem Flugplan oder nach Wind) und stellt Plan, eigene Lage und
/// Texte in `Sicht` bereit. Zeichnet nichts.
public sealed class AnflugViewModel : ObservableObject {
    /// Weiter entfernt zeigt der Bereich keine Anflugkarte.
    public const double HoechsteEntfernungNm = 30.0;

    private AirportDetail? _letzteDaten;
    private List<(RunwayInfo Piste, bool Primaer, string Name)> Enden { get; set; } = [];

    private Anflugsicht _sicht = new(null, default, 0, 0, "ANFLUG", "Kein Platz ausgewählt.");
    public Anflugsicht Sicht {
        get => _sicht;
        private set => Set(ref _sicht, value);
    }

    /// Die geplante Piste aus dem Flugplan; gilt nur am `Zielplatz`.
    public string GeplanteBahn { get; set; } = string.Empty;

    private string _zielplatz = string.Empty;

    /// Das von Hand gewählte Pistenende; leer, wenn die Wahl dem Plan überlassen bleibt.
    private string _handPiste = string.Empty;
    private string _letzterPlatz = string.Empty;

    public RelayCommand NaechstePisteCommand { get; }

    /// Das Pistenende der letzten Berechnung; leer, wenn keine Anflugkarte greift
    /// (kein Platz, keine Lage, zu weit).
    public (RunwayInfo Piste, bool Primaer)? GewaehltesEnde { get; private set; }

    public AnflugViewModel() {
        NaechstePisteCommand = new RelayCommand(NaechstePiste);
    }

    public void OnStateChanged(AircraftState s, AirportsViewModel plaetze) {
        GewaehltesEnde = null;
        var detail = plaetze.Detail;

        if (detail == null || detail.Runways.Count == 0) {
            Sicht = new Anflugsicht(null, default, s.HeadingTrueDegrees,
                s.AltitudeIndicatedFeet, "ANFLUG", "Noch kein Platz geladen — unten einen Platz auswählen.");
            return;
        }

        if (!plaetze.ByIdent.TryGetValue(detail.Ident, out var platz)) {
            Sicht = new Anflugsicht(null, default, s.HeadingTrueDegrees,
                s.AltitudeIndicatedFeet, "ANFLUG", $"Zu {detail.Ident} fehlt die Lage.");
            return;
        }

        var ab = GeoMath.DistanceNm(s.LatitudeDegrees, s.LongitudeDegrees,
            platz.Latitude, platz.Longitude);
        if (ab > HoechsteEntfernungNm) {
            Sicht = new Anflugsicht(null, default, s.HeadingTrueDegrees, s.AltitudeIndicatedFeet,
                "ANFLUG",
                $"{detail.Ident} ist {ab:N0} NM entfernt — zu weit für eine Anflugkarte. " +
                "Wähle unten einen Platz in deiner Nähe.");
            return;
        }

        if (detail.Ident != _letzterPlatz) {
            _letzterPlatz = detail.Ident;
            _handPiste = string.Empty;
        }
        if (!ReferenceEquals(detail, _letzteDaten)) {
            _letzteDaten = detail;
            Enden = Pistenenden(detail);
        }

        (RunwayInfo, bool)? waehlung = Handwahl();
        waehlung ??= AusFlugplan(detail);
        waehlung ??= Anflugplaner.BestePiste(detail.Runways, s.WindDirectionDegrees, s.WindSpeedKnots);
        GewaehltesEnde = waehlung;

        var plan = Anflugplaner.Bestimmen(platz, detail.Runways, s, waehlung);
        var eigene = Anflugplaner.Versatz(platz, s.LatitudeDegrees, s.LongitudeDegrees);
        var kopf = plan == null
            ? $"ANFLUG {detail.Ident}"
            : $"{detail.Ident} · PISTE {plan.Piste} · {eigene.AbstandNm:0.0} NM";

        Sicht = new Anflugsicht(plan, eigene, s.HeadingTrueDegrees,
            s.AltitudeIndicatedFeet, kopf, plan?.Hinweis ?? "Keine Piste bekannt.",
            waehlung is var (p, ende) ? p.IlsOf(ende) : null);
    }

    /// Das Pistenende aus dem Flugplan, sofern dieser zum geladenen Platz gehört.
    private (RunwayInfo, bool)? AusFlugplan(AirportDetail detail) {
        var bahn = GeplanteBahn.Trim();
        if (bahn.Length == 0) return null;
        if (!string.Equals(detail.Ident, Zielplatz, StringComparison.OrdinalIgnoreCase))
            return null;
        foreach (var (piste, primaer, name) in Enden) {
            var nummer = new string(
                name.TakeWhile(char.IsDigit).ToArray());
            if (nummer.Length == 0) continue;
            var plankopf = new string(
                bahn.TakeWhile(char.IsDigit).ToArray());
            if (plankopf.Length == 0 || int.Parse(nummer) != int.Parse(plankopf)) continue;
            // Eine bloße Nummer passt auf das erste Ende mit dieser Nummer; mit
            // Zusatz (L/C/R) nur auf genau das so benannte Ende.
            if (bahn.Length <= plankopf.Length || name.Equals(bahn, StringComparison.OrdinalIgnoreCase))
                return (piste, primaer);
        }
        return null;
    }

    /// Zielplatz des Flugplans, zu dem `GeplanteBahn` gehört.
    public string Zielplatz {
        get => _zielplatz;
        set => _zielplatz = value;
    }

    private (RunwayInfo, bool)? Handwahl() {
        if (_handPiste.Length == 0) return null;
        var (piste, primaer, _) = Enden.FirstOrDefault(e => e.Name == _handPiste);
        return piste == null ? null : (piste, primaer);
    }

    private void NaechstePiste() {
        if (Enden.Count == 0) return;
        var index = _handPiste.Length == 0
            ? -1 : Enden.FindIndex(e => e.Name == _handPiste);
        _handPiste = index + 1 >= Enden.Count ? string.Empty : Enden[index + 1].Name;
    }

    private static List<(RunwayInfo, bool, string)> Pistenenden(AirportDetail detail) {
        var ergebnis = new List<(RunwayInfo, bool, string)>();
        foreach (var piste in detail.Runways) {
            if (piste.PrimaryName.Length > 0)
                ergebnis.Add((piste, true, piste.PrimaryName));
            if (piste.SecondaryName.Length > 0)
                ergebnis.Add((piste, false, piste.SecondaryName));
        }
        return ergebnis;
    }
}

using FlightHelper.Core.Model;
using FlightHelper.Core.Sprachen;

namespace FlightHelper.Core.Nav;

/// <summary>Ein Muster-Funkspruch für die aktuelle Lage: der Wortlaut zum Vorlesen und eine kurze Erklärung, wieso dieser Spruch an dieser Stelle passt.</summary>
public sealed record Funkspruchvorschlag(string Wortlaut, string Hinweis);

/// <summary>
/// Baut den Muster-Funkspruch aus der Lage: wo bist du (Flugphase), mit wem sprichst du (Frequenzart), wie heißt der Platz und wie das eigene Rufzeichen — dazu ein vorbereiteter Baustein, der in die Ansage eingesetzt wird.
/// </summary>
public static class Funksprueche
{
    /// <summary>Der Spruch für dieses Gespräch — oder <c>null</c>, wenn Platzkennung oder Rufzeichen noch fehlen. Zuhören-Frequenzen (ATIS & Co.) liefern einen Spruch, der sagt, dass jetzt nichts zu sagen ist; alle übrigen Frequenzarten keinen.</summary>
    public static Funkspruchvorschlag? Bauen(FlightPhase phase, FrequencyKind station, string platz, string rufzeichen, string muster)
    {
        if (platz.Length == 0 || rufzeichen.Length == 0)
            return null;
        string kennzeichen = Phonetics.Spell(rufzeichen);
        string info = muster.Length > 0 ? muster : Sprache.T("Bodeninformation");

        if (station is FrequencyKind.Atis or FrequencyKind.Awos or FrequencyKind.Asos)
            return new Funkspruchvorschlag(
                Sprache.T("— nichts sagen —"),
                Sprache.T("Die Bandansage läuft in Schleife. Nur zuhören und mitschreiben: aktive Piste, Wind, QNH und den Kennbuchstaben der Information. Den nennst du gleich beim ersten Anruf, damit der Lotse weiß, dass du auf dem Stand bist."));

        return station switch
        {
            // Bodenfunk: nach der Landung das Verlassen der Piste melden, sonst Rollen zum Start erbitten.
            FrequencyKind.Ground when phase is FlightPhase.Landing =>
                new Funkspruchvorschlag(
                    Sprache.T("{0} Ground, {1}, Piste verlassen, erbitte Rollen zum Abstellplatz.", platz, kennzeichen),
                    Sprache.T("Erst melden, wenn du die Piste vollständig verlassen hast.")),
            FrequencyKind.Ground =>
                new Funkspruchvorschlag(
                    Sprache.T("{0} Ground, {1}, {2}, am Abstellplatz, mit Information [Buchstabe], erbitte Rollen zum Start.", platz, kennzeichen, info),
                    Sprache.T("Setz für [Buchstabe] den Kennbuchstaben aus der Bandansage ein. Du bekommst den Rollweg genannt — mitschreiben und zurücklesen.")),

            // Turm: je Phase ein fertiger Spruch.
            FrequencyKind.Tower => phase switch
            {
                FlightPhase.Taxi or FlightPhase.Takeoff =>
                    new Funkspruchvorschlag(
                        Sprache.T("{0} Tower, {1}, am Rollhalt Piste [Nummer], bereit zum Abflug.", platz, kennzeichen),
                        Sprache.T("Piste einsetzen, die du aus der Bandansage hast. Erst aufrollen, wenn die Freigabe ausdrücklich kommt.")),
                FlightPhase.Climb =>
                    new Funkspruchvorschlag(
                        Sprache.T("{0} Tower, {1}, verlasse die Kontrollzone Richtung [Richtung].", platz, kennzeichen),
                        Sprache.T("Damit meldest du dich beim Turm ab. Danach umschalten auf die nächste Stelle oder auf die Platzfrequenz.")),
                FlightPhase.Descent or FlightPhase.Approach =>
                    new Funkspruchvorschlag(
                        Sprache.T("{0} Tower, {1}, {2}, [Entfernung] Meilen [Himmelsrichtung], mit Information [Buchstabe], zur Landung.", platz, kennzeichen, info),
                        Sprache.T("Entfernung und Richtung liest du aus der Übersichtskarte ab. Der Turm nennt dir Piste und Einflugpunkt.")),
                FlightPhase.Landing =>
                    new Funkspruchvorschlag(
                        Sprache.T("{0} Tower, {1}, Piste frei.", platz, kennzeichen),
                        Sprache.T("Nach dem Verlassen der Piste melden, dann zurück zur Rollkontrolle.")),
                _ =>
                    new Funkspruchvorschlag(
                        Sprache.T("{0} Tower, {1}, {2}, erbitte Freigabe.", platz, kennzeichen, info),
                        Sprache.T("Kurz und klar: wer du bist, wo du bist, was du willst.")),
            },

            // Platzfrequenz: es zählt, was du machen willst — alle anderen hören dabei zu.
            FrequencyKind.Multicom or FrequencyKind.Unicom or FrequencyKind.Ctaf =>
                new Funkspruchvorschlag(
                    Sprache.T("{0} Traffic, {1}, {2}, [Position], {3}, {0}.", platz, kennzeichen, info, AbsichtZurPhase(phase)),
                    Sprache.T("Unkontrollierter Platz — hier hört niemand zu, der dich freigibt. Du sagst den anderen, was du vorhast, und hörst zu, was sie vorhaben. Am Ende noch einmal den Platznamen nennen.")),

            // Freigabe: kurz gehalten, Details kommen als Rückfrage.
            FrequencyKind.Clearance or FrequencyKind.ClearancePreTaxi =>
                new Funkspruchvorschlag(
                    Sprache.T("{0} Delivery, {1}, {2}, am Abstellplatz, mit Information [Buchstabe], Sichtflug nach [Ziel], erbitte Freigabe.", platz, kennzeichen, info),
                    Sprache.T("Für [Ziel] die Kennung deines Zielplatzes einsetzen. Die Freigabe kommt am Stück und wird zurückgelesen — mitschreiben, wiederholen, erst danach zur Rollkontrolle wechseln.")),
            FrequencyKind.RemoteClearance =>
                new Funkspruchvorschlag(
                    Sprache.T("{0} Ground, {1}, {2}, am Abstellplatz, erbitte Freigabe.", platz, kennzeichen, info),
                    Sprache.T("Diese Frequenz wählt erst jemanden an: vier Mal kurz die Sendetaste drücken, dann die Antwort abwarten und ganz normal weitersprechen.")),

            // Flugnachrichten: melden, Antwort abwarten, dann fragen.
            FrequencyKind.Fss =>
                new Funkspruchvorschlag(
                    Sprache.T("{0} Information, {1}, {2}, [Position], [Höhe] Fuß.", platz, kennzeichen, info),
                    Sprache.T("Die Fluginformation gibt keine Freigaben, sondern Wetter, Verkehrshinweise und Auskünfte. Erst melden, die Antwort abwarten, dann fragen. Im Echtbetrieb heißt sie nach der Region, nicht nach dem Platz.")),

            // Annäherung, Abflug, -kontrolle: Erstaufnahme — melden und auf Rückfragen warten.
            FrequencyKind.Approach or FrequencyKind.Departure or FrequencyKind.Center =>
                new Funkspruchvorschlag(
                    Sprache.T("{0} Radar, {1}, {2}, [Höhe] Fuß, [Position].", platz, kennzeichen, info),
                    Sprache.T("Bei der Erstaufnahme nur melden und auf Rückfragen warten — die Fluglotsen fragen gezielt nach, was sie brauchen.")),
            _ => null,
        };
    }

    private static string AbsichtZurPhase(FlightPhase phase) => phase switch
    {
        FlightPhase.Preflight or FlightPhase.AfterStart => Sprache.T("rolle zum Start"),
        FlightPhase.Taxi => Sprache.T("rolle zur Piste [Nummer]"),
        FlightPhase.Takeoff => Sprache.T("starte Piste [Nummer]"),
        FlightPhase.Climb => Sprache.T("verlasse die Platzrunde Richtung [Richtung]"),
        FlightPhase.Cruise => Sprache.T("überfliege den Platz in [Höhe] Fuß"),
        FlightPhase.Descent or FlightPhase.Approach => Sprache.T("komme zur Landung, [Position] Piste [Nummer]"),
        FlightPhase.Landing => Sprache.T("bin gelandet, verlasse die Piste"),
        _ => Sprache.T("melde mich"),
    };
}

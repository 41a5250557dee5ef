/*
 * Builds a suggested radio call and a coaching note for the kind of station currently tuned,
 * choosing the wording by station kind and, for Ground and Tower, also by flight phase. Bauen
 * assembles the text from the airfield name, the callsign passed through Phonetics.Spell and the
 * aircraft type, with a generic type word when none is given. Bracketed parts such as [Buchstabe]
 * or [Nummer] stay in the text for the pilot to fill in. AbsichtZurPhase supplies the intention
 * phrase for calls on uncontrolled-field frequencies.
 */
using FlightHelper.Core.Model;

namespace FlightHelper.Core.Nav;

/// <summary>
/// Der Wortlaut, den die gerade eingestellte Stelle im nächsten Funkgespräch
/// hören will, samt Hinweis.
/// </summary>
public sealed record Funkspruchvorschlag(string Wortlaut, string Hinweis);

/// <summary>
/// Erzeugt den passenden Funkspruch zur aktuellen Flugphase und Station.
/// </summary>
public static class Funksprueche
{
    /// <summary>
    /// Returns null when the airfield or callsign is empty, and also for any station kind without a
    /// case, so callers must read null as "no suggestion".
    /// </summary>
    public static Funkspruchvorschlag? Bauen(
        FlightPhase phase,
        FrequencyKind station,
        string platz,
        string rufzeichen,
        string muster)
    {
        if (platz.Length == 0 || rufzeichen.Length == 0)
            return null;

        // The callsign is spelled once here and reused in every branch.
        var rufzeichenWortweise = Phonetics.Spell(rufzeichen);
        // An empty type becomes "Leichtflugzeug", while any non-empty value, even whitespace, is
        // used as it is.
        var mustername = muster.Length > 0 ? muster : "Leichtflugzeug";

        return station switch
        {
            FrequencyKind.Atis or FrequencyKind.Awos or FrequencyKind.Asos =>
                new Funkspruchvorschlag(
                    "— nichts sagen —",
                    "Die Bandansage läuft in Schleife. Nur zuhören und mitschreiben: " +
                    "aktive Piste, Wind, QNH und den Kennbuchstaben der Information. " +
                    "Den nennst du gleich beim ersten Anruf, damit der Lotse weiß, dass du auf dem Stand bist."),

            FrequencyKind.Ground => phase switch
            {
                FlightPhase.AfterLanding or FlightPhase.Shutdown =>
                    new Funkspruchvorschlag(
                        $"{platz} Ground, {rufzeichenWortweise}, Piste verlassen, erbitte Rollen zum Abstellplatz.",
                        "Erst melden, wenn du die Piste vollständig verlassen hast."),
                _ => new Funkspruchvorschlag(
                    $"{platz} Ground, {rufzeichenWortweise}, {mustername}, am Abstellplatz, " +
                    "mit Information [Buchstabe], erbitte Rollen zum Start.",
                    "Setz für [Buchstabe] den Kennbuchstaben aus der Bandansage ein. " +
                    "Du bekommst den Rollweg genannt — mitschreiben und zurücklesen."),
            },

            FrequencyKind.Tower => phase switch
            {
                FlightPhase.Taxi or FlightPhase.Takeoff =>
                    new Funkspruchvorschlag(
                        $"{platz} Tower, {rufzeichenWortweise}, am Rollhalt Piste [Nummer], bereit zum Abflug.",
                        "Piste einsetzen, die du aus der Bandansage hast. Erst aufrollen, wenn die Freigabe ausdrücklich kommt."),
                FlightPhase.Climb =>
                    new Funkspruchvorschlag(
                        $"{platz} Tower, {rufzeichenWortweise}, verlasse die Kontrollzone Richtung [Richtung].",
                        "Damit meldest du dich beim Turm ab. Danach umschalten auf die nächste Stelle oder auf die Platzfrequenz."),
                FlightPhase.Descent or FlightPhase.Approach =>
                    new Funkspruchvorschlag(
                        $"{platz} Tower, {rufzeichenWortweise}, {mustername}, [Entfernung] Meilen [Himmelsrichtung], " +
                        "mit Information [Buchstabe], zur Landung.",
                        "Entfernung und Richtung liest du aus der Übersichtskarte ab. Der Turm nennt dir Piste und Einflugpunkt."),
                FlightPhase.Landing =>
                    new Funkspruchvorschlag(
                        $"{platz} Tower, {rufzeichenWortweise}, Piste frei.",
                        "Nach dem Verlassen der Piste melden, dann zurück zur Rollkontrolle."),
                _ => new Funkspruchvorschlag(
                    $"{platz} Tower, {rufzeichenWortweise}, {mustername}, erbitte Freigabe.",
                    "Kurz und klar: wer du bist, wo du bist, was du willst."),
            },

            FrequencyKind.Multicom or FrequencyKind.Unicom or FrequencyKind.Ctaf =>
                new Funkspruchvorschlag(
                    $"{platz} Traffic, {rufzeichenWortweise}, {mustername}, [Position], {AbsichtZurPhase(phase)}, {platz}.",
                    "Unkontrollierter Platz — hier hört niemand zu, der dich freigibt. " +
                    "Du sagst den anderen, was du vorhast, und hörst zu, was sie vorhaben. " +
                    "Am Ende noch einmal den Platznamen nennen."),

            FrequencyKind.Clearance or FrequencyKind.ClearancePreTaxi =>
                new Funkspruchvorschlag(
                    $"{platz} Delivery, {rufzeichenWortweise}, {mustername}, am Abstellplatz, " +
                    "mit Information [Buchstabe], Sichtflug nach [Ziel], erbitte Freigabe.",
                    "Für [Ziel] die Kennung deines Zielplatzes einsetzen. Die Freigabe kommt am Stück und wird " +
                    "zurückgelesen — mitschreiben, wiederholen, erst danach zur Rollkontrolle wechseln."),

            FrequencyKind.RemoteClearance =>
                new Funkspruchvorschlag(
                    $"{platz} Ground, {rufzeichenWortweise}, {mustername}, am Abstellplatz, erbitte Freigabe.",
                    "Diese Frequenz wählt erst jemanden an: vier Mal kurz die Sendetaste drücken, " +
                    "dann die Antwort abwarten und ganz normal weitersprechen."),

            FrequencyKind.Fss =>
                new Funkspruchvorschlag(
                    $"{platz} Information, {rufzeichenWortweise}, {mustername}, [Position], [Höhe] Fuß.",
                    "Die Fluginformation gibt keine Freigaben, sondern Wetter, Verkehrshinweise und Auskünfte. " +
                    "Erst melden, die Antwort abwarten, dann fragen. Im Echtbetrieb heißt sie nach der Region, nicht nach dem Platz."),

            FrequencyKind.Approach or FrequencyKind.Departure or FrequencyKind.Center =>
                new Funkspruchvorschlag(
                    $"{platz} Radar, {rufzeichenWortweise}, {mustername}, [Höhe] Fuß, [Position].",
                    "Bei der Erstaufnahme nur melden und auf Rückfragen warten — die Fluglotsen fragen gezielt nach, was sie brauchen."),

            _ => null,
        };
    }

    /// <summary>
    /// Maps each phase to the intention spoken on a common traffic frequency; phases without a
    /// case, such as AfterLanding or Shutdown, give the neutral "melde mich".
    /// </summary>
    private static string AbsichtZurPhase(FlightPhase phase) => phase switch
    {
        FlightPhase.Preflight or FlightPhase.AfterStart => "rolle zum Start",
        FlightPhase.Taxi => "rolle zur Piste [Nummer]",
        FlightPhase.Takeoff => "starte Piste [Nummer]",
        FlightPhase.Climb => "verlasse die Platzrunde Richtung [Richtung]",
        FlightPhase.Cruise => "überfliege den Platz in [Höhe] Fuß",
        FlightPhase.Descent or FlightPhase.Approach => "komme zur Landung, [Position] Piste [Nummer]",
        FlightPhase.Landing => "bin gelandet, verlasse die Piste",
        _ => "melde mich",
    };
}

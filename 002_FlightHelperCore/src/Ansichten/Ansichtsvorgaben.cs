/*
 * Supplies the built-in views: one showing every tile, a beginners' set, four views tied to flight
 * phases and a radio set. Ansichtenverwaltung calls Alle() to seed the list on first start and to
 * merge it with saved views. It also uses the names to hide self-made views that clash, and to
 * reset a view. Each built-in is marked Mitgeliefert, so it cannot be deleted or overwritten
 * there.
 */
using FlightHelper.Core.Model;

namespace FlightHelper.Core.Ansichten;

/// <summary>
/// Die Ansichten, die das Programm fest führt, und die Flugphasen, denen
/// sie zugeordnet sind.
///
/// Die Ansicht „Alles“ zeigt jede Kachel, die das Programm kennt.
/// </summary>
public static class Ansichtsvorgaben
{
    /// <summary>Der Name der Ansicht, die alle Kacheln zeigt.</summary>
    public const string AllesName = "Alles";

    /// <summary>
    /// Each call builds new Ansicht objects, so changing a returned view never alters a later
    /// result. Resetting and merging rely on this to get an untouched default. The list order
    /// carries meaning. FuerPhase takes the first view that names a phase, and each phase here is
    /// named by one view only. E.g. Taxi leads to "Vorflug &amp; Rollen" and Descent to "Anflug
    /// &amp; Landung". "Alles", the beginners' view and "Funk" set no Phasen here, so a phase
    /// change does not pick them.
    /// </summary>
    public static List<Ansicht> Alle() =>
        [
            new()
            {
                // This view must stay first, because Ansichtenverwaltung falls back to index 0.
                // Its tiles are read from Kachelliste on every call, so a kind added there shows
                // up here without further edits. All other views list their tiles by hand, and new
                // kinds reach them only through NachgereichteEinblenden.
                Name = AllesName,
                Mitgeliefert = true,
                Sichtbar = Kachelliste.Alle.Select(k => k.Art).ToList()
            },

            new()
            {
                Name = "Anfänger — nur das Nötigste",
                Mitgeliefert = true,
                Sichtbar =
                [
                    Kachelart.Grundwerte,
                    Kachelart.Klappen,
                    Kachelart.Musterspeeds,
                    Kachelart.Triebwerk,
                    Kachelart.Kraftstoff,
                    Kachelart.Schalterfeld,
                    Kachelart.Hoehenmesser,
                    Kachelart.Funkvorschlag,
                    Kachelart.Com1,
                    Kachelart.Funkspruch,
                    Kachelart.Rufzeichen,
                    Kachelart.Uebersichtskarte,
                    Kachelart.Anflugkarte,
                    Kachelart.Landehilfe
                ]
            },

            new()
            {
                Name = "Vorflug & Rollen",
                Mitgeliefert = true,
                Phasen =
                [
                    FlightPhase.Preflight,
                    FlightPhase.AfterStart,
                    FlightPhase.Taxi,
                    FlightPhase.Shutdown
                ],
                Sichtbar =
                [
                    Kachelart.Grundwerte,
                    Kachelart.Windrose,
                    Kachelart.Klappen,
                    Kachelart.Triebwerk,
                    Kachelart.Kraftstoff,
                    Kachelart.Schalterfeld,
                    Kachelart.Hoehenmesser,
                    Kachelart.Funkvorschlag,
                    Kachelart.Com1,
                    Kachelart.Funkspruch,
                    Kachelart.Rufzeichen,
                    Kachelart.Uebersichtskarte,
                    Kachelart.Streckenkarte
                ]
            },

            new()
            {
                Name = "Start & Steigflug",
                Mitgeliefert = true,
                Phasen = [FlightPhase.Takeoff, FlightPhase.Climb],
                Sichtbar =
                [
                    Kachelart.Grundwerte,
                    Kachelart.Windrose,
                    Kachelart.Klappen,
                    Kachelart.Musterspeeds,
                    Kachelart.Triebwerk,
                    Kachelart.Hoehenmesser,
                    Kachelart.Funkvorschlag,
                    Kachelart.Com1,
                    Kachelart.Funkspruch,
                    Kachelart.Kurskarte
                ]
            },

            new()
            {
                Name = "Reiseflug",
                Mitgeliefert = true,
                Phasen = [FlightPhase.Cruise],
                Sichtbar =
                [
                    Kachelart.Grundwerte,
                    Kachelart.Windrose,
                    Kachelart.Musterspeeds,
                    Kachelart.Triebwerk,
                    Kachelart.Kraftstoff,
                    Kachelart.Autopilot,
                    Kachelart.Hoehenmesser,
                    Kachelart.Funkvorschlag,
                    Kachelart.Com1,
                    Kachelart.Uebersichtskarte,
                    Kachelart.Kurskarte,
                    Kachelart.Streckenkarte
                ]
            },

            new()
            {
                Name = "Anflug & Landung",
                Mitgeliefert = true,
                Phasen = [FlightPhase.Descent, FlightPhase.Approach, FlightPhase.Landing],
                Sichtbar =
                [
                    Kachelart.Grundwerte,
                    Kachelart.Windrose,
                    Kachelart.Klappen,
                    Kachelart.Musterspeeds,
                    Kachelart.Triebwerk,
                    Kachelart.Hoehenmesser,
                    Kachelart.Funkvorschlag,
                    Kachelart.Com1,
                    Kachelart.Funkspruch,
                    Kachelart.Uebersichtskarte,
                    Kachelart.Kurskarte,
                    Kachelart.Anflugkarte,
                    Kachelart.Landehilfe,
                    Kachelart.Pisteninfo
                ]
            },

            new()
            {
                Name = "Funk",
                Mitgeliefert = true,
                Sichtbar =
                [
                    Kachelart.Hoehenmesser,
                    Kachelart.Funkvorschlag,
                    Kachelart.Com1,
                    Kachelart.Funkspruch,
                    Kachelart.Rufzeichen,
                    Kachelart.Uebersichtskarte
                ]
            }
        ];
}

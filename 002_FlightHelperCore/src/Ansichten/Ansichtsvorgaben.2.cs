/*
 * Provides the built-in views that ship with the program, each flagged as Mitgeliefert. The
 * "Alles" view is derived from Kachelliste.Alle rather than listed by hand, so it always shows
 * every tile in that list and in the same order. Four views name the flight phases they suit.
 * Three (Alles, the beginner view and Funk) leave Phasen null and so belong to no phase.
 */
using FlightHelper.Core.Model;

namespace FlightHelper.Core.Ansichten;

/// <summary>Die mitgelieferten Ansichten.</summary>
public static class Ansichtsvorgaben
{
    /// <summary>
    /// Kept as a constant so other code can find the all-tiles view by name; the list below uses it
    /// for that view's Name.
    /// </summary>
    public const string AllesName = "Alles";

    /// <summary>
    /// Expression body, so every call builds seven new Ansicht records and new lists; callers can
    /// change what they get without affecting later calls. The first entry copies the Art of each
    /// Kachelinfo in Kachelliste.Alle, which makes it 19 tiles in list order.
    /// </summary>
    public static List<Ansicht> Alle() =>
    [
        new() { Name = AllesName, Mitgeliefert = true,
                Sichtbar = [.. Kachelliste.Alle.Select(k => k.Art)] },

        new()
        {
            Name = "Anfänger — nur das Nötigste",
            Mitgeliefert = true,
            Sichtbar =
            [
                Kachelart.Grundwerte, Kachelart.Klappen, Kachelart.Musterspeeds, Kachelart.Triebwerk,
                Kachelart.Kraftstoff, Kachelart.Schalterfeld, Kachelart.Hoehenmesser,
                Kachelart.Funkvorschlag, Kachelart.Com1, Kachelart.Funkspruch, Kachelart.Rufzeichen,
                Kachelart.Uebersichtskarte, Kachelart.Anflugkarte, Kachelart.Landehilfe,
            ],
        },
        new()
        {
            Name = "Vorflug & Rollen",
            Mitgeliefert = true,
            Phasen = [FlightPhase.Preflight, FlightPhase.AfterStart, FlightPhase.Taxi, FlightPhase.Shutdown],
            Sichtbar =
            [
                Kachelart.Grundwerte, Kachelart.Windrose, Kachelart.Klappen, Kachelart.Triebwerk,
                Kachelart.Kraftstoff, Kachelart.Schalterfeld, Kachelart.Hoehenmesser,
                Kachelart.Funkvorschlag, Kachelart.Com1, Kachelart.Funkspruch, Kachelart.Rufzeichen,
                Kachelart.Uebersichtskarte, Kachelart.Streckenkarte,
            ],
        },
        new()
        {
            Name = "Start & Steigflug",
            Mitgeliefert = true,
            Phasen = [FlightPhase.Takeoff, FlightPhase.Climb],
            Sichtbar =
            [
                Kachelart.Grundwerte, Kachelart.Windrose, Kachelart.Klappen, Kachelart.Musterspeeds,
                Kachelart.Triebwerk, Kachelart.Hoehenmesser, Kachelart.Funkvorschlag,
                Kachelart.Com1, Kachelart.Funkspruch, Kachelart.Kurskarte,
            ],
        },
        new()
        {
            Name = "Reiseflug",
            Mitgeliefert = true,
            Phasen = [FlightPhase.Cruise],
            Sichtbar =
            [
                Kachelart.Grundwerte, Kachelart.Windrose, Kachelart.Musterspeeds, Kachelart.Triebwerk,
                Kachelart.Kraftstoff, Kachelart.Autopilot, Kachelart.Hoehenmesser,
                Kachelart.Funkvorschlag, Kachelart.Com1, Kachelart.Uebersichtskarte,
                Kachelart.Kurskarte, Kachelart.Streckenkarte,
            ],
        },
        new()
        {
            Name = "Anflug & Landung",
            Mitgeliefert = true,
            Phasen = [FlightPhase.Descent, FlightPhase.Approach, FlightPhase.Landing],
            Sichtbar =
            [
                Kachelart.Grundwerte, Kachelart.Windrose, Kachelart.Klappen, Kachelart.Musterspeeds,
                Kachelart.Triebwerk, Kachelart.Hoehenmesser, Kachelart.Funkvorschlag,
                Kachelart.Com1, Kachelart.Funkspruch, Kachelart.Uebersichtskarte, Kachelart.Kurskarte,
                Kachelart.Anflugkarte, Kachelart.Landehilfe, Kachelart.Pisteninfo,
            ],
        },
        new()
        {
            Name = "Funk",
            Mitgeliefert = true,
            Sichtbar =
            [
                Kachelart.Hoehenmesser, Kachelart.Funkvorschlag, Kachelart.Com1, Kachelart.Funkspruch,
                Kachelart.Rufzeichen, Kachelart.Uebersichtskarte,
            ],
        },
    ];
}

/*
 * Names every tile kind, but only nineteen of these forty-five have an entry in Kachelliste.Alle,
 * so Kachelliste.Info throws for the rest. Values are implicit from zero, so inserting a member
 * shifts every later number.
 */
namespace FlightHelper.Core.Ansichten;

/// <summary>Welche Kachel gemeint ist.</summary>
public enum Kachelart
{
    Hoehe,
    Fahrt,
    GeschwindigkeitUeberGrund,
    Steigrate,
    Steuerkurs,
    Klappen,
    Trimmung,
    Parkbremse,
    Triebwerk,
    Kraftstoff,
    Verbrauch,
    Reichweite,
    Musterspeeds,
    Sinkflug,
    Gleitweite,
    Gewicht,
    Vereisung,
    Wind,
    Windrose,
    Aussentemperatur,
    Autopilot,
    Qnh,
    Hoehenmesser,
    Funkvorschlag,
    Com1,
    Com2,
    Funkspruch,
    Transponder,
    Rufzeichen,
    Uebersichtskarte,
    Kurskarte,
    Streckenkarte,
    Anflugkarte,
    Landehilfe,
    Pisteninfo,
    NaechsterWegpunkt,
    Entfernung,
    RestzeitWegpunkt,
    RestzeitZiel,
    Sollkurs,
    PeilungWegpunkt,
    KursUeberGrund,
    Querabweichung,
    Schalterfeld,
    Grundwerte
}

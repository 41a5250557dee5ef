/*
 * Tile kinds for the cockpit view. Kachelordnung sorts these into groups and looks up each one's
 * area.
 */
namespace FlightHelper.Core.Ansichten;

/// <summary>Die Kachelarten.</summary>
public enum Kachelart
{
	/// <summary>
	/// No member has an explicit value, so each takes its position counted from zero. Inserting a
	/// member shifts the number of every later one.
	/// </summary>
	Hoehe,
	Fahrt,
	GeschwindigkeitUeberGrund,
	Steigrate,
	Steuerkurs,
	Klappen,
	Trimmung,
	Parkbremse,
	/// <summary>Zusammenfassung aller Triebwerke.</summary>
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
	/// <summary>Autopilot-Zustand.</summary>
	Autopilot,
	Qnh,
	Hoehenmesser,
	Funkvorschlag,
	/// <summary>COM 1.</summary>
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
	Grundwerte,
}

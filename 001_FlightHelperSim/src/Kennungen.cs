/*
 * The project's own ids for SimConnect: data requests and definitions (one per data block), facility
 * definitions and requests, and the client events with their notification group. SimConnect takes
 * each as an Enum and sends the request ids back as uint.
 */
namespace FlightHelper.Sim;

enum DataRequest
{
    AircraftState, Musterwerte, Zusatzwerte, Trimmwerte, Kartenwerte,
    Navwerte, Steuerwerte, Leistungswerte, Ladedruckwerte, Tankwerte,
}

enum DataDefinition
{
    AircraftState, Musterwerte, Zusatzwerte, Trimmwerte, Kartenwerte,
    Navwerte, Steuerwerte, Leistungswerte, Ladedruckwerte, Tankwerte,
}

enum FacilityDefinition { Airport, Ils }

/// <summary>Die benannten Anfragen liegen unter 1000; ILS-Anfragen zählen ab 1000 aufwärts.</summary>
enum FacilityRequest : uint { AirportList, AirportDetail }

enum Sendeereignis { HoehenmesserSetzen, FunkStandbySetzen, TransponderSetzen, NavStandbySetzen }

enum Sendegruppe { Standard }

using FlightHelper.App.ViewModels;
using FlightHelper.Core.Flight;

namespace FlightHelper.App.Controls;

/// <summary>Ein Flugplatz für die Windrose: Kennung, Peilung und Entfernung vom
/// Flugzeug.</summary>
public sealed record MapAirport(string Ident, double BearingDegrees, double DistanceNm);

/*
 * EnlargedMap says which map, if any, is shown enlarged: none, overview, course or route.
 */
using FlightHelper.Core.Nav;
using FlightHelper.Core.Sim;
using FlightHelper.Core.Sprachen;
using FlightHelper.Sim;

namespace FlightHelper.App.ViewModels;

public enum EnlargedMap
{
    None,
    Overview,
    Course,
    Route
}

/*
 * Four descent states, with NochNichtSinken as the zero default.
 */
namespace FlightHelper.Core.Flight;

/// <summary>Wo man beim Anflug steht.</summary>
public enum Sinkflugstand
{
    NochNichtSinken,
    JetztSinken,
    ZuHoch,
    SchonTief
}

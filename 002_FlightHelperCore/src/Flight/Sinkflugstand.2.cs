/*
 * Four descent states: not yet, descend now, too high, already low.
 */
using FlightHelper.Core.Model;

namespace FlightHelper.Core.Flight;

/// <summary>Stand des Sinkflugs.</summary>
public enum Sinkflugstand
{
	NochNichtSinken,
	JetztSinken,
	ZuHoch,
	SchonTief,
}

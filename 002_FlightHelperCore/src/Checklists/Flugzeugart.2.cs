/*
 * Aircraft kinds, from piston and turboprop through to balloon and glider.
 */
using FlightHelper.Core.Input;
using FlightHelper.Core.Model;

namespace FlightHelper.Core.Checklists;

/// <summary>Art des Luftfahrzeugs.</summary>
public enum Flugzeugart
{
	Kolben,
	Turboprop,
	Jet,
	Helikopter,
	Ballon,
	Segelflugzeug,
}

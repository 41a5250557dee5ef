using System.Text.Json.Serialization;

namespace FlightHelper.Core.Checklists;

/// <summary>Result of automatic verification of a checklist item.</summary>
public enum AutoCheckResult
{
	/// <summary>Condition not yet verifiable (no data, wrong phase).</summary>
	Unknown,
	/// <summary>Condition satisfied by current telemetry.</summary>
	Satisfied,
	/// <summary>Condition not satisfied despite telemetry.</summary>
	NotSatisfied,
}

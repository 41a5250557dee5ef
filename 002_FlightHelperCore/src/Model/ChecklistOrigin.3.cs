using System.Text.Json.Serialization;

namespace FlightHelper.Core.Model;

/// <summary>Herkunft einer Checkliste.</summary>
public enum ChecklistOrigin
{
	/// <summary>Aus dem Simulator.</summary>
	Simulator,

	/// <summary>Mitgeliefert.</summary>
	Bundled,
}

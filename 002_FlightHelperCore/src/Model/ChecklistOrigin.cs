/*
 * Two sources of a checklist, with Simulator as the zero default.
 */
namespace FlightHelper.Core.Model;

/// <summary>Woher eine Checkliste stammt.</summary>
public enum ChecklistOrigin
{
    Simulator,
    Bundled
}

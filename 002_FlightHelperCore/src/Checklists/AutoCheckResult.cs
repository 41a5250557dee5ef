/*
 * Three outcomes of an automatic check, with Unknown as the zero default.
 */
namespace FlightHelper.Core.Checklists;

public enum AutoCheckResult
{
    Unknown,
    Satisfied,
    NotSatisfied
}

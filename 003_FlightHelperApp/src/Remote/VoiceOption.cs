/*
 * Describes one selectable voice, shown in lists by its Display text.
 */
namespace FlightHelper.App.Remote;

/// <summary>
/// One selectable voice, shown by its display text.
/// </summary>
public sealed record VoiceOption(VoiceKind Kind, string Display, string? ModelPath = null, object? Handle = null)
{
    public override string ToString() => Display;
}

/*
 * Four connection states, with Disconnected as the zero default.
 */
namespace FlightHelper.Core.Model;

/// <summary>Status der Verbindung zum Simulator.</summary>
public enum SimConnectionStatus
{
    Disconnected,
    Connecting,
    Connected,
    Failed
}

/*
 * Connection states reported through ISimConnection's Status and StatusChanged.
 */
namespace FlightHelper.Core.Model;

/// <summary>Zustand der Verbindung zum Simulator.</summary>
public enum SimConnectionStatus
{
	Disconnected,
	Connecting,
	Connected,
	Failed,
}

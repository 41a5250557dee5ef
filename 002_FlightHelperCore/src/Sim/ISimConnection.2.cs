/*
 * Defines a simulator link that is started and stopped, exposes its status, last error and current
 * aircraft state, and raises events when these change. Airport lookups are requested by method and
 * answered through events. Altimeter, radio and transponder values can be written.
 */
using FlightHelper.Core.Model;

namespace FlightHelper.Core.Sim;

/// <summary>Verbindung zum Simulator.</summary>
public interface ISimConnection : IDisposable
{
	SimConnectionStatus Status { get; }

	string LastError { get; }

	AircraftState CurrentState { get; }

	event EventHandler<SimConnectionStatus> StatusChanged;

	event EventHandler<AircraftState> StateChanged;

	event EventHandler<IReadOnlyList<AirportInfo>> AirportsReceived;

	event EventHandler<AirportDetail> AirportDetailReceived;

	void RequestNearbyAirports();

	/// <summary>
	/// Returns nothing, so the result can only come back through an event such as
	/// AirportDetailReceived.
	/// </summary>
	void RequestAirportDetail(string icao, string region);

	void Start();

	void Stop();

	bool CanWrite { get; }

	void SetAltimeter(double hectoPascal);

	void SetComStandby(double megaHertz);

	void SetNavStandby(double megaHertz);

	void SetTransponder(string code);
}

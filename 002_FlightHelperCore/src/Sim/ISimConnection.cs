/*
 * A simulator link that callers Start and Stop, read Status, LastError and CurrentState from, and
 * follow through events. Both Request methods return nothing, so airport results arrive only
 * through AirportsReceived and AirportDetailReceived.
 */
using System;
using System.Collections.Generic;
using FlightHelper.Core.Model;

namespace FlightHelper.Core.Sim;

/// <summary>Was vom Simulator geliefert wird, unabhängig von der Verbindungsart.</summary>
public interface ISimConnection : IDisposable
{
    SimConnectionStatus Status { get; }
    string? LastError { get; }
    AircraftState? CurrentState { get; }

    event EventHandler<SimConnectionStatus>? StatusChanged;
    event EventHandler<AircraftState>? StateChanged;
    event EventHandler<IReadOnlyList<AirportInfo>>? AirportsReceived;
    event EventHandler<AirportDetail>? AirportDetailReceived;

    void RequestNearbyAirports();
    /// <summary>
    /// Takes the ICAO code together with a region; the result comes back later as one
    /// AirportDetail.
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

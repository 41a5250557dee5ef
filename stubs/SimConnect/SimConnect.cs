/*
 * Stand-in for the managed client library Microsoft.FlightSimulator.SimConnect, which ships only with
 * the simulator's SDK. It is not that library: it holds only the members FlightHelper.Sim calls and
 * talks to the Simulator below, which a test plays in place of a running simulator. With no
 * simulator running the constructor throws a COMException, as the real library does.
 */
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

namespace Microsoft.FlightSimulator.SimConnect;

/// <summary>
/// The simulator a client connects to. A test sets <see cref="Running"/>, queues the messages the
/// simulator sends with <see cref="Send"/> and reads what the client sent from <see cref="Log"/>.
/// </summary>
public sealed class Simulator
{
    /// <summary>The running simulator; null when none runs.</summary>
    public static Simulator? Running { get; set; }

    private readonly ConcurrentQueue<SIMCONNECT_RECV> _messages = new();
    private EventWaitHandle? _signal;

    /// <summary>Every call the client made, in order, as "Method arguments…".</summary>
    public ConcurrentQueue<string> Log { get; } = new();

    /// <summary>Queues a message; the client's ReceiveMessage raises it.</summary>
    public void Send(SIMCONNECT_RECV message)
    {
        _messages.Enqueue(message);
        _signal?.Set();
    }

    internal void Attach(WaitHandle signal)
    {
        _signal = signal as EventWaitHandle;
        if (!_messages.IsEmpty) _signal?.Set();
    }

    internal bool Next(out SIMCONNECT_RECV message) => _messages.TryDequeue(out message!);

    internal void Record(params object?[] call) => Log.Enqueue(string.Join(" ", call));
}

public class SimConnect : IDisposable
{
    public const uint SIMCONNECT_OBJECT_ID_USER = 0;

    private readonly Simulator _simulator;
    private readonly Dictionary<Enum, string> _simEvents = [];
    private bool _closed;

    public delegate void RecvOpenEventHandler(SimConnect sender, SIMCONNECT_RECV_OPEN data);
    public delegate void RecvQuitEventHandler(SimConnect sender, SIMCONNECT_RECV data);
    public delegate void RecvExceptionEventHandler(SimConnect sender, SIMCONNECT_RECV_EXCEPTION data);
    public delegate void RecvSimobjectDataEventHandler(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA data);
    public delegate void RecvAirportListEventHandler(SimConnect sender, SIMCONNECT_RECV_AIRPORT_LIST data);
    public delegate void RecvFacilityDataEventHandler(SimConnect sender, SIMCONNECT_RECV_FACILITY_DATA data);
    public delegate void RecvFacilityDataEndEventHandler(SimConnect sender, SIMCONNECT_RECV_FACILITY_DATA_END data);

    public event RecvOpenEventHandler? OnRecvOpen;
    public event RecvQuitEventHandler? OnRecvQuit;
    public event RecvExceptionEventHandler? OnRecvException;
    public event RecvSimobjectDataEventHandler? OnRecvSimobjectData;
    public event RecvAirportListEventHandler? OnRecvAirportList;
    public event RecvFacilityDataEventHandler? OnRecvFacilityData;
    public event RecvFacilityDataEndEventHandler? OnRecvFacilityDataEnd;

    public SimConnect(string szName, IntPtr hWnd, uint UserEventWin32, WaitHandle hEventHandle, uint ConfigIndex)
    {
        _simulator = Simulator.Running ?? throw new COMException("The simulator is not running.", unchecked((int)0x80004005));
        _simulator.Attach(hEventHandle);
    }

    /// <summary>Raises every queued message in order, until the queue is empty or the client closes.</summary>
    public void ReceiveMessage()
    {
        while (!_closed && _simulator.Next(out var message))
        {
            switch (message)
            {
                case SIMCONNECT_RECV_OPEN open: OnRecvOpen?.Invoke(this, open); break;
                case SIMCONNECT_RECV_QUIT: OnRecvQuit?.Invoke(this, message); break;
                case SIMCONNECT_RECV_EXCEPTION exception: OnRecvException?.Invoke(this, exception); break;
                case SIMCONNECT_RECV_SIMOBJECT_DATA data: OnRecvSimobjectData?.Invoke(this, data); break;
                case SIMCONNECT_RECV_AIRPORT_LIST list: OnRecvAirportList?.Invoke(this, list); break;
                case SIMCONNECT_RECV_FACILITY_DATA facility: OnRecvFacilityData?.Invoke(this, facility); break;
                case SIMCONNECT_RECV_FACILITY_DATA_END end: OnRecvFacilityDataEnd?.Invoke(this, end); break;
            }
        }
    }

    public void AddToDataDefinition(Enum DefineID, string DatumName, string? UnitsName, SIMCONNECT_DATATYPE DatumType, float fEpsilon, uint DatumID)
        => _simulator.Record(nameof(AddToDataDefinition), DefineID, DatumName);

    public void RegisterDataDefineStruct<T>(Enum dwID)
        => _simulator.Record(nameof(RegisterDataDefineStruct), dwID, typeof(T).Name);

    public void RequestDataOnSimObject(Enum RequestID, Enum DefineID, uint ObjectID, SIMCONNECT_PERIOD Period,
        SIMCONNECT_DATA_REQUEST_FLAG Flags, uint origin, uint interval, uint limit)
        => _simulator.Record(nameof(RequestDataOnSimObject), RequestID, DefineID, Period, Flags, interval);

    public void AddToFacilityDefinition(Enum DefineID, string FieldName)
        => _simulator.Record(nameof(AddToFacilityDefinition), DefineID, FieldName);

    public void RegisterFacilityDataDefineStruct<T>(SIMCONNECT_FACILITY_DATA_TYPE dwType)
        => _simulator.Record(nameof(RegisterFacilityDataDefineStruct), dwType, typeof(T).Name);

    public void RequestFacilitiesList(SIMCONNECT_FACILITY_LIST_TYPE type, Enum RequestID)
        => _simulator.Record(nameof(RequestFacilitiesList), type, RequestID);

    public void RequestFacilityData(Enum DefineID, Enum RequestID, string ICAO, string Region)
        => _simulator.Record(nameof(RequestFacilityData), DefineID, RequestID, ICAO, Region);

    public void MapClientEventToSimEvent(Enum EventID, string EventName) => _simEvents[EventID] = EventName;

    /// <summary>Recorded under the simulator event the client event was mapped to.</summary>
    public void TransmitClientEvent(uint ObjectID, Enum EventID, uint dwData, Enum GroupID, SIMCONNECT_EVENT_FLAG Flags)
        => _simulator.Record(nameof(TransmitClientEvent), _simEvents.GetValueOrDefault(EventID, EventID.ToString()), dwData);

    public void Dispose() => _closed = true;
}

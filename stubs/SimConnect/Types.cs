/*
 * Stand-in for the enums and message classes of the simulator SDK's managed SimConnect library:
 * only the values and fields FlightHelper.Sim uses, with the SDK's numbering.
 */
namespace Microsoft.FlightSimulator.SimConnect;

public enum SIMCONNECT_PERIOD { SIM_FRAME = 3, SECOND = 4 }

[Flags]
public enum SIMCONNECT_DATA_REQUEST_FLAG { DEFAULT = 0, CHANGED = 1 }

[Flags]
public enum SIMCONNECT_EVENT_FLAG { GROUPID_IS_PRIORITY = 0x10 }

public enum SIMCONNECT_DATATYPE { FLOAT64 = 4, STRING256 = 9 }

public enum SIMCONNECT_FACILITY_LIST_TYPE { AIRPORT = 0 }

public enum SIMCONNECT_FACILITY_DATA_TYPE { AIRPORT = 0, RUNWAY = 1, FREQUENCY = 3, VOR = 19 }

public enum SIMCONNECT_EXCEPTION { NONE = 0, ERROR = 1 }

public class SIMCONNECT_RECV { }

public class SIMCONNECT_RECV_OPEN : SIMCONNECT_RECV { }

/// <summary>The message the simulator sends when it shuts down.</summary>
public class SIMCONNECT_RECV_QUIT : SIMCONNECT_RECV { }

public class SIMCONNECT_RECV_EXCEPTION : SIMCONNECT_RECV
{
    public uint dwException;
    public uint dwIndex;
}

public class SIMCONNECT_RECV_SIMOBJECT_DATA : SIMCONNECT_RECV
{
    public uint dwRequestID;
    public object[] dwData = [];
}

public class SIMCONNECT_RECV_FACILITIES_LIST : SIMCONNECT_RECV
{
    public uint dwEntryNumber;
    public uint dwOutOf;
}

public class SIMCONNECT_RECV_AIRPORT_LIST : SIMCONNECT_RECV_FACILITIES_LIST
{
    public object[] rgData = [];
}

public class SIMCONNECT_DATA_FACILITY_AIRPORT
{
    public string? Ident;
    public string? Region;
    public double Latitude;
    public double Longitude;
    public double Altitude;
}

public class SIMCONNECT_RECV_FACILITY_DATA : SIMCONNECT_RECV
{
    public uint UserRequestId;
    public uint Type;
    public object[] Data = [];
}

public class SIMCONNECT_RECV_FACILITY_DATA_END : SIMCONNECT_RECV
{
    public uint RequestId;
}

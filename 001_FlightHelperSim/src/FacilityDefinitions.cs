/*
 * Builds two SimConnect facility data definitions by appending field names in order: an airport
 * definition with nested runway and frequency blocks, and a separate ILS definition made of one
 * VOR block. It then binds each returned facility data type to a struct, so incoming facility
 * records can be read as those types.
 */
using Microsoft.FlightSimulator.SimConnect;

namespace FlightHelper.Sim;

internal static class FacilityDefinitions
{
    /// <summary>
    /// SimConnect returns facility fields in the order they were added, so each bound struct is
    /// expected to list its fields in the same order as the Add calls below.
    /// </summary>
    public static void Register(SimConnect sim)
    {
        void Add(string field)
        {
            sim.AddToFacilityDefinition(FacilityDefinition.Airport, field);
        }

        // AIRPORT
        Add("OPEN AIRPORT");
        Add("ICAO");
        Add("NAME64");
        Add("LATITUDE");
        Add("LONGITUDE");
        Add("ALTITUDE");
        Add("N_RUNWAYS");
        Add("N_FREQUENCIES");

        // RUNWAY
        Add("OPEN RUNWAY");
        Add("PRIMARY_NUMBER");
        Add("PRIMARY_DESIGNATOR");
        Add("SECONDARY_NUMBER");
        Add("SECONDARY_DESIGNATOR");
        Add("HEADING");
        Add("LENGTH");
        Add("WIDTH");
        Add("LATITUDE");
        Add("LONGITUDE");
        Add("ALTITUDE");
        Add("PATTERN_ALTITUDE");
        Add("EDGE_LIGHTS");
        Add("CENTER_LIGHTS");
        Add("PRIMARY_CLOSED");
        Add("SECONDARY_CLOSED");
        Add("PRIMARY_TAKEOFF");
        Add("PRIMARY_LANDING");
        Add("SECONDARY_TAKEOFF");
        Add("SECONDARY_LANDING");
        Add("PRIMARY_ILS_ICAO");
        Add("PRIMARY_ILS_REGION");
        Add("SECONDARY_ILS_ICAO");
        Add("SECONDARY_ILS_REGION");
        Add("CLOSE RUNWAY");

        // FREQUENCY
        Add("OPEN FREQUENCY");
        Add("TYPE");
        Add("FREQUENCY");
        Add("NAME");
        Add("CLOSE FREQUENCY");

        // This closes the airport block after both child blocks, so the frequency block is nested
        // in the airport and not in the runway.
        Add("CLOSE AIRPORT");

        RegisterIls(sim);

        sim.RegisterFacilityDataDefineStruct<AirportFacility>(SIMCONNECT_FACILITY_DATA_TYPE.AIRPORT);
        sim.RegisterFacilityDataDefineStruct<RunwayFacility>(SIMCONNECT_FACILITY_DATA_TYPE.RUNWAY);
        sim.RegisterFacilityDataDefineStruct<FrequencyFacility>(SIMCONNECT_FACILITY_DATA_TYPE.FREQUENCY);
        // ILS records arrive under the VOR data type because RegisterIls opens its block with OPEN
        // VOR.
        sim.RegisterFacilityDataDefineStruct<IlsFacility>(SIMCONNECT_FACILITY_DATA_TYPE.VOR);
    }

    private static void RegisterIls(SimConnect sim)
    {
        void Add(string field)
        {
            sim.AddToFacilityDefinition(FacilityDefinition.Ils, field);
        }

        Add("OPEN VOR");
        Add("FREQUENCY");
        Add("TYPE");
        Add("LS_CATEGORY");

        Add("IS_NAV");
        Add("IS_DME");
        Add("HAS_GLIDE_SLOPE");
        Add("HAS_BACK_COURSE");
        Add("IS_TRUE_REFERENCED");

        Add("LOCALIZER");
        Add("GLIDE_SLOPE");
        Add("MAGVAR");
        Add("NAME");
        Add("CLOSE VOR");
    }
}

/*
 * Registers each data block with SimConnect: the simulation variable and unit of every field, in
 * the block's field order, then the struct itself. A field without a unit is a string.
 */
using Microsoft.FlightSimulator.SimConnect;

namespace FlightHelper.Sim;

/// <summary>
/// Each public method builds one DataDefinition on the given connection, so it has to run before
/// data for that definition is requested.
/// </summary>
internal static class SimVarLayout
{
    /// <summary>Keine Kennung je Wert (die Daten kommen ungetaggt).</summary>
    private const uint Unbenutzt = uint.MaxValue;

    /// <summary>
    /// The tuple order is the byte order of T, because SimConnect lays out the values in the order
    /// they were added. A list that differs from T's fields in order, count or type puts values
    /// into the wrong fields.
    /// </summary>
    private static void Anmelden<T>(SimConnect sim, DataDefinition definition, params (string Name, string? Einheit)[] felder)
    {
        // A null unit selects STRING256, which matches the 256-byte ByValTStr fields. Any unit
        // selects an 8-byte FLOAT64, so every numeric field of T is a double. The 0 is the change
        // epsilon and Unbenutzt is the datum id.
        foreach (var (name, einheit) in felder)
            sim.AddToDataDefinition(definition, name, einheit,
                einheit is null ? SIMCONNECT_DATATYPE.STRING256 : SIMCONNECT_DATATYPE.FLOAT64, 0, Unbenutzt);
        // Registering the struct tells the managed wrapper to build a T from each data block
        // received for this definition.
        sim.RegisterDataDefineStruct<T>(definition);
    }

    /// <summary>
    /// The seven null-unit entries come first because SimVarBlock starts with its seven strings.
    /// The suffixes ':1' and ':2' pick the radio or engine index.
    /// </summary>
    public static void Register(SimConnect sim) => Anmelden<SimVarBlock>(sim, DataDefinition.AircraftState,
        ("TITLE", null), ("ATC ID", null), ("ATC MODEL", null), ("CATEGORY", null), ("GPS WP NEXT ID", null),
        ("COM ACTIVE FREQ IDENT:1", null), ("COM ACTIVE FREQ TYPE:1", null),
        ("ENGINE TYPE", "Enum"), ("NUMBER OF ENGINES", "Number"),
        ("INDICATED ALTITUDE", "feet"), ("PLANE ALT ABOVE GROUND", "feet"),
        ("AIRSPEED INDICATED", "knots"), ("GROUND VELOCITY", "knots"), ("VERTICAL SPEED", "feet per minute"),
        ("PLANE HEADING DEGREES MAGNETIC", "degrees"), ("PLANE LATITUDE", "degrees"), ("PLANE LONGITUDE", "degrees"),
        ("SIM ON GROUND", "Bool"), ("GENERAL ENG COMBUSTION:1", "Bool"), ("GENERAL ENG RPM:1", "rpm"),
        ("FUEL TOTAL QUANTITY", "gallons"), ("ENG FUEL FLOW GPH:1", "gallons per hour"),
        ("FLAPS HANDLE INDEX", "Number"), ("FLAPS NUM HANDLE POSITIONS", "Number"),
        ("GEAR TOTAL PCT EXTENDED", "percent"), ("BRAKE PARKING POSITION", "Bool"),
        ("ELEVATOR TRIM POSITION", "degrees"),
        ("AUTOPILOT MASTER", "Bool"), ("AUTOPILOT ALTITUDE LOCK VAR", "feet"), ("AUTOPILOT HEADING LOCK DIR", "degrees"),
        ("STALL WARNING", "Bool"), ("OVERSPEED WARNING", "Bool"),
        ("AMBIENT WIND VELOCITY", "knots"), ("AMBIENT WIND DIRECTION", "degrees"), ("AMBIENT TEMPERATURE", "celsius"),
        ("ELECTRICAL MASTER BATTERY", "Bool"), ("AVIONICS MASTER SWITCH", "Bool"),
        ("LIGHT BEACON", "Bool"), ("LIGHT LANDING", "Bool"), ("LIGHT TAXI", "Bool"), ("LIGHT NAV", "Bool"),
        ("LIGHT STROBE", "Bool"), ("PITOT HEAT", "Bool"),
        ("GENERAL ENG MIXTURE LEVER POSITION:1", "percent"), ("GENERAL ENG THROTTLE LEVER POSITION:1", "percent"),
        ("GPS IS ACTIVE FLIGHT PLAN", "Bool"), ("GPS WP DISTANCE", "meters"), ("GPS WP ETE", "seconds"),
        ("GPS ETE", "seconds"), ("GPS WP DESIRED TRACK", "degrees"), ("GPS WP BEARING", "degrees"),
        ("GPS GROUND MAGNETIC TRACK", "degrees"), ("GPS WP CROSS TRK", "meters"),
        ("GPS FLIGHT PLAN WP INDEX", "Number"), ("GPS FLIGHT PLAN WP COUNT", "Number"),
        ("SEA LEVEL PRESSURE", "millibars"), ("KOHLSMAN SETTING MB:1", "millibars"), ("KOHLSMAN SETTING HG:1", "inHg"),
        ("COM ACTIVE FREQUENCY:1", "Frequency BCD16"), ("COM STANDBY FREQUENCY:1", "Frequency BCD16"),
        ("COM ACTIVE FREQUENCY:2", "Frequency BCD16"), ("COM STANDBY FREQUENCY:2", "Frequency BCD16"),
        ("TRANSPONDER CODE:1", "BCO16"));

    /// <summary>
    /// Five design speeds in knots, then the maximum rated engine RPM.
    /// </summary>
    public static void RegisterMusterwerte(SimConnect sim) => Anmelden<MusterwerteBlock>(sim, DataDefinition.Musterwerte,
        ("DESIGN SPEED VS0", "knots"), ("DESIGN SPEED VS1", "knots"), ("DESIGN SPEED VC", "knots"),
        ("DESIGN TAKEOFF SPEED", "knots"), ("DESIGN SPEED CLIMB", "knots"), ("MAX RATED ENGINE RPM", "rpm"));

    /// <summary>
    /// ZusatzwerteBlock needs five doubles in this order. The precipitation mask arrives as a
    /// double like the rest.
    /// </summary>
    public static void RegisterZusatzwerte(SimConnect sim) => Anmelden<ZusatzwerteBlock>(sim, DataDefinition.Zusatzwerte,
        ("TOTAL WEIGHT", "pounds"), ("MAX GROSS WEIGHT", "pounds"), ("AMBIENT IN CLOUD", "Bool"),
        ("AMBIENT PRECIP STATE", "Mask"), ("STRUCTURAL ICE PCT", "percent"));

    /// <summary>
    /// Aileron and rudder trim in percent, then the elevator trim limits in degrees, the same unit
    /// as ELEVATOR TRIM POSITION in Register.
    /// </summary>
    public static void RegisterTrimmwerte(SimConnect sim) => Anmelden<TrimmwerteBlock>(sim, DataDefinition.Trimmwerte,
        ("AILERON TRIM PCT", "percent"), ("RUDDER TRIM PCT", "percent"),
        ("ELEVATOR TRIM UP LIMIT", "degrees"), ("ELEVATOR TRIM DOWN LIMIT", "degrees"));

    /// <summary>
    /// Magnetic variation alone, for the single double in KartenwerteBlock.
    /// </summary>
    public static void RegisterKartenwerte(SimConnect sim) => Anmelden<KartenwerteBlock>(sim, DataDefinition.Kartenwerte,
        ("MAGVAR", "degrees"));

    /// <summary>
    /// NAV frequencies are requested in MHz as plain numbers, unlike the BCD16 COM values in
    /// Register. The CDI and GSI needle values come as Number.
    /// </summary>
    public static void RegisterNavwerte(SimConnect sim) => Anmelden<NavwerteBlock>(sim, DataDefinition.Navwerte,
        ("NAV ACTIVE FREQUENCY:1", "MHz"), ("NAV STANDBY FREQUENCY:1", "MHz"), ("NAV ACTIVE FREQUENCY:2", "MHz"),
        ("NAV HAS NAV:1", "Bool"), ("NAV HAS LOCALIZER:1", "Bool"), ("NAV HAS GLIDE SLOPE:1", "Bool"),
        ("NAV CDI:1", "Number"), ("NAV GSI:1", "Number"));

    /// <summary>
    /// Brake, spoiler and propeller positions in percent, then the engine 1 fuel pump switch as 0
    /// or 1.
    /// </summary>
    public static void RegisterSteuerwerte(SimConnect sim) => Anmelden<SteuerwerteBlock>(sim, DataDefinition.Steuerwerte,
        ("BRAKE LEFT POSITION", "percent"), ("BRAKE RIGHT POSITION", "percent"), ("SPOILERS HANDLE POSITION", "percent"),
        ("GENERAL ENG PROPELLER LEVER POSITION:1", "percent"), ("GENERAL ENG FUEL PUMP SWITCH:1", "Bool"));

    /// <summary>
    /// Only engine 1 is read for N1, as for manifold pressure below.
    /// </summary>
    public static void RegisterLeistungswerte(SimConnect sim) => Anmelden<LeistungswerteBlock>(sim, DataDefinition.Leistungswerte,
        ("TURB ENG N1:1", "percent"));

    public static void RegisterLadedruckwerte(SimConnect sim) => Anmelden<LadedruckwerteBlock>(sim, DataDefinition.Ladedruckwerte,
        ("ENG MANIFOLD PRESSURE:1", "inHg"));

    /// <summary>
    /// Capacity is in gallons, the same unit as FUEL TOTAL QUANTITY in Register.
    /// </summary>
    public static void RegisterTankwerte(SimConnect sim) => Anmelden<TankwerteBlock>(sim, DataDefinition.Tankwerte,
        ("FUEL TOTAL CAPACITY", "gallons"));
}

/*
 * Runs SimConnectConnection against the Simulator class of the test project. Send queues messages
 * for the connection, Log records each call the connection makes, and the static Simulator.Running
 * tells the connection whether a simulator is present. Each test connects, feeds messages, then
 * waits for events or log lines, because the connection handles messages on its own thread. The
 * tests cover the data blocks that make up one AircraftState, paged airport lists, airport detail
 * followed by ILS lookups, writes to the simulator and the behaviour without a simulator.
 */
using System.Collections.Concurrent;
using FlightHelper.Core.Model;
using FlightHelper.Sim;
using Microsoft.FlightSimulator.SimConnect;

namespace FlightHelper.Tests;

/// <summary>Die Verbindung zum Simulator, den hier der Stand-in aus stubs/SimConnect spielt.</summary>
public sealed class SimConnectConnectionTests : IDisposable
{
    private readonly Simulator _sim = new();
    private readonly SimConnectConnection _con = new();

    /// <summary>
    /// xUnit makes a new instance per test, so each test gets its own simulator and connection;
    /// Dispose clears the static again.
    /// </summary>
    public SimConnectConnectionTests() => Simulator.Running = _sim;

    public void Dispose()
    {
        _con.Dispose();
        Simulator.Running = null;
    }

    /// <summary>
    /// Polls for up to five seconds and fails the test if the condition never holds.
    /// </summary>
    private static void Warte(Func<bool> bedingung) => Assert.True(SpinWait.SpinUntil(bedingung, 5000));

    private void Verbinden()
    {
        // The open message is queued before Start so the connection finds it as soon as it begins
        // to read.
        _sim.Send(new SIMCONNECT_RECV_OPEN());
        _con.Start();
        Warte(() => _con.Status == SimConnectionStatus.Connected);
    }

    /// <summary>
    /// Wraps one block in a data message whose request id tells the connection which block it is.
    /// </summary>
    private void Daten(DataRequest anfrage, object block) =>
        _sim.Send(new SIMCONNECT_RECV_SIMOBJECT_DATA { dwRequestID = (uint)anfrage, dwData = [block] });

    /// <summary>
    /// Wraps facility data of the given type under the request id the connection used.
    /// </summary>
    private void Anlage(SIMCONNECT_FACILITY_DATA_TYPE art, object daten, uint anfrage) =>
        _sim.Send(new SIMCONNECT_RECV_FACILITY_DATA { Type = (uint)art, Data = [daten], UserRequestId = anfrage });

    [Fact]
    public void Datenbloecke_ergeben_den_Flugzeugzustand_bis_der_Simulator_endet()
    {
        var zustaende = new ConcurrentQueue<AircraftState>();
        _con.StateChanged += (_, z) => zustaende.Enqueue(z);
        Verbinden();
        // Each block registers one simulation variable per field.
        var bloecke = _sim.Log.Where(l => l.StartsWith("RegisterDataDefineStruct ")).Select(l => l.Split(' ')).ToList();
        // Ten blocks: SimVarBlock plus the nine further blocks sent below.
        Assert.Equal(10, bloecke.Count);
        foreach (var b in bloecke)
            Assert.Equal(typeof(SimVarBlock).Assembly.GetType("FlightHelper.Sim." + b[2])!.GetFields().Length,
                _sim.Log.Count(l => l.StartsWith($"AddToDataDefinition {b[1]} ")));

        Daten(DataRequest.Musterwerte, new MusterwerteBlock { Vs0 = 48 });
        Daten(DataRequest.Zusatzwerte, new ZusatzwerteBlock { InWolke = 1 });
        Daten(DataRequest.Trimmwerte, new TrimmwerteBlock { Querruder = 5 });
        Daten(DataRequest.Kartenwerte, new KartenwerteBlock { Missweisung = 2.5 });
        Daten(DataRequest.Navwerte, new NavwerteBlock { Nav1Aktiv = 110.3, HatGleitweg = 1 });
        Daten(DataRequest.Steuerwerte, new SteuerwerteBlock { Kraftstoffpumpe = 1 });
        Daten(DataRequest.Leistungswerte, new LeistungswerteBlock { N1 = 90 });
        Daten(DataRequest.Ladedruckwerte, new LadedruckwerteBlock { Ladedruck = 24 });
        Daten(DataRequest.Tankwerte, new TankwerteBlock { Fassungsvermoegen = 56 });
        // The main block is sent last, and the test expects exactly one state event for all ten
        // blocks. The title is trimmed, and COM frequencies arrive as BCD without the leading 1:
        // 0x1830 is 118.30 MHz and 0x2190 is 121.90. Transponder 0x7000 reads as 7000, and 3704 m
        // is 2 NM.
        Daten(DataRequest.AircraftState, new SimVarBlock
        {
            Title = " C172 ", OnGround = 1, Com1ActiveBcd = 0x1830, Com1StandbyBcd = 0x2190, TransponderBco = 0x7000,
            GpsWpDistanceMeters = 3704, GpsWpEteSeconds = 90,
        });
        Warte(() => zustaende.Count == 1);
        var z = zustaende.Single();
        Assert.Equal([48, 5, 2.5, 110.3, 90, 24, 56, 2], [z.StallSpeedLandingKnots, z.AileronTrimPercent,
            z.MagneticVariationDegrees, z.Nav1ActiveMhz, z.TurbineN1Percent, z.ManifoldPressureInHg, z.FuelCapacityGallons, z.NextWaypointDistanceNm]);
        Assert.True(z.InCloud && z.Nav1HasGlideSlope && z.FuelPumpOn && z.OnGround);
        Assert.Equal(("C172", "7000", 90.0), (z.Title, z.TransponderCode, z.NextWaypointEte.TotalSeconds));
        Assert.Equal(118.3, z.Com1ActiveMhz, 6);
        Assert.Equal(121.9, z.Com1StandbyMhz, 6);

        // An exception message shows up in LastError with its index.
        _sim.Send(new SIMCONNECT_RECV_EXCEPTION { dwIndex = 3 });
        Warte(() => _con.LastError?.Contains("Index 3") == true);
        // After the quit message the connection goes back to Connecting and refuses writes.
        _sim.Send(new SIMCONNECT_RECV_QUIT());
        Warte(() => _con.Status == SimConnectionStatus.Connecting);
        Assert.False(_con.CanWrite);
    }

    [Fact]
    public void Platzliste_kommt_einmal_nach_der_letzten_Seite()
    {
        var listen = new ConcurrentQueue<IReadOnlyList<AirportInfo>>();
        _con.AirportsReceived += (_, l) => listen.Enqueue(l);
        Verbinden();
        _con.RequestNearbyAirports();
        Warte(() => _sim.Log.Contains("RequestFacilitiesList AIRPORT AirportList"));
        // Two pages, numbered 0 and 1 out of 2; the list is expected once, holding both pages with
        // their idents trimmed.
        for (uint seite = 0; seite < 2; seite++)
            _sim.Send(new SIMCONNECT_RECV_AIRPORT_LIST
            {
                dwEntryNumber = seite, dwOutOf = 2,
                rgData = [new SIMCONNECT_DATA_FACILITY_AIRPORT { Ident = $"LSZ{seite} ", Region = "LS" }],
            });
        Warte(() => listen.Count == 1);
        Assert.Equal(["LSZ0", "LSZ1"], listen.Single().Select(p => p.Ident));
    }

    [Fact]
    public void Platzdetail_und_danach_die_Landehilfe_je_Pistenende()
    {
        var details = new ConcurrentQueue<AirportDetail>();
        _con.AirportDetailReceived += (_, d) => details.Enqueue(d);
        Verbinden();
        _con.RequestAirportDetail("LFSB", "LF");
        Warte(() => _sim.Log.Contains("RequestFacilityData Airport AirportDetail LFSB LF"));
        // Every facility message for the detail carries this request id, and the end message
        // completes the detail.
        var platz = (uint)FacilityRequest.AirportDetail;
        // The trailing NUL in the name is removed.
        Anlage(SIMCONNECT_FACILITY_DATA_TYPE.AIRPORT, new AirportFacility { Icao = "LFSB", Name = "BASEL\0" }, platz);
        Anlage(SIMCONNECT_FACILITY_DATA_TYPE.RUNWAY, new RunwayFacility
            { PrimaryNumber = 15, SecondaryNumber = 33, HeadingTrue = 154, PrimaryIlsIcao = "ILFS", PrimaryIlsRegion = "LF" }, platz);
        Anlage(SIMCONNECT_FACILITY_DATA_TYPE.RUNWAY, new RunwayFacility
            { PrimaryNumber = 8, SecondaryNumber = 26, HeadingTrue = 84, SecondaryIlsIcao = "IBLM", SecondaryIlsRegion = "LF" }, platz);
        // Frequency type 6 maps to Tower, and 118 300 000 Hz is 118.3 MHz.
        Anlage(SIMCONNECT_FACILITY_DATA_TYPE.FREQUENCY, new FrequencyFacility { Type = 6, FrequencyHz = 118_300_000, Name = "TOWER" }, platz);
        _sim.Send(new SIMCONNECT_RECV_FACILITY_DATA_END { RequestId = platz });
        Warte(() => details.Count == 1);
        var d = details.Single();
        Assert.Equal(("LFSB", "BASEL", "15 / 33", FrequencyKind.Tower), (d.Ident, d.Name, d.Runways[0].Name, d.Frequencies.Single().Kind));
        // After the detail, the connection requests each runway end that has an ILS ident, here
        // two; IBLM goes out under request id 1001.
        Warte(() => _sim.Log.Count(l => l.StartsWith("RequestFacilityData Ils")) == 2);
        Assert.Contains("RequestFacilityData Ils 1001 IBLM LF", _sim.Log);

        // The ILS reply arrives as VOR facility data under that id. It fills in the second
        // runway's secondary end and raises a second detail event; 110 300 000 Hz is 110.3 MHz.
        Anlage(SIMCONNECT_FACILITY_DATA_TYPE.VOR, new IlsFacility
        {
            FrequencyHz = 110_300_000, LandingSystemCategory = 1, HasGlideSlope = 1, GlideSlope = 3,
            IsTrueReferenced = 1, Localizer = 264, Name = "BASEL ILS 26",
        }, 1001);
        Warte(() => details.Count == 2);
        var ils = details.Last().Runways[1].SecondaryIls!;
        Assert.Equal(("IBLM", 110.3, 264.0, true, Landesystemart.Cat1), (ils.Kennung, ils.Megahertz, ils.LandekursWahr, ils.HatGleitweg, ils.Art));
    }

    [Fact]
    public void Einstellungen_senden_Ereignis_und_Wert()
    {
        Verbinden();
        _con.RequestNearbyAirports();
        _con.SetAltimeter(1013.25);
        _con.SetComStandby(121.9);
        _con.SetNavStandby(110.3);
        _con.SetTransponder("7000");
        // A transponder code with a digit above 7 is refused at once and is never sent.
        Assert.Throws<ArgumentException>(() => _con.SetTransponder("7080"));
        Warte(() => _sim.Log.Count(l => l.StartsWith("TransmitClientEvent")) == 4);
        // Sent from the connection's thread, in turn after the airport request queued before them.
        Assert.Equal("RequestFacilitiesList AIRPORT AirportList", _sim.Log.First(l => l.StartsWith("RequestFacilities") || l.StartsWith("Transmit")));
        // The altimeter goes out as 1013.25 · 16 = 16212 and frequencies go out in hertz. Squawk
        // 7000 goes out as BCD 0x7000 = 28672.
        Assert.Equal(["TransmitClientEvent KOHLSMAN_SET 16212", "TransmitClientEvent COM_STBY_RADIO_SET_HZ 121900000",
            "TransmitClientEvent NAV1_STBY_SET_HZ 110300000", "TransmitClientEvent XPNDR_SET 28672"],
            _sim.Log.Where(l => l.StartsWith("TransmitClientEvent")));
    }

    [Fact]
    public void Ohne_Simulator_bleibt_sie_beim_Verbinden()
    {
        // Without a simulator, the connection keeps trying to connect and writes throw
        // InvalidOperationException.
        Simulator.Running = null;
        _con.Start();
        // The pause gives the connection's thread time to try and fail.
        Thread.Sleep(300);
        Assert.Equal(SimConnectionStatus.Connecting, _con.Status);
        Assert.Throws<InvalidOperationException>(() => _con.SetAltimeter(1013));
    }
}

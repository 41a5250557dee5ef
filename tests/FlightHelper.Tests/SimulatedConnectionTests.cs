/*
 * Exercises SimulatedConnection in two ways. First, a live run raises status and state events
 * until it is stopped. Second, a paused demo flight is moved only by Vorspulen, so its positions,
 * airport replies and setting changes can be checked deterministically. The live part collects
 * events in concurrent queues and polls them with SpinWait, so the events can arrive while the
 * test thread waits.
 */
using System.Collections.Concurrent;
using FlightHelper.Core.Model;
using FlightHelper.Core.Sim;
using FlightHelper.Sim;

namespace FlightHelper.Tests;

public class SimulatedConnectionTests
{
    [Fact]
    public void Demoflug_meldet_Status_und_fliegt_die_Strecke()
    {
        var status = new ConcurrentQueue<SimConnectionStatus>();
        var zustaende = new ConcurrentQueue<AircraftState>();
        using (var live = new SimulatedConnection())
        {
            live.StatusChanged += (_, s) => status.Enqueue(s);
            live.StateChanged += (_, z) => zustaende.Enqueue(z);
            live.Start();
            // Waits up to 5000 ms for at least two states; the assertion fails if the live run
            // produces fewer in that time.
            Assert.True(SpinWait.SpinUntil(() => zustaende.Count >= 2, 5000));
            live.Stop();
        }
        // Checked after the using block has disposed the connection: the status sequence must be
        // exactly Connected then Disconnected, with nothing raised by disposal.
        Assert.Equal([SimConnectionStatus.Connected, SimConnectionStatus.Disconnected], status);
        Assert.Equal(Demoflug.Titel, zustaende.First().Title);

        // A paused connection does not advance on its own, so only the Vorspulen calls below
        // change its state.
        using var demo = new SimulatedConnection("Test", angehalten: true);
        demo.Vorspulen(100);
        var rollen = demo.CurrentState!;
        demo.Vorspulen(400);
        var reise = demo.CurrentState!;
        // Advancing is cumulative: after 100 the aircraft is still rolling, and after 500 in total
        // it is airborne above 1000 ft AGL.
        Assert.True(rollen.OnGround && !reise.OnGround && reise.AltitudeAglFeet > 1000);
        Assert.True(reise.LongitudeDegrees > rollen.LongitudeDegrees + 0.05);
    }

    [Fact]
    public void Demoflug_liefert_Plaetze_und_Details_und_uebernimmt_Einstellungen()
    {
        using var demo = new SimulatedConnection("Test", angehalten: true);
        IReadOnlyList<AirportInfo>? plaetze = null;
        AirportDetail? detail = null;
        demo.AirportsReceived += (_, p) => plaetze = p;
        demo.AirportDetailReceived += (_, d) => detail = d;
        demo.RequestNearbyAirports();
        demo.RequestAirportDetail("LFSB", "LF");
        Assert.Contains(plaetze!, p => p.Ident == "LFSB");
        Assert.Equal(["15 / 33", "08 / 26"], detail!.Runways.Select(r => r.Name));
        Assert.Equal(["ILFS", "IBLM"], new[] { detail.Runways[0].PrimaryIls!.Kennung, detail.Runways[1].SecondaryIls!.Kennung });
        Assert.Equal([FrequencyKind.Atis, FrequencyKind.Tower, FrequencyKind.Ground], detail.Frequencies.Select(f => f.Kind));

        demo.SetAltimeter(1200);
        demo.SetComStandby(121.9);
        demo.SetTransponder("7-0-0-0");
        // The settings only show up in CurrentState after advancing; the transponder input
        // "7-0-0-0" comes back as "7000".
        demo.Vorspulen(16);
        var z = demo.CurrentState!;
        Assert.Equal((1100.0, 121.9, "7000"), (z.AltimeterSettingHpa, z.Com1StandbyMhz, z.TransponderCode));
    }
}

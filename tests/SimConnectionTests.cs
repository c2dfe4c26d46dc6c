/*
 * Connects the static P2ASIM to an XPlaneStandIn answering on a local UDP port and seeded with
 * clock, COM, audio, avionics and NAV OBS values. Each test connects and then polls with Until,
 * because values arrive asynchronously rather than on the call that set them. Writes are checked
 * through P2ASIM's own view and again in the values the XPlaneStandIn holds. Dispose disconnects
 * and closes that instance, so the next test starts unconnected.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using P2ADataLinq;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.SIM.XPConnect;
using Xunit;

// P2ASIM is static: its tests stay in this one class, which xunit runs one at a time; the
// collection keeps other users of the static AppSettings from running alongside.
[Collection("AppSettings")]
public class SimConnectionTests : IDisposable
{
    private const string Radio = "sim/cockpit2/radios/actuators/";

    /// <summary>
    /// Times are seconds after midnight: 14*3600+30*60 = 52200 is read back as "14:30" and 77400 as
    /// "21:30Z". COM values are in kHz, so 118250 shows as "118.250".
    /// </summary>
    private readonly XPlaneStandIn xplane = new XPlaneStandIn(new Dictionary<string, float>
    {
        ["sim/time/local_time_sec"] = 14 * 3600 + 30 * 60, ["sim/time/zulu_time_sec"] = 21 * 3600 + 30 * 60,
        [Radio + "com1_frequency_hz_833"] = 118250, [Radio + "com1_standby_frequency_hz_833"] = 119000,
        [Radio + "audio_com_selection"] = 6, ["sim/cockpit2/switches/avionics_power_on"] = 1,
        [Radio + "nav_obs_deg_mag_pilot[0]"] = 90, [Radio + "nav_obs_deg_mag_pilot[1]"] = 270,
    });

    public SimConnectionTests()
    {
        // xunit makes a new instance for each test, so these are set before every Connect and
        // point it at this instance's port.
        AppSettings.XPlaneIPAddress = "127.0.0.1";
        AppSettings.XPlaneUDPPort = xplane.Port;
    }

    public void Dispose()
    {
        // Disconnecting first stops the static connection from lasting into the next test after
        // this instance's port has closed.
        P2ASIM.Disconnect();
        xplane.Dispose();
    }

    internal static async Task Until(Func<bool> condition)
    {
        // Checks at most 50 times, 100 ms apart, which is about five seconds. The final assert
        // reports the condition if it never came true.
        for (int i = 0; i < 50 && !condition(); i++) await Task.Delay(100);
        Assert.True(condition());
    }

    [Fact]
    public async Task FollowsTheClock()
    {
        Assert.True(await P2ASIM.Connect());
        Assert.True(P2ASIM.IsConnected);
        Assert.Equal("XP", P2ASIM.SIMVersion);
        await Until(() => P2ASIM.LocalTime == "14:30");
        Assert.Equal(14, P2ASIM.LocalTimeHr);
        await Until(() => P2ASIM.ZuluTime == "21:30Z");
    }

    [Fact]
    public async Task TunesComAndTransponderInTheSimulator()
    {
        Assert.True(await P2ASIM.Connect());
        var radios = P2ASIM.radioStack;
        await Until(() => radios.IsOperative && radios.ActiveComFreqStr == "118.250");

        radios.SetStbyComFreq("121.900");
        radios.SetStbyComFreq("tower");          // not a frequency: ignored
        // The ignored "tower" leaves the standby frequency at 121900.
        await Until(() => radios.StbyComFreqInt == 121900);
        radios.SwapComFreq();
        await Until(() => radios.ActiveComFreqStr == "121.900" && radios.StbyComFreqInt == 118250);
        // The swap is written to the simulator's active COM value, not only held in radioStack.
        Assert.Equal(121900, xplane[Radio + "com1_frequency_hz_833"]);

        radios.XPDRCode = 4521;
        radios.XPDRMode = XPDRMode.Alt;
        await Until(() => radios.XPDRCodeStr == "4521" && radios.XPDRMode == XPDRMode.Alt);
        // Setting XPDRMode.Alt reaches the simulator as 3.
        Assert.Equal(3, xplane[Radio + "transponder_mode"]);
    }

    [Fact]
    public async Task AutopilotWritesReachTheSimulator()
    {
        Assert.True(await P2ASIM.Connect());
        const string apHeading = "sim/cockpit2/autopilot/heading_dial_deg_mag_pilot";
        var heard = new List<float>();
        // Callbacks add to the list while Until reads it, so both sides lock it.
        P2ASIM.xpConnect.Subscribe(new DataRefElement { DataRef = apHeading, Frequency = 1 }, 5, (d, v) => { lock (heard) heard.Add(v); });
        var obs = new Dictionary<int, float>();
        // This subscribes to indices 0 and 1. ExtractArrayId gives each callback's index, so obs
        // should end as {0: 90, 1: 270}, matching the seeded OBS values.
        P2ASIM.xpConnect.SubscribeToArray(Radio + "nav_obs_deg_mag_pilot", 5, 0, 1, (d, v) => { lock (obs) obs[P2ASIM.xpConnect.ExtractArrayId(d)] = v; });

        P2ASIM.xpConnect.SetDataRefValue(apHeading, 270);
        await Until(() => { lock (heard) return heard.Contains(270); });
        Assert.Equal(270, xplane[apHeading]);
        Assert.Equal(270, P2ASIM.xpConnect.GetDataRef(apHeading).Value);
        await Until(() => { lock (obs) return obs.Count == 2 && obs[0] == 90 && obs[1] == 270; });
        Assert.Equal("Wind shear failure", DataRefs.OperationFailuresRelWindShear.Description);
    }

    [Fact]
    public async Task DisconnectingAndNoSimulatorLeaveItUnconnected()
    {
        Assert.True(await P2ASIM.Connect());
        P2ASIM.Disconnect();
        Assert.False(P2ASIM.IsConnected);
        Assert.False(P2ASIM.radioStack.IsConnected);
        Assert.False(P2ASIM.CheckConnected());

        xplane.Dispose();                           // nothing answers on that port any more
        Assert.False(await P2ASIM.Connect());      // no X-Plane, and FSUIPC finds no simulator
        Assert.False(P2ASIM.IsConnected);
        Assert.False(P2ASIM.CheckConnected());
        Assert.False(P2ASIM.SetFltPlanPath("EGLL-KJFK.FLT"));   // SimConnect finds no simulator
    }
}

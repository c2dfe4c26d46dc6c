/*
 * Serves X-Plane datarefs over UDP at a local port and checks that, once P2ASIM connects,
 * DataMgr.userAcft tracks position, heading, altitude, ground speed and the on-ground flag,
 * converting units. A second test expects FSUIPC detection to find no simulator.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using P2ADataLinq;
using P2ADataLinq.Data;
using Xunit;

// Through the model: the aircraft followed in DataMgr.userAcft and the
// FSUIPC detection.
[Collection("AppSettings")]
public class SimAcftTests : IDisposable
{
    private const string Pos = "sim/flightmodel/position/", OnGround = "sim/flightmodel/failures/onground_any";

    private readonly XPlaneStandIn xplane = new XPlaneStandIn(new Dictionary<string, float>
    {
        [Pos + "latitude"] = 47.45f, [Pos + "longitude"] = -122.31f, [Pos + "elevation"] = 130,
        [Pos + "mag_psi"] = 160, [Pos + "groundspeed"] = 5, [OnGround] = 1,
    });

    public SimAcftTests()
    {
        AppSettings.XPlaneIPAddress = "127.0.0.1";
        AppSettings.XPlaneUDPPort = xplane.Port;
        // A fresh UserAcft keeps values from earlier tests out of these checks.
        DataMgr.userAcft = new UserAcft();
    }

    public void Dispose()
    {
        // The connection is closed before the UDP endpoint it reads from is disposed.
        P2ASIM.Disconnect();
        xplane.Dispose();
    }

    [Fact]
    public async Task UserAcftFollowsTheSimulator()
    {
        Assert.True(await P2ASIM.Connect());
        var acft = DataMgr.userAcft;
        // 130 m is 426.5 feet, shown rounded to 427.
        await SimConnectionTests.Until(() => acft.OnGround && acft.MagHeading == 160 && acft.AltMSL == 427);   // 130 m
        Assert.Equal(47.45, acft.Latitude, 4);
        Assert.Equal(-122.31, acft.Longitude, 4);
        // 5 m/s is 9.72 knots.
        Assert.Equal(9.7, acft.GS, 1);                                                       // 5 m/s in knots

        xplane[Pos + "latitude"] = 47.5f;
        xplane[Pos + "elevation"] = 1000;
        xplane[Pos + "mag_psi"] = 175;
        xplane[Pos + "groundspeed"] = 60;
        xplane[OnGround] = 0;
        // 1000 m is 3280.8 feet, rounded to 3281.
        await SimConnectionTests.Until(() => !acft.OnGround && acft.MagHeading == 175 && acft.AltMSL == 3281 && Math.Abs(acft.Latitude - 47.5) < 1e-4);
        // 60 m/s is 116.63 knots.
        Assert.Equal(116.6, acft.GS, 1);
    }

    [Fact]
    public void NoFSUIPCSimulatorDetectedWhenNoneRuns()
    {
        var info = SimDetector.DetectFSUIPCType();
        Assert.Null(info.Type);
        Assert.Null(info.Name);
    }
}

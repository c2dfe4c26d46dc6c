using System;
using System.Text;
using P2ADataLinq.SIM.XPConnect;
using Xunit;

public class XPDatagramTests
{
    [Fact]
    public void RrefSubscriptionPacketHasXPlaneLayout()
    {
        var dg = new XPDatagram();
        dg.Add("RREF");
        dg.Add(5);
        dg.Add(42);
        dg.Add("sim/flightmodel/position/latitude");
        dg.FillTo(413);

        byte[] b = dg.Get();
        Assert.Equal(413, b.Length);
        Assert.Equal("RREF\0", Encoding.ASCII.GetString(b, 0, 5));
        Assert.Equal(5, BitConverter.ToInt32(b, 5));
        Assert.Equal(42, BitConverter.ToInt32(b, 9));
        Assert.Equal("sim/flightmodel/position/latitude", Encoding.ASCII.GetString(b, 13, 33));
        Assert.Equal(0, b[46]);
        Assert.Equal(0, b[412]);
    }
}

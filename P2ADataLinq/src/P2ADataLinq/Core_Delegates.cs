/*
 * Declares a property-change event handler signature and an enum of simulator platforms that
 * defaults to Unknown.
 */
using BeatlesBlog.SimConnect;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    public delegate void Data_PropertyChangedEventHandler(object sender, Data_PropertyChangedEventArgs e);

    public enum SimFamily
    {
        Unknown = 0,
        FSX,
        FSXSteam,
        Prepar3D,
        MSFS,
        P3Dv6,
        XPlane
    }
}

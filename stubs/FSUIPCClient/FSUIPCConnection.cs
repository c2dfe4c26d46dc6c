// Stand-in for FSUIPCClient (namespace FSUIPC; not served by any registry here), a client of a
// running flight simulator. Plain: no simulator runs, so Open throws IOException and IsOpen stays
// false; Process and the weather calls throw InvalidOperationException (not open). An Offset<T>
// only holds its value locally. No caller catches a specific type: they catch Exception or check
// IsOpen first.
using System;
using System.IO;

namespace FSUIPC
{
    public static class FSUIPCConnection
    {
        public static bool IsOpen => false;

        public static WeatherServices WeatherServices { get; } = new WeatherServices();

        public static void Open() => throw new IOException("No flight simulator is running to connect to.");

        public static void Close() { }

        public static void Process(string dataGroupName) => throw NotOpen();

        internal static Exception NotOpen() => new InvalidOperationException("The connection to the simulator is not open.");
    }

    public class Offset<T>
    {
        public Offset(string dataGroupName, int address) : this(dataGroupName, address, 0) { }

        // A byte[] offset starts as that many zero bytes; every other type starts at its default.
        public Offset(string dataGroupName, int address, int arrayOrStringLength)
        {
            if (typeof(T) == typeof(byte[])) Value = (T)(object)new byte[arrayOrStringLength];
        }

        public T Value { get; set; }
    }

    public class WeatherServices
    {
        internal WeatherServices() { }

        public FsWeather GetWeatherAtLocation(double latitude, double longitude) => throw FSUIPCConnection.NotOpen();

        public FsWeather GetGlobalWeather() => throw FSUIPCConnection.NotOpen();

        public string GetMetarAtLocation(string icaoCode) => throw FSUIPCConnection.NotOpen();
    }

    // Weather read from the simulator; none is ever read, so it has no members.
    public class FsWeather
    {
    }

    /// <summary>The state of an AI aircraft; only named (a controller-preference record holds one).</summary>
    public enum AITrafficStatus { }
}

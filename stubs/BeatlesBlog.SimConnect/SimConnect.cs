// Stand-in for BeatlesBlog.SimConnect (not served by any registry here), a client of a running
// flight simulator. Plain: no simulator runs, so Open throws IOException (the caller catches
// Exception) and nothing is sent.
using System;
using System.IO;

namespace BeatlesBlog.SimConnect
{
    public class SimConnect
    {
        public void Open(string appName) => throw new IOException("No flight simulator is running to connect to.");

        public void FlightPlanLoad(string flightPlanFile) => throw new InvalidOperationException("The connection to the simulator is not open.");

        public void Close() { }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using Xunit;

namespace WelmeDor.Tests
{
    /// <summary>
    /// What the ATC test classes share: the aircraft in the X-Plane stand-in (with the given datarefs), the program's
    /// connection to it and the channels, and what the controllers say.
    /// </summary>
    public abstract class AtcTestBase : IDisposable
    {
        protected const string Radio = "sim/cockpit2/radios/actuators/", Pos = "sim/flightmodel/position/";
        protected readonly XPlaneStandIn xplane;
        protected readonly List<SpeechExchange> atcSaid = new List<SpeechExchange>();

        /// <summary>Adds the test airport (once), connects as the program does and waits until <paramref name="ready"/>.</summary>
        protected AtcTestBase(Action addAirport, Dictionary<string, float> datarefs, Func<bool> ready)
        {
            addAirport();
            xplane = new XPlaneStandIn(datarefs);
            AppSettings.XPlaneIPAddress = "127.0.0.1";
            AppSettings.XPlaneUDPPort = xplane.Port;
            var profile = new AircraftProfile { Name = "Test", callSignType = CallSignType.GA, GACallSign = "Cessna", TailNumber = "N123AB", ClimbRate = 1000 };
            AircraftProfileMgr.CurrentAcftProfile = DataMgr.userAcft.acftProfile = profile;
            CallSignMgr.InitCallSign(profile);
            Assert.True(P2ASIM.Connect().Result);
            DataMgr.FltStateMgr.Start();
            Until(ready);
            ComChannelMgr.Connect();
            SpeechExchangeMgr.SpeechExchangeEvent += OnExchange;
        }

        /// <summary>The datarefs of the aircraft on the ground at the place and heading given, avionics on, COM1 selected and tuned.</summary>
        protected static Dictionary<string, float> OnTheGround(double lat, double lon, float heading, int com1Hz) => new Dictionary<string, float>
        {
            [Pos + "latitude"] = (float)lat, [Pos + "longitude"] = (float)lon, [Pos + "mag_psi"] = heading, [Pos + "y_agl"] = 0,
            ["sim/flightmodel/failures/onground_any"] = 1, [Radio + "com1_frequency_hz_833"] = com1Hz, [Radio + "audio_com_selection"] = 6,
            ["sim/cockpit2/switches/avionics_power_on"] = 1,
        };

        /// <summary>
        /// Adds an airport with runways 27 and 09 (names with the prefix given) 0.01° east and west of it to both
        /// databases, and its controllers ("Icao Type") to the base one; its id.
        /// </summary>
        protected static long AddAirportWithControllers(DataFixture data, long id, string icao, double lat, double lon, string rwyPrefix, params (ATCCtlrType type, double freq)[] controllers)
        {
            long apt = data.AddApt(id, icao, lat, lon);
            foreach (bool baseDB in new[] { true, false })
            {
                data.Add(baseDB, DataFixture.Rwy(apt, icao, rwyPrefix + "27", 270, lat, lon + 0.01));
                data.Add(baseDB, DataFixture.Rwy(apt, icao, rwyPrefix + "09", 90, lat, lon - 0.01));
            }
            foreach (var (type, freq) in controllers)
                data.Add(true, new ATCController { Name = icao.Substring(0, 1) + icao.Substring(1).ToLower() + " " + type, type = (long)type, Frequency = freq, Airport_Id = apt, PositionLatitude = lat, PositionLongitude = lon });
            return apt;
        }

        public virtual void Dispose()
        {
            SpeechExchangeMgr.SpeechExchangeEvent -= OnExchange;
            ComChannelMgr.Disconnect();
            P2ASIM.Disconnect();
            DataMgr.FltStateMgr.Clear();   // as the program does when it disconnects
            xplane.Dispose();
        }

        private void OnExchange(SpeechExchangeEventType type, SpeechExchange exchange)
        {
            if (type == SpeechExchangeEventType.ATCSpeaking || type == SpeechExchangeEventType.AtcExchangeStarted)
                lock (atcSaid) atcSaid.Add(exchange);
        }

        protected static void Until(Func<bool> condition, int seconds = 5)
        {
            for (int i = 0; i < seconds * 10 && !condition(); i++) Thread.Sleep(100);
            Assert.True(condition());
        }

        /// <summary>The weather source is OPUS, read from a new folder whose file holds the METAR given (none when null).</summary>
        protected static string UseOpusWeather(string metar = null)
        {
            string folder = Path.Combine(Path.GetTempPath(), "opus-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            if (metar != null) File.WriteAllText(Path.Combine(folder, "OpusAltimeter.txt"), metar);
            AppSettings.OPUSWxFolder = folder;
            DataMgr.WxMgr.CurrentWeatherSource = WeatherSource.OPUS;
            return folder;
        }

        /// <summary>Types the call as the pilot and gives what the controller said back.</summary>
        protected string Call(string phrase)
        {
            lock (atcSaid) atcSaid.Clear();
            Assert.True(ComChannelMgr.speechRecognizer.InjectPilotSpeech(phrase));
            Until(() => { lock (atcSaid) return atcSaid.Count > 0; });
            lock (atcSaid) return atcSaid.Last().DisplayPhrase;
        }

        /// <summary>Tunes COM1 and waits until the channel answers as that controller.</summary>
        protected void Tune(int freqHz, ATCCtlrType type)
        {
            xplane[Radio + "com1_frequency_hz_833"] = freqHz;
            Until(() => ComChannelMgr.ActiveChannel?.ATC?._Type == type);
        }
    }
}

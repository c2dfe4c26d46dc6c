using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using P2ADataLinq;
using P2ADataLinq.Data;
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
        protected const string Radio = "sim/cockpit2/radios/actuators/";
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

        public virtual void Dispose()
        {
            SpeechExchangeMgr.SpeechExchangeEvent -= OnExchange;
            ComChannelMgr.Disconnect();
            P2ASIM.Disconnect();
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

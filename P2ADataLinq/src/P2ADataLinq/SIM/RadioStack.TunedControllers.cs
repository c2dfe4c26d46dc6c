using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    /// <summary>RadioStack: the controllers and navaid the radios are tuned to.</summary>
    public partial class RadioStack
    {
        private class Tuned
        {
            public int Khz;
            public GeoPoint At;
            public ATCController Ctlr;
        }

        private readonly Dictionary<string, Tuned> tuned = new Dictionary<string, Tuned>();

        public ATCController ActiveComCtlr => Ctlr(Com(ActiveComChannel, false));

        public ATCController StbyComCtlr => Ctlr(Com(ActiveComChannel, true));

        public ATCController MonitorComCtlr => Ctlr(Com(MonitorComChannel, false));

        /// <summary>The navaid on the active NAV frequency nearest the aircraft; setting it tunes that frequency.</summary>
        public NavFreq ActiveNavFreq
        {
            get
            {
                float f = Get(Nav(ActiveNavChannel, false));
                var pos = DataMgr.userAcft?.Position;
                return f == 0 || pos == null ? null : DataMgr.GetNearestNavFreq(f / 100.0, pos);
            }
            set { if (value != null) Set(Nav(ActiveNavChannel, false), (float)Math.Round(value.Frequency * 100)); }
        }

        /// <summary>Tunes the nearest airport's ATIS on the active COM and its clearance delivery (else ground) on the standby.</summary>
        public void SetInitialRadioFrequencies()
        {
            var ctlrs = DataMgr.userAcft?.NearestAirport?.Controllers;
            if (ctlrs == null) return;
            var atis = ctlrs.FirstOrDefault(c => c.IsEquivalentType(ATCCtlrType.ATIS));
            var first = ctlrs.FirstOrDefault(c => c.IsEquivalentType(ATCCtlrType.ClearanceDelivery)) ?? ctlrs.FirstOrDefault(c => c.IsEquivalentType(ATCCtlrType.Ground));
            if (atis != null) Set(Com(ActiveComChannel, false), (float)Math.Round(atis.Freq * 1000));
            if (first != null) Set(Com(ActiveComChannel, true), (float)Math.Round(first.Freq * 1000));
        }

        /// <summary>
        /// The nearest controller within 75 NM (centers included) on the radio's frequency, or null.
        /// Looked up again when the frequency changes or the aircraft has moved 5 NM.
        /// </summary>
        private ATCController Ctlr(string dataRef)
        {
            int khz = (int)Get(dataRef);
            var pos = DataMgr.userAcft?.Position;
            if (khz == 0 || pos == null) return null;
            lock (tuned)
            {
                if (!tuned.TryGetValue(dataRef, out var t) || t.Khz != khz || t.At.DistanceTo(pos) > 5)
                {
                    tuned[dataRef] = t = new Tuned { Khz = khz, At = pos, Ctlr = DataMgr.GetNearbyControllers(khz / 1000.0, pos, 75, true).FirstOrDefault() };
                }
                return t.Ctlr;
            }
        }
    }
}

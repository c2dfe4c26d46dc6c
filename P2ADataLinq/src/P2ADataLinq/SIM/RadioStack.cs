/*
 * Mirrors the X-Plane radio stack for the program. Connect subscribes the COM, NAV,
 * audio-selection, transponder and avionics datarefs. Get reads the last value the connector
 * received, while Set and Swap send writes that only show up once X-Plane streams the new value
 * back. OnChanged maps each incoming dataref to the property names that depend on it and raises
 * PropertyChanged for them on the connector's receive thread. Which COM radio is active comes from
 * the simulator's audio selection; which NAV radio is active is kept here. Before Connect and
 * after Disconnect, every dataref reads as 0 and every write is dropped.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.SIM.XPConnect;

namespace P2ADataLinq
{
    /// <summary>
    /// The aircraft's COM/NAV radios and transponder as the simulator has them. Values are read
    /// from the subscribed datarefs; changes are written to the simulator and come back through
    /// the subscription, so a value set here reads back once the simulator has taken it.
    /// COM frequencies are in kHz (118250), NAV ones in 10 kHz (11030), as X-Plane keeps them.
    /// </summary>
    public partial class RadioStack : INotifyPropertyChanged
    {
        private const string dr = "sim/cockpit2/radios/actuators/";
        private const string drComSelect = dr + "audio_com_selection";    // 6 = COM1, 7 = COM2
        private const string drXPDRCode = dr + "transponder_code";
        private const string drXPDRMode = dr + "transponder_mode";        // same numbering as XPDRMode
        private const string drAvionics = "sim/cockpit2/switches/avionics_power_on";

        private XPlaneConnector xp;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler Ident;

        /// <summary>
        /// Com(2, true) gives dr + "com2_standby_frequency_hz_833".
        /// </summary>
        private static string Com(int ch, bool stby) => dr + "com" + ch + (stby ? "_standby" : "") + "_frequency_hz_833";
        private static string Nav(int ch, bool stby) => dr + "nav" + ch + (stby ? "_standby" : "") + "_frequency_hz";
        /// <summary>
        /// The audio selection switch of COM radio ch; a nonzero value means it is selected.
        /// </summary>
        private static string Monitor(int ch) => dr + "audio_selection_com" + ch;

        public void Connect(XPlaneConnector connector)
        {
            xp = connector;
            // Six single datarefs plus four per radio for channels 1 and 2, fourteen in all; only
            // these can be read, since Get looks values up in the connector's subscriptions.
            var names = new[] { drComSelect, drXPDRCode, drXPDRMode, drAvionics, Monitor(1), Monitor(2) }
                .Concat(new[] { 1, 2 }.SelectMany(ch => new[] { Com(ch, false), Com(ch, true), Nav(ch, false), Nav(ch, true) }));
            foreach (var name in names)
            {
                // Every path streams at 2 Hz into OnChanged, which the connector calls only when a
                // value differs from the last one it received.
                xp.Subscribe(new DataRefElement { DataRef = name, Frequency = 2 }, 2, OnChanged);
            }
            Raise("Connected");
        }

        public void Disconnect()
        {
            // Only the reference is dropped; the connector keeps its subscriptions, but from here
            // Get reads 0 and Set does nothing.
            xp = null;
            Raise("Connected");
        }

        public bool IsConnected => xp != null;

        /// <summary>Radios have power: connected with the avionics switched on.</summary>
        public bool IsOperative => IsConnected && Get(drAvionics) != 0;

        /// <summary>
        /// Audio selection 7 means COM2; any other value, including 0 while disconnected, counts as
        /// COM1.
        /// </summary>
        public int ActiveComChannel => Get(drComSelect) == 7 ? 2 : 1;
        /// <summary>
        /// The other radio: 1 gives 2, and 2 gives 1.
        /// </summary>
        public int MonitorComChannel => 3 - ActiveComChannel;
        /// <summary>
        /// Writes 7 to make COM2 active or 6 for COM1; the COM properties update when the new
        /// selection streams back.
        /// </summary>
        public void SwapComChannel() => Set(drComSelect, ActiveComChannel == 1 ? 7 : 6);

        public bool MonitorInactiveComChannel => Get(Monitor(MonitorComChannel)) != 0;
        public void SetMonitorInactiveComChannel(bool on) => Set(Monitor(MonitorComChannel), on ? 1 : 0);

        public string ActiveComFreqStr => FreqStr(Get(Com(ActiveComChannel, false)));
        /// <summary>
        /// Whole kHz, e.g. 121500 for 121.500 MHz.
        /// </summary>
        public int StbyComFreqInt => (int)Get(Com(ActiveComChannel, true));
        public string StbyComFreqStr => FreqStr(StbyComFreqInt);
        public string MonitorComFreqStr => FreqStr(Get(Com(MonitorComChannel, false)));
        public string MonitorStbyComFreqStr => FreqStr(Get(Com(MonitorComChannel, true)));

        public string Com1StbyFreqStr
        {
            get { return FreqStr(Get(Com(1, true))); }
            // Takes MHz text: "121.5" writes 121500, and text that does not parse leaves the radio
            // as it is.
            set { SetFreq(Com(1, true), value, 1000); }
        }

        public string Com2StbyFreqStr
        {
            get { return FreqStr(Get(Com(2, true))); }
            set { SetFreq(Com(2, true), value, 1000); }
        }

        public void SetStbyComFreq(string freq) => SetFreq(Com(ActiveComChannel, true), freq, 1000);
        public void SetMonitorStbyComFreq(string freq) => SetFreq(Com(MonitorComChannel, true), freq, 1000);
        public void SwapComFreq() => Swap(Com(ActiveComChannel, false), Com(ActiveComChannel, true));
        public void SwapMonitorComFreq() => Swap(Com(MonitorComChannel, false), Com(MonitorComChannel, true));

        /// <summary>The NAV radio the panels tune (1 or 2); the program's choice, not the simulator's.</summary>
        public int ActiveNavChannel { get; private set; } = 1;

        public void SwapNavChannel()
        {
            // Only the program's choice changes and no dataref is written, so the NAV properties
            // are raised here rather than through OnChanged.
            ActiveNavChannel = 3 - ActiveNavChannel;
            Raise("ActiveNavChannel", "ActiveNavFreq", "ActiveNavFreqStr", "StbyNavFreqStr");
        }

        /// <summary>
        /// NavFreqStr(11030) gives "110.30".
        /// </summary>
        public string ActiveNavFreqStr => NavFreqStr(Get(Nav(ActiveNavChannel, false)));
        public string StbyNavFreqStr => NavFreqStr(Get(Nav(ActiveNavChannel, true)));

        /// <summary>
        /// NAV units are 10 kHz, so "110.30" writes 11030.
        /// </summary>
        public void SetStbyNavFreq(string freq) => SetFreq(Nav(ActiveNavChannel, true), freq, 100);
        public void SwapNavFreq() => Swap(Nav(ActiveNavChannel, false), Nav(ActiveNavChannel, true));

        public int XPDRCode
        {
            get { return (int)Get(drXPDRCode); }
            set { Set(drXPDRCode, value); }
        }

        /// <summary>
        /// Pads to four digits, so code 700 reads "0700".
        /// </summary>
        public string XPDRCodeStr => XPDRCode.ToString("0000");

        public XPDRMode XPDRMode
        {
            get { return (XPDRMode)(int)Get(drXPDRMode); }
            set { Set(drXPDRMode, (int)value); }
        }

        public void SquawkIdent()
        {
            // The ident command is sent only while connected, but Ident is raised either way.
            xp?.SendCommand(new XPlaneCommand("sim/transponder/transponder_ident", "Transponder ident"));
            Ident?.Invoke(this, EventArgs.Empty);
        }

        private float Get(string name)
        {
            // A missing connector, an unsubscribed path or a value of float.MinValue reads as 0,
            // so callers treat 0 as no value.
            var v = xp?.GetDataRef(name)?.Value ?? float.MinValue;
            return v == float.MinValue ? 0 : v;
        }

        private void Set(string name, float value) => xp?.SetDataRefValue(name, value);

        private void Swap(string active, string stby)
        {
            // Both values are read before either write, and Get keeps returning the old values
            // until X-Plane streams the new ones back.
            float a = Get(active), s = Get(stby);
            Set(active, s);
            Set(stby, a);
        }

        /// <summary>Writes a frequency given in MHz ("118.250") in the radio's units; text that is no number is ignored.</summary>
        private void SetFreq(string name, string mhz, int unitsPerMHz)
        {
            // The invariant culture makes "118.250" parse the same on every locale; rounding
            // absorbs floating-point error, so 118.25 * 1000 becomes exactly 118250.
            if (double.TryParse(mhz, NumberStyles.Float, CultureInfo.InvariantCulture, out double f))
            {
                Set(name, (float)Math.Round(f * unitsPerMHz));
            }
        }

        /// <summary>
        /// 118250 gives "118.250"; 0 gives "0.000".
        /// </summary>
        private static string FreqStr(float khz) => (khz / 1000.0).ToString("0.000", CultureInfo.InvariantCulture);

        private static string NavFreqStr(float tensOfKhz) => (tensOfKhz / 100.0).ToString("0.00", CultureInfo.InvariantCulture);

        private void OnChanged(DataRefElement d, float value)
        {
            // Names are rebuilt from the current channels, so the same dataref maps to the active
            // or the monitor properties depending on the audio selection; the first match wins.
            string n = d.DataRef;
            // A selection change swaps which radio every COM property reads, so all of them are
            // raised.
            if (n == drComSelect) Raise("ActiveComChannel", "MonitorComChannel", "ComActiveFreq", "ActiveComCtlr", "ActiveComFreqStr", "StbyComCtlr", "StbyComFreqStr", "MonitorComCtlr", "MonitorComFreqStr", "MonitorStbyComFreqStr");
            else if (n == drAvionics) Raise("ATCEnabled");
            else if (n == drXPDRCode) Raise("XPDRCode", "XPDRCodeStr");
            else if (n == drXPDRMode) Raise("XPDRMode");
            else if (n == Monitor(MonitorComChannel)) Raise("MonitorInactiveComChannel");
            else if (n == Com(ActiveComChannel, false)) Raise("ComActiveFreq", "ActiveComCtlr", "ActiveComFreqStr");
            else if (n == Com(ActiveComChannel, true)) Raise("StbyComCtlr", "StbyComFreqStr");
            else if (n == Com(MonitorComChannel, false)) Raise("MonitorComCtlr", "MonitorComFreqStr");
            else if (n == Com(MonitorComChannel, true)) Raise("MonitorStbyComFreqStr");
            else if (n == Nav(ActiveNavChannel, false)) Raise("ActiveNavFreq", "ActiveNavFreqStr");
            else if (n == Nav(ActiveNavChannel, true)) Raise("StbyNavFreqStr");
        }

        private void Raise(params string[] names)
        {
            foreach (var name in names) PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}

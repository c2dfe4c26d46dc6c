/*
 * Keeps a static list of COM channels in step with the simulator radio stack. Init creates
 * channels 1 and 2. Connect subscribes to radio stack property changes, marks one channel Active
 * and one Monitored with their controllers, and readies speech recognition. RadioStackChanged then
 * moves those roles and turns channels on or off as the stack changes, and Disconnect stops every
 * channel. PerformCopilotFreqChangeForType reacts to a spoken line by starting
 * CopilotChangeFrequencies, which tunes the standby frequency, waits for it to read back and swaps
 * it to active, while CopilotFreqChangeInProgress stops a second change from starting in the
 * meantime.
 */
using BeatlesBlog.SimConnect;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;

using P2ADataLinq.Helpers;
using P2ADataLinq.P2AEnums;

using P2ADataLinq.Speech;

using System;
using System.Collections.Generic;

using System.Linq;
using System.Threading.Tasks;

namespace P2ADataLinq
{
    public partial class ComChannelMgr
    {
        /// <summary>
        /// Signature of ActiveComChannelChanged, which RadioStackChanged raises after a channel has
        /// been made Active and activated.
        /// </summary>
        public delegate void ActiveComChannelChangedEventHandler();

        #region Private Member Variables
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private static bool connectingToSIM;
        private static bool isInited;
        /// <summary>
        /// Set for the span of CopilotChangeFrequencies; while it is true,
        /// PerformCopilotFreqChangeForType returns without doing anything.
        /// </summary>
        private static bool copilotFreqChangeInProgress;
        private static P2ASpeechRecognizer _speechRecognizer;
        /// <summary>
        /// Guards the lazy getter against reentry: while a new recognizer's Init runs, a nested
        /// read of speechRecognizer returns null instead of building a second one.
        /// </summary>
        private static bool _speechInInit = false;
        /// <summary>
        /// ActiveChannel and MonitorChannel search this list by type, so only the first channel of
        /// each type is ever returned.
        /// </summary>
        private static List<ComChannel> comChannels = new List<ComChannel>();
        private static bool monitorChannelActive;
        #endregion
        #region Public Procerties
        public static bool ConnectingToSIM 
        { 
            get
            {
                return connectingToSIM;
            }
            set 
            { 
                connectingToSIM = value;
            }
        }

        public static bool CopilotFreqChangeInProgress
        {
            get
            {
                return copilotFreqChangeInProgress;
            }
            set
            {
                copilotFreqChangeInProgress = value; ;
            }
        }

        /// <summary>
        /// Creates the recognizer on first read and returns the cached one afterwards. If
        /// construction or Init throws, the error is logged and null is returned; when only Init
        /// failed, _speechRecognizer already holds the instance, so later reads return it.
        /// </summary>
        public static P2ASpeechRecognizer speechRecognizer
        {
            get
            {
                if (_speechRecognizer != null) { return _speechRecognizer; }
                if (_speechInInit == true) { return null; }
                try
                {
                    _speechInInit = true;
                    _speechRecognizer = new P2ASpeechRecognizer();
                    _speechRecognizer.Init();
                } catch (Exception ex)
                {
                    logger.Error($"Error creating speech recognizer: {ex}");
                    return null;
                } finally 
                { 
                    // Cleared on both paths so that a failed attempt does not block later reads
                    // from trying again.
                    _speechInInit = false; 
                }

                return _speechRecognizer;
            }
        }

        public static bool MonitorComChannelActive 
        { 
            get 
            { 
                return monitorChannelActive;
            }
            set
            {
                // Only a real change of value touches the channel. With no Monitored channel the
                // flag is still stored but nothing is activated.
                if (monitorChannelActive != value)
                {
                    monitorChannelActive = value;
                    if (MonitorChannel != null)
                    {
                        if (value == true) { MonitorChannel.Activate(); }
                        else { MonitorChannel.Deactivate(); }
                    }
                }
            } 
        }
        #endregion

        #region Public Methods and Properties
        /// <summary>
        /// The setter replaces the whole list; channels in the old list are not deactivated here.
        /// </summary>
        public static List<ComChannel> ComChannels
        {
            get
            {
                return comChannels;
            }
            set 
            {
                comChannels = value;
            }
        }
        /// <summary>
        /// Returns null when no channel has that number, e.g. 3 when only COM1 and COM2 exist.
        /// </summary>
        public static ComChannel GetComChannel(int channelNumber)
        {
            return ComChannels.Where(c => c.Channel == channelNumber).FirstOrDefault();
        }
        /// <summary>
        /// Null until Connect or RadioStackChanged marks a channel Active; if several are Active,
        /// the first in list order is returned.
        /// </summary>
        public static ComChannel ActiveChannel
        {
            get
            {
                return ComChannels.Where(c => c.type == ComChannelType.Active).FirstOrDefault();
            }
        }
        public static ComChannel MonitorChannel
        {
            get
            {
                return ComChannels.Where(c => c.type == ComChannelType.Monitored).FirstOrDefault();
            }
        }
        public static event ActiveComChannelChangedEventHandler ActiveComChannelChanged;
        #endregion

        #region Private Methods

        /// <summary>
        /// Handles radio stack PropertyChanged, dispatched by property name. Setting a channel's
        /// type here leaves the type of the channel that held the role before as it was.
        /// </summary>
        private static void RadioStackChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ActiveComChannel":
                    // A value of 0 or less means no active COM is reported, so nothing changes.
                    if (P2ASIM.radioStack.ActiveComChannel > 0)
                    {
                        ComChannel ch = GetComChannel(P2ASIM.radioStack.ActiveComChannel);
                        if (ch != null)
                        {
                            ch.type = ComChannelType.Active;
                            // Blocks the raising thread for 500 ms before activation. Handlers of
                            // ActiveComChannelChanged therefore see the channel already activated,
                            // and the frequency refresh runs last.
                            Task.Delay(500).GetAwaiter().GetResult();
                            ch.Activate();
                            ActiveComChannelChanged?.Invoke();
                            ch.ActiveFrequencyChanged("RadioStackChanged()");
                        }
                    }
                    break;
                case "MonitorComChannel":
                    if (P2ASIM.radioStack.ActiveComChannel > 0)
                    {
                        ComChannel ch = GetComChannel(P2ASIM.radioStack.MonitorComChannel);
                        if (ch != null)
                        {
                            ch.type = ComChannelType.Monitored;
                            // A Monitored channel stays silent unless MonitorComChannelActive is
                            // set; its frequency is still refreshed either way.
                            if (MonitorComChannelActive == false) { ch.Deactivate(); }
                            ch.ActiveFrequencyChanged("RadioStackChanged()");
                        }
                    }
                    break;
                // Both properties apply the stack's IsOperative state to all channels at once,
                // e.g. an inoperative stack deactivates COM1 and COM2 alike.
                case "ComActiveFreq":
                case "ATCEnabled":
                    if (P2ASIM.radioStack.IsOperative)
                    {
                        ComChannels.ForEach(c => c.Activate());
                    }
                    else
                    {
                        ComChannels.ForEach(c => c.Deactivate());
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion
        #region PUBLIC METHODS
        /// <summary>
        /// Each call appends a new pair of channels; GetComChannel then returns the earliest
        /// channel with a given number.
        /// </summary>
        public static void Init()
        {
            ComChannel com1 = new ComChannel(1);
            ComChannel com2 = new ComChannel(2);
            ComChannels.Add(com1);
            ComChannels.Add(com2);
            isInited = true;
        }

        public static void Connect()
        {
            try
            {
                logger.Info("--------Connecting Com Channels to Event Handlers--------");
                // Removing before adding keeps a single subscription when Connect runs more than
                // once.
                P2ASIM.radioStack.PropertyChanged -= RadioStackChanged;
                P2ASIM.radioStack.PropertyChanged += RadioStackChanged;
                ComChannel com1 = comChannels.Where(c => c.Channel == 1).FirstOrDefault();
                ComChannel com2 = comChannels.Where(c => c.Channel == 2).FirstOrDefault();

                logger.Info("--------Connecting to SIM com channels--------");
                // Any value other than 2 makes COM1 Active, and any value other than 1 makes COM2
                // Monitored. For example, ActiveComChannel 1 and MonitorComChannel 2 give COM1
                // Active and COM2 Monitored.
                if (P2ASIM.radioStack.ActiveComChannel == 2)
                {
                    com2.type = ComChannelType.Active;
                    com2.SetController(P2ASIM.radioStack.ActiveComCtlr);
                }
                else
                {
                    com1.type = ComChannelType.Active;
                    com1.SetController(P2ASIM.radioStack.ActiveComCtlr);
                }
                if (P2ASIM.radioStack.MonitorComChannel == 1)
                {
                    com1.type = ComChannelType.Monitored;
                    com1.SetController(P2ASIM.radioStack.MonitorComCtlr);
                }
                else
                {
                    com2.type = ComChannelType.Monitored;
                    com2.SetController(P2ASIM.radioStack.MonitorComCtlr);
                }
                logger.Info("--------Activating and deactivating SIM com channels--------");
                // The monitor channel starts silent whatever MonitorComChannelActive holds.
                ActiveChannel.Activate();
                MonitorChannel.Deactivate();
                if (speechRecognizer == null)
                {
                    _speechRecognizer = new P2ASpeechRecognizer();
                }
                speechRecognizer.Init();
                // reset these back to the default after connecting, since the exchange mgrs may have incremented this while connecting
                ActiveChannel.speechMgr.AudioInterruptCount = 0;
                logger.Info("--------Com Channel Connection Complete--------");
            }
            catch(Exception ex)
            {
                // Any failure, such as a channel missing because Init was skipped, ends the
                // connection here with only a log entry.
                logger.Error("Error connecting ComChannels to SIM: " + ex.ToString());
            }
        }

        public static void Disconnect()
        {
            // Every channel is silenced and its exchange, speech and chatter are stopped, and the
            // readback and hand-off the flight left pending are dropped. The copilot flag is reset
            // so the next session starts unblocked.
            if (ComChannels.Count > 0)
            {
                foreach (ComChannel ch in ComChannels)
                {
                    ch.Deactivate();
                    ch.speechExchangeMgr.StopExchange();
                    ch.speechMgr.StopSpeaking();
                    ch.chatterMgr.StopChatter();
                    ch.controller.ClearReadbacks();
                    ch.ControllerChanging = ch.ControllerChanged = false;
                }
            }
            // Reading speechRecognizer here creates a recognizer if none exists yet.
            if (speechRecognizer != null)
            {
                speechRecognizer.Clear();
            }
            CopilotFreqChangeInProgress = false;
        }

        /// <summary>
        /// Runs fire-and-forget, so callers continue before the swap happens. Three cases are tried
        /// in order: tune to the assigned controller when the standby does not already hold it;
        /// else tune to newFreq when it is a valid GA or military frequency; else just swap when
        /// the standby already holds the assigned controller. Any exception is swallowed, and
        /// finally clears the in-progress flag.
        /// </summary>
        public async static void CopilotChangeFrequencies(double newFreq = 0.0)
        {
            try
            {
                CopilotFreqChangeInProgress = true;
                // With no assigned controller, the active channel controller's spoken facility
                // frequency is converted to a number. The nearest controller on that frequency,
                // searched with 75 as the range around the aircraft, becomes the assigned one.
                if (ATCMgr.AssignedController == null)
                {
                    logger.Info("Calling ControllerMgr.GetControllerFromActiveChannel since user is in no control");
                    string freqStr = ActiveChannel.controller.GetPropertyValue("FacilityFrequency");
                    if (!string.IsNullOrEmpty(freqStr))
                    {
                        double freq = (double)SpeechGenerator.SpokenFreqToDecimal(freqStr, false);
                        if (freq > 0)
                        {
                            ATCMgr.AssignedController = DataMgr.GetNearbyControllers(freq, DataMgr.userAcft.Position, 75).OrderBy(c => c.Position.DistanceTo(DataMgr.userAcft.Position)).FirstOrDefault();
                        }
                    }
                }

                // Tunes only when the standby has no controller or holds a frequency other than
                // the assigned one.
                if (ATCMgr.AssignedController != null && (P2ASIM.radioStack.StbyComCtlr == null || ATCMgr.AssignedFreqInt != P2ASIM.radioStack.StbyComFreqInt))
                {
                    logger.Info($"------COPILOT Changing Frequencies to:   {ATCMgr.AssignedController.FullTypeName}   {ATCMgr.AssignedController.FrequencyStr}");
                    P2ASIM.radioStack.SetStbyComFreq(ATCMgr.AssignedController.FrequencyStr);
                    // Polls up to three times, 1.5 s apart, so waits about 4.5 s at most for the
                    // simulator to report the new standby frequency, and stops early once it
                    // matches. The ?. keeps a cleared assignment from throwing; the comparison
                    // with null is then unequal.
                    for (int i = 0; i < 3 && P2ASIM.radioStack.StbyComFreqInt != ATCMgr.AssignedController?.FreqInt; i++)
                    {
                        await Task.Delay(1500).ConfigureAwait(false);
                    }
                    if (P2ASIM.radioStack.StbyComFreqInt == ATCMgr.AssignedController?.FreqInt)
                    {
                        P2ASIM.radioStack.SwapComFreq();
                        // A short pause after the swap, before the tone and the log of the new
                        // active frequency.
                        await Task.Delay(500).ConfigureAwait(false);
                        if (AppSettings.PlayComRadioSwapTone) { SoundMgr.PlayRadioSwapTone(); }
                        logger.Info("------COPILOT Changed Frequency of Active COM to:	" + P2ASIM.radioStack.ActiveComFreqStr);
                    }
                    else
                    {
                        logger.Info("------COPILOT Could not change frequency for Active COM.  Remains at:	" + P2ASIM.radioStack.ActiveComFreqStr);
                    }
                }
                else if (newFreq > 0 && (SIMHelpers.isValidGAFrequency(newFreq) || SIMHelpers.isValidMilitaryFrequency(newFreq)))
                {
                    // F3 gives three decimals, e.g. 121.5 becomes "121.500". freqInt holds the
                    // same value in thousandths, 121500, and is compared with StbyComFreqInt.
                    string freqStr = newFreq.ToString("F3");
                    string skip8_33 = freqStr;
                    int freqInt = (int)(Math.Round(newFreq, 3) * 1000);
                    logger.Info($"------COPILOT Changing Frequencies by User Request to:  {skip8_33}");
                    P2ASIM.radioStack.SetStbyComFreq(skip8_33);
                    for (int i = 0; i < 3 && P2ASIM.radioStack.StbyComFreqInt != freqInt; i++)
                    {
                        await Task.Delay(1500).ConfigureAwait(false);
                    }
                    if (P2ASIM.radioStack.StbyComFreqInt == freqInt)
                    {
                        P2ASIM.radioStack.SwapComFreq();
                        await Task.Delay(500).ConfigureAwait(false);
                        if (AppSettings.PlayComRadioSwapTone) { SoundMgr.PlayRadioSwapTone(); }
                        logger.Info("------COPILOT Changed Frequency of Active COM to:	" + P2ASIM.radioStack.ActiveComFreqStr);
                    }
                    else
                    {
                        logger.Info("------COPILOT Could not change frequency for Active COM to:	" + skip8_33);
                    }
                }
                else if (P2ASIM.radioStack.StbyComCtlr != null && P2ASIM.radioStack.StbyComFreqInt == ATCMgr.AssignedFreqInt)
                {
                    P2ASIM.radioStack.SwapComFreq();
                    await Task.Delay(500).ConfigureAwait(false);
                    if (AppSettings.PlayComRadioSwapTone) { SoundMgr.PlayRadioSwapTone(); }
                    logger.Info("------COPILOT Changed Frequency of Active COM to:	" + P2ASIM.radioStack.ActiveComFreqStr);
                }
            }
            catch
            {
            }
            finally
            {
                CopilotFreqChangeInProgress = false;
            }
        }
        /// <summary>
        /// Decides from a spoken line whether the copilot should retune. It needs the
        /// CopilotChangesFreq setting, and an active controller that is missing or off the assigned
        /// frequency. It also needs an active exchange that is either absent, or past its initial
        /// phrase and not an IFR or VFR clearance. Then any listed phrase found in line starts
        /// CopilotChangeFrequencies.
        /// </summary>
        internal static void PerformCopilotFreqChangeForType(string line, double newFreq = 0.0)
        {
            // Drops the request while a change is running, so overlapping lines cannot start a
            // second tune.
            if (CopilotFreqChangeInProgress == true) { return; }
            if (AppSettings.CopilotChangesFreq)
            {
                if(P2ASIM.radioStack.ActiveComCtlr == null
                    || ATCMgr.AssignedFreqInt != P2ASIM.radioStack.ActiveComCtlr.FreqInt
                    )
                {
                    if (ComChannelMgr.ActiveChannel.speechExchangeMgr.CurrentExchange == null 
                        || (ComChannelMgr.ActiveChannel.speechExchangeMgr.CurrentExchange != null 
                            && ComChannelMgr.ActiveChannel.speechExchangeMgr.CurrentExchange.InitialPhraseSpoken == true 
                            && !new SpeechExchangeType[] { SpeechExchangeType.IFRClearance, SpeechExchangeType.VFRClearance }.Contains(ComChannelMgr.ActiveChannel.speechExchangeMgr.CurrentExchange.Type)
                        ))
                    {
                        // Matching is done by Helper.StringContainsOneOf, e.g. a line containing
                        // "ready to taxi" qualifies.
                        if (Helper.StringContainsOneOf(
                            line,
                            new string[]
                            {
                                "ready to taxi",
                                "ready to depart",
                                "taxiing to",
                                "takeoff runway",
                                "lining up on runway",
                                "on the run-up pad",
                                "airfield at my 11 o'clock",
                                "airfield at my 12 o'clock",
                                "airfield at my 1 o'clock",
                                "airfield at my 2 o'clock",
                                "airfield at my 10 o'clock",
                                "airport at my 11 o'clock",
                                "airport at my 12 o'clock",
                                "airport at my 1 o'clock"
                            }.ToList()
                        ))
                        {
                            // Not awaited. The method sets the in-progress flag synchronously
                            // before its first await, so a call that follows returns early.
                            ComChannelMgr.CopilotChangeFrequencies(newFreq);
                        }
                    }
                }
            }

        }
        #endregion
    }
}

using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    /// <summary>
    /// One COM radio (1 or 2) and what is heard on it: the controller tuned (ATC), the controller
    /// logic answering for it, its speech, speech exchanges, ATIS and traffic chatter. The active
    /// channel is the one the pilot transmits on; the monitored one is only listened to.
    /// </summary>
    public class ComChannel
    {
        public ComChannel(int channel)
        {
            Channel = channel;
            speechMgr = new SpeechMgr(this);
            controller = new Controller(this);
            speechExchangeMgr = new SpeechExchangeMgr(this);
            chatterMgr = new ChatterMgr(this);
            atisController = new ATISController(this);
        }

        public int Channel { get; }
        /// <summary>Raised with "ActiveChannel" when this channel becomes the active one.</summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private ComChannelType _type;
        public ComChannelType type
        {
            get => _type;
            set
            {
                _type = value;
                if (value == ComChannelType.Active)
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("ActiveChannel"));
            }
        }
        public bool isActivated { get; private set; }

        /// <summary>Set while a hand-off is pending: the pilot has been told to change frequency.</summary>
        public bool ControllerChanging { get; set; }
        /// <summary>Set once the pilot is on the frequency the hand-off named.</summary>
        public bool ControllerChanged { get; set; }

        public ATCController ATC
        {
            get => controller.ATC;
            set => controller.ATC = value;
        }

        public Controller controller { get; }
        public SpeechMgr speechMgr { get; }
        public SpeechExchangeMgr speechExchangeMgr { get; }
        public ChatterMgr chatterMgr { get; }
        public ATISController atisController { get; }

        private bool IsWeather => ATC != null && (ATC.IsEquivalentType(ATCCtlrType.ATIS) || ATC._Type == ATCCtlrType.ASOS || ATC._Type == ATCCtlrType.AWOS);

        /// <summary>Tunes the channel to a controller: ATIS starts speaking on a weather station, chatter plays on others.</summary>
        public void SetController(ATCController ctlr)
        {
            if (ctlr != null && ATC != null && ctlr.Matches(ATC, false))
                return;
            atisController.StopSpeaking();
            chatterMgr.StopChatter();
            ATC = ctlr;
            atisController.ATC = ctlr;
            if (isActivated)
                StartListening();
        }

        /// <summary>The radio's frequency changed: the channel follows the controller now tuned on it.</summary>
        public void ActiveFrequencyChanged(string reason)
        {
            if (P2ASIM.radioStack == null)
                return;
            SetController(type == ComChannelType.Monitored ? P2ASIM.radioStack.MonitorComCtlr : P2ASIM.radioStack.ActiveComCtlr);
        }

        /// <summary>Switches the channel on (again after a radio change): it follows the controller now tuned.</summary>
        public void Activate()
        {
            if (!isActivated)
            {
                isActivated = true;
                speechExchangeMgr.StartExchange();
                StartListening();
            }
            ActiveFrequencyChanged("Activate()");
        }

        public void Deactivate()
        {
            isActivated = false;
            atisController.StopSpeaking();
            chatterMgr.StopChatter();
            speechMgr.StopSpeaking();
        }

        private void StartListening()
        {
            if (IsWeather)
                atisController.StartSpeaking();
            else
                StartChatter();
        }

        /// <summary>The pilot cleared the read-back: the pending one is dropped.</summary>
        public void ResetSayItReadback() => speechExchangeMgr.ResetSayItReadback();

        public void StartChatter() => chatterMgr.StartChatter();

        public void StopChatter() => chatterMgr.StopChatter();

        /// <summary>Queues an exchange to be spoken on this channel; with addCallSign the pilot's call sign is put in its phrases first.</summary>
        public void AddToSpeechExchange(SpeechExchange se, bool addCallSign = false)
        {
            if (se == null)
                return;
            if (addCallSign)
                CallSignMgr.AddCallSignToPhrases(ref se);
            speechExchangeMgr.AddToSpeechExchange(se);
        }
    }
}

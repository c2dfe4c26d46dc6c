namespace P2ADataLinq.Speech
{
    public partial class SpeechExchangeMgr
    {
        /// <summary>The exchange being spoken, or null.</summary>
        public SpeechExchange CurrentExchange => CurrentSpeechExchange;
    }
}

namespace P2ADataLinq.Speech
{
    public partial class SpeechExchange
    {
        /// <summary>An item for the exchange's ATC information.</summary>
        public static P2ADataLinq.ATCInfo ATCInfo(string info) => new P2ADataLinq.ATCInfo(info);
    }
}

namespace P2ADataLinq.Speech
{
    public partial class SpeechExchange
    {
        /// <summary>The pilot cuts in: the controller stops talking.</summary>
        internal void InterruptAtcSpeech() => ComChannelMgr.ActiveChannel?.speechMgr.StopSpeaking();
    }
}

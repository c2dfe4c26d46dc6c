using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    // What the listener, the speech queue and the controllers ask of the channels besides.
    public partial class ComChannelMgr
    {
        /// <summary>The pilot named a frequency: the copilot retunes when the phrase asks for it.</summary>
        internal static void HandleCopilotFreqChange(string line, double newFreq) => PerformCopilotFreqChangeForType(line, newFreq);

        /// <summary>Shows the user the readback expected.</summary>
        internal static void ShowReadbackText(string text, double freq) =>
            SpeechExchangeMgr.PublishPhrase("", text, SpeechExchangeEventType.PilotReadback);

        /// <summary>A call on an uncontrolled field's frequency: the copilot changes frequency if it names one.</summary>
        internal static void AssistantController_CTAF(string line, double freq) => PerformCopilotFreqChangeForType(line, freq);
    }
}

/*
 * Speaks queued exchanges one at a time. Speak starts one at once only when none is speaking;
 * otherwise the end of the current phrase drives the queue. Next marks the exchange current in
 * SpeechExchangeMgr, publishes its start and plays its opening phrase. OnPhrasePlayStopped then
 * records the expected readback, completes the exchange and calls Next again.
 */
using System.Collections.Generic;
using NAudio.Wave;
using P2ADataLinq.Data;

namespace P2ADataLinq.Speech
{
    /// <summary>
    /// Speaks the exchanges SpeechExchangeMgr takes from its queue, one at a time: the opening call
    /// (ATC's, or the copilot's for a copilot-initiated one) is published and spoken; when it has
    /// been played the reply expected from the pilot becomes the readback to give, and the exchange
    /// is complete.
    /// </summary>
    internal class SpeechExchangeSpeaker
    {
        private readonly SpeechExchangeMgr mgr;
        private readonly Queue<SpeechExchange> queue = new Queue<SpeechExchange>();
        private SpeechExchange speaking;

        public SpeechExchangeSpeaker(SpeechExchangeMgr exchangeMgr)
        {
            mgr = exchangeMgr;
        }

        private SpeechMgr speechMgr => mgr.speechMgr;

        public void Speak(SpeechExchange se)
        {
            lock (queue)
            {
                queue.Enqueue(se);
                // While an exchange is speaking, its play-stopped handler will reach this one
                // through Next.
                if (speaking != null)
                    return;
            }
            Next();
        }

        public void ClearSpeechQueue()
        {
            lock (queue)
                queue.Clear();
            // Only the pending exchanges are dropped; the one speaking is told to stop.
            if (speaking != null)
                speechMgr.StopSpeaking();
        }

        private void Next()
        {
            SpeechExchange se;
            lock (queue)
            {
                if (queue.Count == 0)
                {
                    speaking = null;
                    return;
                }
                se = speaking = queue.Dequeue();
            }
            mgr.ProcessingExchange = true;
            mgr.CurrentSpeechExchange = se;
            bool copilot = se.IsCopilotInitiated;
            SpeechExchangeMgr.PublishPhrase(se, copilot ? SpeechExchangeEventType.PilotExchangeStarted : SpeechExchangeEventType.AtcExchangeStarted);
            if (!copilot && !string.IsNullOrEmpty(se.CallSign))
                speechMgr.LastTransmissions[se.CallSign] = se.InitialPhrase;
            // Removing before adding keeps a single subscription, so the end of one phrase
            // completes exactly one exchange.
            speechMgr.PhrasePlayStopped -= OnPhrasePlayStopped;
            speechMgr.PhrasePlayStopped += OnPhrasePlayStopped;
            speechMgr.SpeakPhrase(se.InitialPhrase, copilot ? se.CopilotVoice : se.CtlrVoice);
        }

        private void OnPhrasePlayStopped(object sender, StoppedEventArgs e)
        {
            speechMgr.PhrasePlayStopped -= OnPhrasePlayStopped;
            var se = speaking;
            // Speaking is null only after Next has found the queue empty.
            if (se == null)
                return;
            se.InitialPhraseSpoken = true;
            if (!string.IsNullOrEmpty(se.ResponsePhrase))
            {
                speechMgr.ReadbackPhrases.Clear();
                speechMgr.ReadbackPhrases.Add(se.ResponsePhrase);
                speechMgr.LastSayItPhrase = se.ResponsePhrase;
            }
            if (DataMgr.FltStateMgr != null)
                DataMgr.FltStateMgr.LongHandledTriggers.AddRange(se.LongHandledTriggersToAdd);
            se.isExchangeComplete = true;
            mgr.CurrentSpeechExchange = null;
            mgr.ProcessingExchange = false;
            // Next either starts the following exchange or clears speaking, so the next Speak
            // starts playback straight away.
            Next();
        }
    }
}

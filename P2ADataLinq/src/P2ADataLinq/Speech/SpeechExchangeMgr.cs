/*
 * Queues spoken ATC exchanges for one com channel and releases them one at a time from a
 * one-second timer. Callers queue exchanges through AddToSpeechExchange, which puts them in a user
 * queue or an AI queue. Each timer tick runs a chain of gates: audio interruption, ident check,
 * pending readback, controller change, chatter playback and recognizer listening. The tick returns
 * early while any gate holds. Otherwise, if no current exchange is set, one user exchange is
 * chosen (possibly merged or collapsed from several) and handed to SpeechExchangeSpeaker; if none
 * is chosen that tick, the oldest AI exchange is spoken instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.DataModel;
using P2ADataLinq.Data;
using NLog;
using SR = AtcPhraseology.PhraseologyResources;

namespace P2ADataLinq.Speech
{
    public partial class SpeechExchangeMgr
    {

        private static readonly Logger log = LogManager.GetCurrentClassLogger();


        public delegate void SpeechExchangeEventHandler(SpeechExchangeEventType type, SpeechExchange speechExchange);
        /// <summary>
        /// Static, so every manager instance and any other listener share one subscription list; it
        /// is raised only through PublishPhrase.
        /// </summary>
        public static event SpeechExchangeEventHandler SpeechExchangeEvent;

        /// <summary>
        /// Binds the manager to its channel and that channel's speech manager, creates the speaker
        /// with a back-reference to this manager, listens for ATC controller changes and starts the
        /// dispatch timer at once.
        /// </summary>
        public SpeechExchangeMgr(ComChannel comChnl)
        {
            ComChannel = comChnl;
            speechMgr = comChnl.speechMgr;
            PendingSpeechExch.Clear();
            PendingAISpeechExch.Clear();
            exchangeSpeaker = new SpeechExchangeSpeaker(this);
            ATCMgr.ATCEvent += P2AMgr_ATCEvent;
            StartExchange();
        }


        private SpeechExchange m_LastSpeechExch;
        /// <summary>
        /// Set only by the timer, when a user exchange is handed to the speaker; AI exchanges never
        /// update it.
        /// </summary>
        public SpeechExchange LastSpeechExch
        {
            get { return m_LastSpeechExch; }
            private set { m_LastSpeechExch = value; }
        }

        /// <summary>
        /// Wraps loose text in an exchange with no controller, type None and the user aircraft's
        /// call sign, copying the raw text into the display fields, then raises the event.
        /// </summary>
        public static void PublishPhrase(string ATCPhrase, string SugResponse, SpeechExchangeEventType speechExchangeEventType)
        {
            var se = new SpeechExchange((IATCController)null, SpeechExchangeType.None, DataMgr.userAcft.CallSign, ATCPhrase, SugResponse, true)
            { DisplayPhrase = ATCPhrase, DisplayResponsePhrase = SugResponse };
            PublishPhrase(se, speechExchangeEventType);
        }
        public static void PublishPhrase(SpeechExchange exch, SpeechExchangeEventType speechExchangeEventType)
        {
            log.Debug("SpeechExchangePublished");
            // With no subscribers nothing happens.
            SpeechExchangeEvent?.Invoke(speechExchangeEventType, exch);
        }

        private SpeechExchange m_CurrentSpeechExchange;
        /// <summary>
        /// The timer picks a new user exchange only while this is null; in the code here it is only
        /// cleared, by Clear, ControllerChanging and RemoveFromAISpeechExchange.
        /// </summary>
        internal SpeechExchange CurrentSpeechExchange
        {
            get { return m_CurrentSpeechExchange; }
            set { if (value == null) m_CurrentSpeechExchange = null; m_CurrentSpeechExchange = value; }
        }


        private bool m_ProcessingExchange;
        /// <summary>
        /// While true, each tick stops right after the audio-interrupt handling; the timer itself
        /// only resets it when it forces an interruption to end.
        /// </summary>
        public bool ProcessingExchange { get => m_ProcessingExchange; set => m_ProcessingExchange = value; }

        private bool m_ProcessingExchangeQueue;
        /// <summary>
        /// True while the timer is choosing a user exchange; the finally block resets it whether
        /// selection succeeds or throws.
        /// </summary>
        public bool ProcessingExchangeQueue { get => m_ProcessingExchangeQueue; set => m_ProcessingExchangeQueue = value; }

        private bool m_ControllerChangeInProgress;
        /// <summary>
        /// While set, ticks are held only if no InitialContact or ControllerChange exchange is
        /// queued and speech is still playing; once speech stops, the flag clears itself.
        /// </summary>
        public bool ControllerChangeInProgress { get => m_ControllerChangeInProgress; set => m_ControllerChangeInProgress = value; }

        private SpeechMgr m_speechMgr;
        internal SpeechMgr speechMgr { get => m_speechMgr; set => m_speechMgr = value; }

        internal SpeechExchangeSpeaker exchangeSpeaker;

        /// <summary>
        /// Created once with a 1000 ms interval and reused across stop and start, so the tick
        /// counters below count roughly seconds.
        /// </summary>
        private System.Timers.Timer timer;

        private ATCController lastAssignedController;

        private bool m_IsStopped;
        public bool IsStopped { get => m_IsStopped; set => m_IsStopped = value; }
        /// <summary>
        /// Empties both queues and the speaker's queue, then stops the timer and detaches its
        /// handler. Detaching keeps a later StartExchange from adding a second subscription.
        /// </summary>
        public void StopExchange()
        {
            ClearExchangeQueue();
            if (timer != null)
            {
                timer.Stop();
                timer.Elapsed -= Timer_Elapsed;
            }
            IsStopped = true;
        }

        /// <summary>
        /// Each call attaches Timer_Elapsed again, so it is meant to alternate with StopExchange.
        /// </summary>
        public void StartExchange()
        {
            if (timer == null)
                timer = new System.Timers.Timer(1000);
            timer.Elapsed += Timer_Elapsed;
            timer.Start();
            IsStopped = false;
        }

        /// <summary>
        /// Unlike ClearExchangeQueue, this also drops the current exchange but leaves the speaker's
        /// queue and the timer untouched.
        /// </summary>
        public void Clear()
        {
            PendingSpeechExch.Clear();
            PendingAISpeechExch.Clear();
            CurrentSpeechExchange = null;
        }
        void P2AMgr_ATCEvent(P2AEnums.ATCEventType type, Object o)
        {
            switch (type)
            {
                case P2AEnums.ATCEventType.ControllerChanged:
                    if (o != null)
                    {
                        var newController = (ATCController)o;
                        // Because && binds tighter than ||, a new controller replaces the last one
                        // only when none is recorded yet, or when it differs from the last one and
                        // the last one is not of ATIS type.
                        if (lastAssignedController == null || !newController.Matches(lastAssignedController, false) && !lastAssignedController.IsEquivalentType(P2AEnums.ATCCtlrType.ATIS, false))
                            lastAssignedController = newController;

                    }
                    break;
            }
        }

        /// <summary>
        /// Keeps CurrentSpeechExchange, so an exchange already in progress is not cancelled.
        /// </summary>
        public void ClearExchangeQueue()
        {
            PendingSpeechExch.Clear();
            PendingAISpeechExch.Clear();
            exchangeSpeaker.ClearSpeechQueue();
        }

        internal ComChannel ComChannel;

        /// <summary>
        /// Dropping the current exchange lets the next tick pick a new user exchange.
        /// </summary>
        public void ControllerChanging(IATCController atc)
        {
            CurrentSpeechExchange = null;
        }

        public void RemoveFromAISpeechExchange(IATCController ctlr)
        {
            // Interface-typed == compares references, so only exchanges holding this exact
            // controller object are removed.
            var nRemovedList = PendingAISpeechExch.RemoveAll(c => c.Ctlr == ctlr);
            if (CurrentSpeechExchange != null)
            {
                // The current exchange is dropped only if it is an AI exchange for this
                // controller; a user exchange with it stays current.
                if (CurrentSpeechExchange.Ctlr == ctlr)
                {
                    if (CurrentSpeechExchange.isAIExchange)
                        CurrentSpeechExchange = null;
                }
            }

        }

        /// <summary>
        /// Only the user queue is filtered; AI exchanges are removed by controller through
        /// RemoveFromAISpeechExchange.
        /// </summary>
        public void RemoveFromSpeechExchange(Predicate<SpeechExchange> pred)
        {
            var count = PendingSpeechExch.RemoveAll(pred);

        }

        /// <summary>
        /// User queue: filled in arrival order but reordered, collapsed or merged at dispatch. The
        /// AI queue below is strictly first in, first out.
        /// </summary>
        private List<SpeechExchange> PendingSpeechExch = new List<SpeechExchange>();
        private List<SpeechExchange> PendingAISpeechExch = new List<SpeechExchange>();


        public void AddToSpeechExchange(SpeechExchange Exch)
        {
            // A negative interrupt count on the active channel is reset to zero so the timer's
            // count > 0 checks behave.
            if ( 0 > ComChannelMgr.ActiveChannel.speechMgr.AudioInterruptCount)
                ComChannelMgr.ActiveChannel.speechMgr.AudioInterruptCount = 0;


            if (Exch.isAIExchange)
            {
                PendingAISpeechExch.Add(Exch);
            }
            else
            {
                PendingSpeechExch.Add(Exch);

                // DistinctBy keeps the first exchange for each display phrase, so a new exchange
                // repeating queued text is dropped. For example, queue [A "X", B "Y"] plus C "X"
                // leaves [A, B]. The list is replaced, not edited in place.
                PendingSpeechExch = PendingSpeechExch.DistinctBy(x => x.DisplayPhrase).ToList();
            }
        }

        /// <summary>
        /// Removing the trigger and resetting the counter releases the timer's readback gate on the
        /// next tick instead of after its timeout.
        /// </summary>
        public void ClearReadbackPending()
        {
            DataMgr.FltStateMgr.LongHandledTriggers.RemoveAll(e => e == "CLEARED READBACK PENDING");
            iReadbackPendingCount = 0;
            RdbckPending = false;
        }

        /// <summary>
        /// Ticks spent with audio interrupted; see the 120 and 30 tick limits in Timer_Elapsed.
        /// </summary>
        internal int iInterruptCount;
        /// <summary>
        /// Ticks spent waiting on the readback-pending trigger; the gate opens after more than 45.
        /// </summary>
        internal int iReadbackPendingCount;
        /// <summary>
        /// Ticks spent waiting while the squawk ident flag is set; the ident call fires after more
        /// than 40.
        /// </summary>
        internal int Cnt_CheckingIdent;
        internal int iExchangeCount;
        internal bool RdbckPending;
        internal bool bCheckingIdent;
        /// <summary>
        /// Set when a tick gave way to playing chatter, so later ticks keep waiting while it plays
        /// unpaused.
        /// </summary>
        private bool ResumeChatter;

        /// <summary>
        /// Process Exchange Checks Pending Exhanges 
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            
            // Every step below works on the active channel, so nothing can run without one.
            if (ComChannelMgr.ActiveChannel == null)
                return;
            // With both queues empty, an interruption is lifted at once rather than timing out.
            if (PendingSpeechExch.Count == 0)
                if (PendingAISpeechExch.Count == 0)
                    if (speechMgr.AudioInterruptCount > 0)
                    {
                        iInterruptCount = 0;
                        ComChannelMgr.ActiveChannel.speechMgr.UnInterruptAudio();
                        return;
                    }


            if (ComChannelMgr.ActiveChannel.speechMgr.AudioInterruptCount > 0)
            {
                // Timeout is 120 ticks in tower control and 30 ticks otherwise. Outside tower:
                // ticks 1 to 31 raise the count to 31 and return, then tick 32 sees 31 > 30, lifts
                // the interruption and clears both processing flags.
                if (iInterruptCount > 120 || (ComChannelMgr.ActiveChannel.controller.GetCurrentState("AIrcraftControllerState") != "AcftCtrlState_TowerControl" && iInterruptCount > 30))
                {
                    iInterruptCount = 0;
                    ComChannelMgr.ActiveChannel.speechMgr.UnInterruptAudio();
                    ProcessingExchangeQueue = false;
                    ProcessingExchange = false;
                }
                else
                {
                    iInterruptCount++;
                    return;
                }


            }
            else
            {
                iInterruptCount = 0;
            }
            if (ProcessingExchange)
                return;

            // On the first tick the flag is seen, bCheckingIdent is only set and processing
            // continues. Later ticks wait until the count passes 40, then both ident flags are
            // removed and the controller's ident check is called.
            if (DataMgr.FltStateMgr.ConditionFlags.Contains("AUDIOSQUAWKIDENTBUTTON"))
            {
                if (bCheckingIdent)
                {
                    if (Cnt_CheckingIdent > 40)
                    {
                        DataMgr.FltStateMgr.ConditionFlags.RemoveAll(u => u == "AUDIOSQUAWKIDENTBUTTON");
                        DataMgr.FltStateMgr.ConditionFlags.RemoveAll(u => u == "AUDIOCGRIDENTBUTTON");
                        ComChannelMgr.ActiveChannel.controller.CallCheckIdent();
                        Cnt_CheckingIdent = 0;
                    }
                    else
                    {
                        Cnt_CheckingIdent++;
                        return;
                    }
                }
                else
                {
                    bCheckingIdent = true;
                }
            }
            else
            {
                bCheckingIdent = false;
                Cnt_CheckingIdent = 0;
            }

            // The first tick that sees the trigger only sets RdbckPending and returns. Later ticks
            // count up, still counting while audio is interrupted, and release only once the
            // interruption is over and the count exceeds 45; that tick then carries on.
            if (DataMgr.FltStateMgr.LongHandledTriggers.Contains("CLEARED READBACK PENDING"))
            {
                if (RdbckPending)
                {
                    if (speechMgr.AudioInterruptCount == 0 && iReadbackPendingCount > 45)
                    {
                        iReadbackPendingCount = 0;
                        ComChannelMgr.ActiveChannel.speechMgr.UnInterruptAudio();
                        DataMgr.FltStateMgr.LongHandledTriggers.RemoveAll(u => u == "CLEARED READBACK PENDING");
                        RdbckPending = false;
                    }
                    else
                    {
                        iReadbackPendingCount++;
                        return;
                    }
                }
                else
                {
                    RdbckPending = true;
                    return;
                }
            }
            else
            {
                iReadbackPendingCount = 0;
                RdbckPending = false;
            }


            if (ControllerChangeInProgress)
            {
                // A queued InitialContact or ControllerChange exchange keeps the flag set but lets
                // this tick proceed, so that exchange can be spoken.
                if (!PendingSpeechExch.Any(st => st.Type == SpeechExchangeType.InitialContact))
                {
                    if (!PendingSpeechExch.Any(st => st.Type == SpeechExchangeType.ControllerChange))
                    {
                        if (!speechMgr.IsSpeaking)
                            ControllerChangeInProgress = false;
                        else
                            return;
                    }
                }
            }
            
            if (ComChannelMgr.ActiveChannel != null)
            {
                // With a recognizer present and more than one user exchange waiting, chatter skips
                // to its next track.
                if (ComChannelMgr.ActiveChannel.chatterMgr.ChatterFilePlaying)
                {
                    if (ComChannelMgr.speechRecognizer != null)
                    {
                        if (PendingSpeechExch.Count > 1)
                        {
                            ComChannelMgr.ActiveChannel.chatterMgr.ChatterNextTrack();
                        }
                    }
                }
            }
            // Holds while audio is interrupted, while the recognizer is listening, or while
            // chatter that an earlier tick gave way to is still playing unpaused.
            if ((ComChannelMgr.speechRecognizer != null && ComChannelMgr.ActiveChannel != null && ComChannelMgr.ActiveChannel.speechMgr.AudioInterruptCount > 0) || (ComChannelMgr.speechRecognizer != null && ComChannelMgr.speechRecognizer.Listening) || (ResumeChatter && ComChannelMgr.ActiveChannel != null && ComChannelMgr.ActiveChannel.chatterMgr.ChatterFilePlaying && !ComChannelMgr.ActiveChannel.chatterMgr.ChatterPaused))
                return;
            ResumeChatter = false;
            // A tick that finds chatter playing gives way and marks ResumeChatter; later ticks
            // then hold at the check above until chatter stops or pauses.
            if (AppSettings.ChatterEnabled)
                if (ComChannelMgr.ActiveChannel != null)
                    if (ComChannelMgr.ActiveChannel.chatterMgr.ChatterFilePlaying && !ComChannelMgr.ActiveChannel.chatterMgr.ChatterPaused)
                    {
                        ResumeChatter = true;
                        return;
                    }
            ResumeChatter = false;
            if (PendingSpeechExch.Count == 0)
                if (PendingAISpeechExch.Count == 0)
                    return;
            SpeechExchange se = null;

            // User exchanges wait while a current exchange is set; in that case the AI queue below
            // can still be served.
            if (PendingSpeechExch.Count > 0 && CurrentSpeechExchange == null)
            {
                try
                {
                    ProcessingExchangeQueue = true;
                    // Returns a merged exchange only when a controller change to another
                    // controller is queued; otherwise null, with the queue untouched.
                    se = AssignSpeechExchange();
                    if (se == null)
                    {
                        if (ATCMgr.AssignedController != null)
                        {
                            // When the assigned controller is on the active channel's frequency, a
                            // queued InitialContact exchange goes first.
                            if (ATCMgr.AssignedController.Freq == ComChannelMgr.ActiveChannel.controller.ATC.Freq)
                            {
                                if (PendingSpeechExch.Any(c => c.Type == SpeechExchangeType.InitialContact))
                                {
                                    se = PendingSpeechExch.Find(c => c.Type == SpeechExchangeType.InitialContact);
                                }
                            }
                        }
                    }
                    // Otherwise the head is taken, and if more remain, same-kind reports are
                    // collapsed so only one is spoken.
                    if (se == null && PendingSpeechExch.Count > 0)
                    {
                        // check to see if DEST is comg up
                        se = PendingSpeechExch[0];
                        PendingSpeechExch.RemoveAt(0);
                        if (PendingSpeechExch.Count > 0)
                        {
                            // DEST or OVR report: the last matching queued exchange replaces the
                            // head and all matches are removed. For example, [D1, X, D2] leaves se
                            // = D2 and the queue [X].
                            if (se.InitialPhrase.Contains(" DEST ", StringComparison.OrdinalIgnoreCase) || se.InitialPhrase.Contains(" OVR ", StringComparison.OrdinalIgnoreCase))
                            {
                                var seol = PendingSpeechExch.Where(u => u.InitialPhrase.Contains(" DEST ", StringComparison.OrdinalIgnoreCase) || u.InitialPhrase.Contains(" OVR ", StringComparison.OrdinalIgnoreCase)).ToList();
                                if (seol.Count > 0)
                                {
                                    se = seol.Last();
                                    var nFnd = PendingSpeechExch.RemoveAll(ES => ES.InitialPhrase.Contains(" DEST ", StringComparison.OrdinalIgnoreCase) || ES.InitialPhrase.Contains(" OVR ", StringComparison.OrdinalIgnoreCase));
                                }
                            }

                        }
                        if (PendingSpeechExch.Count > 0)
                        {
                            // DTG reports collapse the same way, keeping the last queued match; se
                            // may already be the exchange chosen above.
                            if (se.InitialPhrase.Contains(" DTG ", StringComparison.OrdinalIgnoreCase))
                            {
                                var dtgExchanges = PendingSpeechExch.Where(Es => Es.InitialPhrase.Contains(" DTG ", StringComparison.OrdinalIgnoreCase)).ToList();
                                if (dtgExchanges.Count > 0)
                                {
                                    se = dtgExchanges.Last();
                                    PendingSpeechExch.RemoveAll(Es6 => Es6.InitialPhrase.Contains(" DTG ", StringComparison.OrdinalIgnoreCase));
                                }
                            }
                        }
                        if (PendingSpeechExch.Count > 0)
                        {
                            // For ETA-type reports, the shortest queued match wins rather than the
                            // last. For example, matches of length 40 and 32 give the 32-character
                            // one; the head itself is not among the candidates.
                            if (se.InitialPhrase.Contains(" ETA ", StringComparison.OrdinalIgnoreCase) || (se.InitialPhrase.Contains(" EENTE ", StringComparison.OrdinalIgnoreCase) || se.InitialPhrase.Contains(" -ETNR ", StringComparison.OrdinalIgnoreCase)))
                            {
                                var seol = PendingSpeechExch.Where(Es => Es.InitialPhrase.Contains(" ETA ", StringComparison.OrdinalIgnoreCase) || Es.InitialPhrase.Contains(" EENTE ", StringComparison.OrdinalIgnoreCase) || Es.InitialPhrase.Contains(" -ETNR ", StringComparison.OrdinalIgnoreCase)).ToList();
                                if (seol.Count > 0)
                                {
                                    se = seol.OrderBy(Es => Es.InitialPhrase.Length).FirstOrDefault();
                                    var nFnd = PendingSpeechExch.RemoveAll(Es => Es.InitialPhrase.Contains(" ETA ", StringComparison.OrdinalIgnoreCase) || Es.InitialPhrase.Contains(" EENTE ", StringComparison.OrdinalIgnoreCase) || Es.InitialPhrase.Contains(" -ETNR ", StringComparison.OrdinalIgnoreCase));
                                }
                            }
                        }
                    }
                    else if (PendingSpeechExch.Count > 0)
                    {
                        // The InitialContact or merged exchange is removed from the queue by
                        // position when it is found there.
                        if (PendingSpeechExch.IndexOf(se) > -1)
                            PendingSpeechExch.RemoveAt(PendingSpeechExch.IndexOf(se));
                    }
                    if (se != null)
                    {
                        if (!string.IsNullOrEmpty(se.ResponsePhrase))
                        {
                            // When ContainsCallSign reports more than one call sign, the spoken
                            // call sign is appended after a dash to both response texts.
                            if (CallSignMgr.ContainsCallSign(se.ResponsePhrase) > 1)
                            {
                                CallSignMgr.ReplaceCallSign(se.ResponsePhrase, "");
                                se.ResponsePhrase += " - " + CallSignMgr.SpokenCallSign;
                                var phrase = CallSignMgr.ReplaceCallSign(se.DisplayResponsePhrase, "");
                                se.DisplayResponsePhrase += " - " + CallSignMgr.SpokenCallSign;
                            }
                        }
                        LastSpeechExch = se;
                        // The speaker takes over from here; this method does not touch
                        // CurrentSpeechExchange.
                        exchangeSpeaker.Speak(se);
                    }

                    // Returning here keeps an AI exchange from being spoken in the same tick as a
                    // user exchange.
                    return;
                }
                catch
                {
                    // Any exception ends the tick without speaking; the finally block still clears
                    // ProcessingExchangeQueue.
                    return;
                }
                finally
                {
                    ProcessingExchangeQueue = false;
                }
            }
            // Reached only when no user exchange was picked this tick; the oldest AI exchange is
            // spoken.
            if (PendingAISpeechExch.Count > 0)
            {
                se = PendingAISpeechExch[0];
                PendingAISpeechExch.RemoveAt(0);
                exchangeSpeaker.Speak(se);
            }


        }

        /// <summary>
        /// Needs at least two queued exchanges. It finds the first ControllerChange exchange and
        /// acts only if that exchange's controller differs from ATCMgr.AssignedController. It then
        /// empties the whole queue into one ControllerChange exchange for that controller. Its
        /// initial text opens with the spoken call sign, and its response ends with it. Other
        /// outcomes return null and leave the queue as it was.
        /// </summary>
        private SpeechExchange AssignSpeechExchange()
        {
            if (PendingSpeechExch.Count == 1)
                return null;
            var idx = PendingSpeechExch.FindIndex(c => c != null && c.Type == SpeechExchangeType.ControllerChange);
            if (idx >= 0)
            {
                var seChange = PendingSpeechExch[idx];
                if (seChange != null)
                {
                    if (seChange.Ctlr != null)
                    {
                        if (!seChange.Ctlr.Equals(ATCMgr.AssignedController))
                        {
                            PendingSpeechExch.RemoveAt(idx);
                            string sNDA = DataMgr.userAcft.SpokenCallSign + " - ";
                            string sNDR = " - ";
                            // Appends one exchange's phrases, without call signs, to the combined text.
                            void Fold(SpeechExchange x)
                            {
                                if (!string.IsNullOrEmpty(x.InitialPhrase))
                                    sNDA += " - " + CallSignMgr.ReplaceCallSign(x.InitialPhrase, "");
                                if (!string.IsNullOrEmpty(x.ResponsePhrase))
                                    sNDR += " - " + CallSignMgr.ReplaceCallSign(x.ResponsePhrase.Replace(" - ", ""), "");
                            }
                            var fChng = PendingSpeechExch.FindLast(st => st.InitialPhrase != null && (st.InitialPhrase.ToLower().Contains("") || st.InitialPhrase.ToLower().Contains("")));
                            if (fChng != null)
                            {
                                Fold(fChng);
                                PendingSpeechExch.RemoveAll(st => !string.IsNullOrEmpty(st.InitialPhrase) && (st.InitialPhrase.ToLower().Contains("") || st.InitialPhrase.ToLower().Contains("")));
                            }
                            // Everything still queued is folded in its queue order, leaving the
                            // queue empty.
                            while (PendingSpeechExch.Count > 0)
                            {
                                var fChng1 = PendingSpeechExch[0];
                                PendingSpeechExch.RemoveAt(0);
                                Fold(fChng1);
                            }
                            // The change exchange is folded last, so its own phrases end the
                            // combined texts.
                            Fold(seChange);
                            sNDR += " - " + DataMgr.userAcft.SpokenCallSign;
                            return new SpeechExchange(seChange.Ctlr, SpeechExchangeType.ControllerChange, DataMgr.userAcft.CallSign, sNDA, sNDR, seChange.CopilotCanRespond);
                        }
                    }
                }

                return null;
            }
            else
                return null;
        }
        /// <summary>
        /// True only for a current non-AI exchange whose initial phrase has already been spoken.
        /// </summary>
        public bool CanClearReadback()
        {
            if (CurrentSpeechExchange != null)
                if (!CurrentSpeechExchange.isAIExchange)
                    return CurrentSpeechExchange.InitialPhraseSpoken;
            return false;
        }
        /// <summary>
        /// Under the same condition as CanClearReadback, the speaker's queue is cleared so pending
        /// speech is dropped.
        /// </summary>
        public void ResetSayItReadback()
        {
            if (CurrentSpeechExchange != null)
            {
                if (!CurrentSpeechExchange.isAIExchange)
                {
                    if (CurrentSpeechExchange.InitialPhraseSpoken)
                    {
                        exchangeSpeaker.ClearSpeechQueue();
                        log.Info("Interrupt Readback1");
                    }
                }

            }
        }

        public void OnATCListenerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other property changes are ignored.
            if (e.PropertyName == "SayItPhrase")
                SayItPhraseMgr();
        }

        /// <summary>
        /// Reacts to a new say-it phrase. On the ground with emulated speech, an IFR as-filed
        /// clearance is read back for the pilot and the method returns. Otherwise the first
        /// readback phrase may be shown, and pending controller-change flags are cleared once the
        /// radio is on the assigned frequency.
        /// </summary>
        private void SayItPhraseMgr()
        {

            if (ComChannelMgr.speechRecognizer.SpeechEmulated && DataMgr.userAcft.OnGround)
            {
                // we're on the ground and have an IFR clearance - copilot has readback
                var se = new SpeechExchange((IATCController)ComChannel.ATC, SpeechExchangeType.None, DataMgr.userAcft.CallSign, DataMgr.userAcft.SpokenCallSign, "", true);
                // The cleared-to resource text has "Airport" removed before matching. The IFR
                // flight-plan check and the as-filed text are also required.
                if (!string.IsNullOrEmpty(speechMgr.LastSayItPhrase) &&
                    speechMgr.LastSayItPhrase.ToLower().Contains(SR.clrClearedTo.Replace("Airport", "", StringComparison.OrdinalIgnoreCase)) &&
                    DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.Type == P2AEnums.FltPlanType.IFR && speechMgr.LastSayItPhrase.ToLower().Contains(SR.clrAsFiled))
                {
                    if (SoundMgr.PlaySpeechTone)
                        SoundMgr.PlaySpeechRecognizedTone();
                    // Shows the recognized phrase as the pilot speaking, with dashes removed and
                    // no ATC phrase.
                    PublishPhrase(null, speechMgr.LastSayItPhrase.Replace(" - ", ""), SpeechExchangeEventType.PilotSpeaking);
                    // The response starts empty, so unless a valid call sign is found it becomes a
                    // dash plus the spoken call sign.
                    if (!CallSignMgr.PhraseContainsValidCallSign(se.ResponsePhrase))
                        se.ResponsePhrase = se.ResponsePhrase + " - " + DataMgr.userAcft.SpokenCallSign;
                    if (!CallSignMgr.PhraseContainsValidCallSign(se.DisplayResponsePhrase))
                        se.DisplayResponsePhrase = se.DisplayResponsePhrase + " - " + DataMgr.userAcft.SpokenCallSign;
                    // Queued through the channel rather than directly, with false as the second
                    // argument.
                    ComChannel.AddToSpeechExchange(se, false);
                    return;
                }
            }
            else
            {
                // Runs only when speech is not emulated or the aircraft is airborne; an on-ground
                // phrase that fails the clearance test skips it and continues below.
                Helper.CheckCopilotChangeXPDR();
            }
            if (speechMgr.ReadbackPhrases.Count > 0)
            {
                if (!string.IsNullOrEmpty(speechMgr.ReadbackPhrases[0]))
                {
                    if (!string.IsNullOrEmpty(speechMgr.ReadbackPhrases[0]))
                    {
                        // The phrase is shown only when this list-taking Contains reports none of
                        // these tokens.
                        if (!speechMgr.ReadbackPhrases[0].Contains(new List<string>
                            {
                                "C/S",
                                "RDS",
                                "DST",
                                "RGTR"
                            }, true))
                        {
                            ComChannelMgr.ShowReadbackText(speechMgr.ReadbackPhrases[0], 0d);
                        }
                    }
                }
            }


            if (P2ASIM.radioStack != null)
            {
                if (P2ASIM.radioStack.ActiveComCtlr != null)
                {
                    // Once the active COM controller's frequency equals the assigned one, the
                    // channel's controller-change flags are cleared.
                    if (ATCMgr.AssignedFreqInt == P2ASIM.radioStack.ActiveComCtlr.FreqInt)
                    {
                        if (ComChannel.ControllerChanged)
                        {
                            ComChannel.ControllerChanged = false;
                            ComChannel.ControllerChanging = false;
                        }
                    }
                }
            }
        }
    }
}

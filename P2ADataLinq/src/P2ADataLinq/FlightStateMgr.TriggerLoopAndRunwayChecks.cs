/*
 * Drives the flight state machine from a one-second timer: each tick refreshes the cross-track
 * factors and the tracked leg, then runs the checks registered for the current state. Triggers are
 * registered per state through CheckTriggers into StateTriggers. Changing State, or
 * CheckActiveTriggers noticing a mismatch, copies the distinct triggers for that state into
 * ActiveTriggers through SetActiveTriggers. CheckActiveTriggers maps each active FlightTrigger to
 * a public method named "Check" plus the enum name and invokes it by reflection; a check whose
 * conditions are met hands its trigger to the active channel's controller through
 * RespondToFlightTrigger. Shared flags such as PerformingStateChange, FlightStateTimer_Tick and
 * the per-check busy flags, together with marker strings in HandledTriggers and
 * LongHandledTriggers, gate when passes and responses run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Timers;
using System.Xml.Serialization;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;


namespace P2ADataLinq
{
    public partial class FlightStateMgr
    {
        /// <summary>
        /// Created once by Start with a 1000 ms interval and reused after Clear stops it.
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so a slow pass can overlap
        /// the next tick, which CheckActiveTriggers guards against.
        /// </summary>
        private System.Timers.Timer FlightStateTimer;
        /// <summary>
        /// Forces the state to Initialized before starting the timer; if the state already was
        /// Initialized the setter does nothing, so no triggers are reloaded here. The Elapsed
        /// handler is attached only when the timer is first created, so repeated Start calls do not
        /// subscribe it twice.
        /// </summary>
        public void Start()
        {
            State = FlightState.Initialized;
            if (FlightStateTimer == null)
            {
                FlightStateTimer = new System.Timers.Timer(1000);
                FlightStateTimer.Elapsed += FlightStateTimer_Elapsed;
            }
            Started = true;
            FlightStateTimer.Start();
        }

        /// <summary>
        /// Recomputed on every tick from the current aircraft profile type and the route phase of
        /// the ATC flight plan, so readers see the value from the last tick.
        /// </summary>
        public Data.FltPlan.XtFactors XTFactors { get; private set; }
        public P2ADataLinq.P2AEnums.AircraftType acftType { get; private set; }

        private void FlightStateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            XTFactors = Data.FltPlan.LegHelper.GetXtFactors(AircraftProfileMgr.CurrentAcftProfile.AcftType, Data.FltPlan.LegHelper.GetRoutePhase(Data.DataMgr.ATCFltPlan));
            // The leg flown, and with it the plan's next waypoint, follows the aircraft every tick.
            UpdateLegToTrack();
            // Trigger checks run last, so they see the XTFactors and tracked leg set earlier in
            // the same tick.
            CheckActiveTriggers();
        }

        /// <summary>
        /// CallerMemberName and CallerLineNumber are filled in by the compiler at each call site,
        /// so every Info entry records which member logged it and from where.
        /// </summary>
        private void Log(string Message, [CallerMemberName] string memberName = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            AppLogMgr.Info(String.Format(@"{0}\para{1}\para line: {2}", Message, memberName, sourceLineNumber));
        }

        private FlightState _State;
        /// <summary>
        /// Assigning the current value is a no-op: no log, no trigger reload and no StateChanged
        /// event.
        /// </summary>
        public FlightState State
        {
            get
            {
                return _State;
            }
            set
            {
                // The order matters: dynamic triggers are dropped first, the old value is saved to
                // PreviousState before being overwritten so StateChanged receives both, and the
                // new trigger set is loaded before subscribers run, so a handler reading
                // ActiveTriggers sees the new state's checks.
                if (value != _State)
                {
                    Log("New State: " + Enum.GetName(value.GetType(), value));
                    DynamicFlightTriggers.Clear();
                    PreviousState = _State;
                    _State = value;
                    SetActiveTriggers(value);
                    StateChanged?.Invoke(PreviousState, value);
                    AppDataMgr.SetValue("FlightState", value, true);
                }
            }
        }



        /// <summary>
        /// A state counts as VFR when it is listed either as VFR-only or as indeterminate.
        /// </summary>
        public bool IsValidVFRState(FlightState state)
        {
            return (VFR_States.Contains(state) || IndeterminateIFROrVFR_States.Contains(state));
        }

        /// <summary>
        /// Only VFR_States are excluded, so a state in IndeterminateIFROrVFR_States but not in
        /// VFR_States passes both this check and IsValidVFRState.
        /// </summary>
        public bool IsValidIFRState(FlightState state)
        {
            return (VFR_States.Contains(state) == false);
        }

        public bool CurrentStateIsVFR
        {
            get { return IsValidVFRState(State); }
        }



        /// <summary>
        /// Enum.GetName returns null if State holds a value with no named member.
        /// </summary>
        public string StateName
        {
            get
            {
                return Enum.GetName(typeof(FlightState), State);
            }
        }

        private FlightState _PreviousState;
        public FlightState PreviousState
        {
            get
            {
                return _PreviousState;
            }
            set
            {
                _PreviousState = value;
            }
        }

        /// <summary>
        /// Holds the checks run on each tick. When the new state has triggers, SetActiveTriggers
        /// replaces this list with a deduplicated copy, so a reference taken before a state change
        /// may not see later contents.
        /// </summary>
        private List<FlightTrigger> _ActiveTriggers = new List<FlightTrigger>();
        public List<FlightTrigger> ActiveTriggers
        {
            get
            {
                return _ActiveTriggers;
            }
            set
            {
                _ActiveTriggers = value;
            }
        }

        /// <summary>
        /// Registry of state-to-trigger pairs filled by CheckTriggers; duplicates are allowed
        /// because SetActiveTriggers takes the distinct triggers per state.
        /// </summary>
        private List<StateTrigger> _StateTriggers = new List<StateTrigger>();
        public List<StateTrigger> StateTriggers
        {
            get
            {
                return _StateTriggers;
            }
            set
            {
                _StateTriggers = value;
            }
        }

        /// <summary>
        /// Target altitude for the ControllerAltitudeClampDown dynamic trigger; a value of zero or
        /// less turns that check off.
        /// </summary>
        private int _DesiredDescendToAltitude;
        public int DesiredDescendToAltitude
        {
            get
            {
                return _DesiredDescendToAltitude;
            }
            set
            {
                _DesiredDescendToAltitude = value;
            }
        }

        /// <summary>
        /// Stops the timer and resets all per-flight tracking. The triggers of Initialized are loaded
        /// after the trigger and flag collections are cleared, so they are not wiped again.
        /// </summary>
        public void Clear()
        {
            if (FlightStateTimer != null)
            {
                FlightStateTimer.Stop();
            }
            Started = false;
            FinalFix = null;
            _changePublishedAirport = null;
            ConditionFlags.Clear();
            LongHandledTriggers.Clear();
            HandledTriggers.Clear();
            DynamicFlightTriggers.Clear();
            FiredDynamicFlightTriggers.Clear();
            _ReachedCruiseAlt = false;
            IsOffApproachCourse = false;
            IsOffEnrouteCourse = false;
            ActiveTriggers.Clear();
            DepartureRunwayReached = false;
            PastHalfWayOnOutAndBack = false;
            StateOverrideExpiration = null;
            State = FlightState.Initialized;
            SetActiveTriggers(State);   // the setter loads nothing when the state already was Initialized
            PendingDescentClearance = null;
            // Liftoff detection starts armed only if the aircraft is on the ground now; with no
            // user aircraft it starts unarmed and CheckAircraftLiftoff arms it later.
            DepartureRunwayIsAtCurrentLocation = DataMgr.userAcft?.OnGround ?? false;
            // Runs after the state reset, so the float.MaxValue entries SetActiveTriggers just
            // added are discarded; get_SecondsTo still returns float.MaxValue for every trigger.
            FlightTriggerSecondsTo.Clear();
        }

        /// <summary>
        /// Detects if state has changed and sets or resets active triggers.
        /// </summary>
        public void CheckActiveTriggers()
        {
            // Seeds TimeLastPointInTime on the first pass only, while it still holds DateTime's
            // default value.
            if (TimeLastPointInTime.Equals(default(DateTime)))
            {
                TimeLastPointInTime = DateTime.Now;
            }
            Type P2ATime = this.GetType();
            // FlightStateTimer_Tick is set while a pass is running, and an overlapping tick
            // returns early. After more than 15 skipped ticks the flag is taken as stuck, cleared,
            // and this tick runs, so a hung pass cannot stop checking for good. The counter is
            // zeroed only at that point.
            if (FlightStateTimer_Tick)
            {
                FlightStateTimerStateDetainmentCnt++;
                if (FlightStateTimerStateDetainmentCnt > 15)
                {
                    FlightStateTimerStateDetainmentCnt = 0;
                    FlightStateTimer_Tick = false;
                }
                else return;
            }
            // Relies on the enum's numeric order: triggers are reloaded only once the state is
            // past Initialized, and only when the list is empty or the state differs from the one
            // last loaded.
            if (!PerformingStateChange && State > FlightState.Initialized)
            {
                if (ActiveTriggers.Count == 0 || State != LastCheckedState)
                {
                    SetActiveTriggers(State);
                }
            }
            if (PerformingStateChange == false)
            {
                FlightStateTimer_Tick = true;
                string method = "";
                try
                {
                    // Iterates a snapshot because a check that changes State rebuilds
                    // ActiveTriggers mid-loop; the PerformingStateChange test ends the pass once a
                    // rebuild starts.
                    foreach (FlightTrigger trg in ActiveTriggers.ToList())
                    {
                        if (PerformingStateChange == true)
                        {
                            break;
                        }
                        method = Enum.GetName(typeof(FlightTrigger), trg);
                        CurrentMethodRunningByFlightStateMgr = method;
                        // Each trigger maps by name to a public instance method, e.g.
                        // FlightTrigger.ArrivedAtTakeoffPoint resolves to
                        // CheckArrivedAtTakeoffPoint and DynamicFlightTrigger to
                        // CheckDynamicFlightTrigger; a trigger with no such method gets null and
                        // is skipped.
                        MethodInfo mi = P2ATime.GetMethod("Check" + method);

                        // The context flag is raised around each invoke, and any exception thrown
                        // by a check is caught and dropped, so one failing check does not end the
                        // pass for the others.
                        if (mi != null && !BreakOutOfCheckActiveTriggers_ExceptionContext)
                        {
                            BreakOutOfCheckActiveTriggers_ExceptionContext = true;
                            try
                            {
                                mi.Invoke(this, null);
                            }
                            catch
                            {
                            }
                            finally
                            {
                                BreakOutOfCheckActiveTriggers_ExceptionContext = false;
                            }
                        }
                    }
                    // The finally block still runs after this return, clearing both flags so the
                    // next tick can start a pass.
                    return;
                }
                catch (Exception err)
                {
                    // Only errors outside the individual invokes reach this log, with the name of
                    // the trigger being processed at the time.
                    AppLogMgr.Error("Exception in flightstatemgr on trigger: " + method + " - " + err.ToString());
                }
                finally
                {
                    BreakOutOfCheckActiveTriggers_ExceptionContext = false;
                    FlightStateTimer_Tick = false;
                }
            }
        }

        /// <summary>
        /// Registers one StateTrigger per trigger for the given state; it takes effect the next
        /// time SetActiveTriggers runs for that state.
        /// </summary>
        public void CheckTriggers(FlightState State, params FlightTrigger[] Triggers)
        {
            foreach (FlightTrigger Trigger in Triggers)
            {
                StateTrigger trg = new StateTrigger();
                trg.State = State;
                trg.Trigger = Trigger;
                StateTriggers.Add(trg);
            }
        }

        /// <summary>
        /// PerformingStateChange stays true for the whole rebuild, which makes CheckActiveTriggers
        /// skip its reload and break out of its loop meanwhile.
        /// </summary>
        public void SetActiveTriggers(FlightState state)
        {

            PerformingStateChange = true;
            LastCheckedState = state;
            // Example: pairs (S,A), (S,B), (S,A), (T,C) loaded for S give ActiveTriggers [A, B],
            // with SecondsTo entries for A and B set to float.MaxValue.
            IEnumerable<StateTrigger> triggers = StateTriggers.Where(st => st.State == state);
            List<FlightTrigger> ft = (from t in triggers
                                      select t.Trigger).Distinct().ToList();
            ActiveTriggers.Clear();
            FlightTriggerSecondsTo.Clear();
            if (ft.Count() > 0)
            {
                ActiveTriggers.AddRange(ft);
                ActiveTriggers = ActiveTriggers.Distinct().ToList();
                StringBuilder sb = new StringBuilder();
                foreach (FlightTrigger at in ActiveTriggers)
                {
                    if (FlightTriggerSecondsTo.ContainsKey(at) == false)
                    {
                        // float.MaxValue marks the time to the trigger as unknown, the same value
                        // get_SecondsTo returns for an absent trigger.
                        FlightTriggerSecondsTo.Add(at, float.MaxValue);
                    }
                    sb.Append(Enum.GetName(typeof(FlightTrigger), at) + ", ");
                }
                AppLogMgr.Debug("Now monitoring triggers: " + sb.ToString());
            }

            PerformingStateChange = false;
            // Emptying HandledTriggers lets one-shot checks such as CheckClearOfActiveRunway fire
            // again after every reload.
            HandledTriggers.Clear();
        }

        /// <summary>
        /// Returns the stored estimate for an active trigger, or float.MaxValue when the trigger
        /// has no entry.
        /// </summary>
        public float get_SecondsTo(FlightTrigger Trigger)
        {
            if (FlightTriggerSecondsTo.ContainsKey(Trigger))
            {
                return FlightTriggerSecondsTo[Trigger];
            }
            else
            {
                return float.MaxValue;
            }
        }

        /// <summary>
        /// The DirectToWaitOver marker in LongHandledTriggers is what arms CheckDirectToWaitOver;
        /// DirectToPause is the wait in seconds, measured from now.
        /// </summary>
        public void StartDirectToWait(int DirectToPause)
        {
            LongHandledTriggers.Add("DirectToWaitOver");
            DirectToWaitSecs = DirectToPause;
            DirectToWaitStartTime = DateTime.Now;
        }

        /// <summary>
        /// Removing the marker disarms CheckDirectToWaitOver; the zero seconds and
        /// DateTime.MinValue start time are only reset values.
        /// </summary>
        public void StopDirectToWait()
        {
            bool rmvd = LongHandledTriggers.Remove("DirectToWaitOver");
            DirectToWaitSecs = 0;
            DirectToWaitStartTime = DateTime.MinValue;
        }

        /// <summary>
        /// Runs only with an ATC flight plan; each name in DynamicFlightTriggers is handled by its
        /// case, and names without a case are ignored.
        /// </summary>
        public void CheckDynamicFlightTrigger()
        {
            if (DataMgr.ATCFltPlan == null)
            {
                return;
            }
            if (DynamicFlightTriggers.Count > 0)
            {
                foreach (string trigger in DynamicFlightTriggers)
                {
                    switch (trigger)
                    {
                        case nameof(DynamicsFlightTriggerName.ControllerAltitudeClampDown):
                            if (DesiredDescendToAltitude > 0)
                            {
                                if (ATCMgr.AssignedAltitude > DesiredDescendToAltitude)
                                {
                                    // Limits the check to once per 20 s. The time is stamped
                                    // before the altitude tests, so an evaluation that ends in a
                                    // skip still starts a new 20 s wait.
                                    if (DateTime.Now.Subtract(AltitudeDescentAssignedTime).TotalSeconds > 20)
                                    {
                                        AltitudeDescentAssignedTime = DateTime.Now;
                                        int MinAlt = DataMgr.ATCFltPlan.FlightMinAltitude;
                                        // With the plan minimum at or above the desired altitude,
                                        // nothing is sent within 3000 of the minimum, and
                                        // otherwise it is sent once until Clear. Example: desired
                                        // 5000, minimum 6000, assigned 11000 gives 5000 > 3000 and
                                        // fires once; assigned 8000 gives 2000 and is skipped.
                                        // With minimum 4000 it fires every 20 s while assigned
                                        // stays above 5000.
                                        if (MinAlt >= DesiredDescendToAltitude)
                                        {
                                            if (ATCMgr.AssignedAltitude - MinAlt <= 3000)
                                            {
                                                continue;
                                            }
                                            else
                                            {
                                                if (FiredDynamicFlightTriggers.Contains(trigger))
                                                {
                                                    continue;
                                                }
                                            }

                                        }

                                        FiredDynamicFlightTriggers.Add(trigger);
                                        ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(FlightTrigger.DynamicFlightTrigger);
                                    }
                                }
                            }
                            break;
                    }
                }
            };
        }

        /// <summary>
        /// Nothing is checked until a frequency has been assigned. After that the pilot gets
        /// FreqChangeLeadTimeSec, or 40 s when the copilot changes frequencies and that is shorter,
        /// before the off-frequency response is sent.
        /// </summary>
        public void CheckOffAssignedFrequency()
        {
            if (ATCMgr.AssignFreqTime > DateTime.MinValue)
            {
                if (DateTime.Now.Subtract(ATCMgr.AssignFreqTime).TotalSeconds > AppSettings.FreqChangeLeadTimeSec || (AppSettings.CopilotChangesFreq && DateTime.Now.Subtract(ATCMgr.AssignFreqTime).TotalSeconds > 40)) // allow pilot time to change freq
                {
                    if (ATCMgr.AssignedController != null && P2ASIM.radioStack != null && P2ASIM.radioStack.ActiveComCtlr != null)
                    {
                        if (ATCMgr.AssignedController.ShortFrequency != P2ASIM.radioStack.ActiveComCtlr.ShortFrequency)
                        {
                            ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(FlightTrigger.OffAssignedFrequency);
                            // Restarting the assignment clock makes the reminder repeat once per
                            // interval rather than on every tick while the radio stays on the
                            // wrong frequency.
                            ATCMgr.AssignFreqTime = DateTime.Now;
                        }
                        else
                        {
                            // The radio is on the assigned controller's frequency, so the
                            // controller's off-frequency count is set to 0.
                            ComChannelMgr.ActiveChannel.controller.OffFreqChancesLeft = 0;
                        }
                    }
                    return;
                }
            }
            // Before the interval ends, a radio already on the assigned frequency also resets the
            // count.
            if (ATCMgr.AssignedController != null)
            {
                if (ATCMgr.AssignedController.ShortFrequency == P2ASIM.radioStack.ActiveComCtlr.ShortFrequency)
                {
                    ComChannelMgr.ActiveChannel.controller.OffFreqChancesLeft = 0;
                }
            }
        }

        /// <summary>
        /// Fires once the recorded wait has elapsed. The marker is not removed here, so the
        /// response repeats each tick until StopDirectToWait or Clear removes it.
        /// </summary>
        public void CheckDirectToWaitOver()
        {
            if (LongHandledTriggers.Contains("DirectToWaitOver"))
            {
                if (DateTime.Now.Subtract(DirectToWaitStartTime).TotalSeconds >= DirectToWaitSecs)
                {
                    ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(FlightTrigger.DirectToWaitOver);
                }
            }
        }

        /// <summary>
        /// The busy flag skips this check while a pass is already inside it. It fires only when no
        /// ground traffic near the takeoff position of RunwayToCross is closer than 0.5; exceptions
        /// are swallowed and finally resets the flag.
        /// </summary>
        public void CheckNumberOneToCross()
        {
            try
            {
                if (!Checking_NumberOneToCross)
                {
                    Checking_NumberOneToCross = true;
                    if (State == FlightState.WaitingForNumberOneToCross)
                    {
                        if (RunwayToCross != null && RunwayToCross.GndTrafficNearTakeoffPosition().Where(ai => ai.Distance < .5).Count() == 0)
                        {
                            ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(FlightTrigger.NumberOneToCross);
                        }
                    }
                }
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                Checking_NumberOneToCross = false;
            }

        }

        /// <summary>
        /// Follows the pattern of CheckNumberOneToCross, but for the assigned departure runway in
        /// WaitingForNumberOneToDepart.
        /// </summary>
        public void CheckNumberOneForDeparture()
        {
            try
            {
                if (!Checking_NumberOneForDeparture)
                {
                    Checking_NumberOneForDeparture = true;
                    if (State == FlightState.WaitingForNumberOneToDepart)
                    {
                        if (ATCMgr.AssignedDepartureRunway != null)
                        {
                            if (ATCMgr.AssignedDepartureRunway.GndTrafficNearTakeoffPosition().Where(ai => ai.Distance < .5).Count() == 0)
                            {
                                ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(FlightTrigger.NumberOneForDeparture);
                            }
                        }
                    }
                }
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                Checking_NumberOneForDeparture = false;
            }

        }

        /// <summary>
        /// Sends RunwayClearForTaxi while waiting to taxi on RunwayToCross and IsRunwayClear
        /// reports it clear; the busy flag is raised only when that test is actually made.
        /// </summary>
        public void CheckRunwayClearForTaxi()
        {
            try
            {
                if (!CheckingRunwayClearForTaxi)
                {
                    if (RunwayToCross != null)
                    {
                        if (State == FlightState.WaitingToTaxiOnRunway)
                        {
                            CheckingRunwayClearForTaxi = true;
                            if (RunwayToCross.IsRunwayClear())
                            {
                                ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(FlightTrigger.RunwayClearForTaxi);
                            }
                        }
                    }
                }
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                CheckingRunwayClearForTaxi = false;
            }
        }

        /// <summary>
        /// Sends RunwayClearToCross while waiting to cross and the runway reports itself clear to
        /// cross; exceptions are swallowed and the busy flag is reset either way.
        /// </summary>
        public void CheckRunwayClearToCross()
        {
            try
            {
                if (!CheckingRunwayClearToCross)
                {
                    if (RunwayToCross != null)
                    {
                        if (State == FlightState.WaitingToCrossRunway)
                        {
                            CheckingRunwayClearToCross = true;
                            if (RunwayToCross.IsRunwayClearToCross())
                            {
                                ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(FlightTrigger.RunwayClearToCross);
                            }
                            CheckingRunwayClearToCross = false;
                        }
                    }
                }
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                CheckingRunwayClearToCross = false;
            }
        }

        /// <summary>
        /// Unlike the neighbouring checks there is no state test: whenever a runway to cross is set
        /// and IsFinalClear(1) holds, FinalClearForTaxiOnRunway is sent on each pass.
        /// </summary>
        public void CheckFinalClearForTaxiOnRunway()
        {
            try
            {
                if (!Checking_FinalForTaxiOnRunway)
                {
                    if (RunwayToCross != null)
                    {
                        Checking_FinalForTaxiOnRunway = true;
                        if (RunwayToCross.IsFinalClear(1))
                        {
                            ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(FlightTrigger.FinalClearForTaxiOnRunway);
                        }
                    }
                }
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                Checking_FinalForTaxiOnRunway = false;
            }
        }

        /// <summary>
        /// Refreshes the AI traffic list for the runway's takeoff leg and reports clear only when
        /// that list is empty.
        /// </summary>
        public bool IsTakeoffLegClear(DataModel.Runway Rwy)
        {
            Data.DataMgr.AITrafficMgr.UpdateAITrafficOnTakeoffLeg(Rwy);
            if (Data.DataMgr.AITrafficMgr.AITrafficOnTakeoff.Count > 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only a tower-equivalent active controller sends this, based on IsFinalClear(1) for the
        /// assigned runway.
        /// </summary>
        public void CheckFinalClearForTakeoff()
        {
            try
            {
                if (!Checking_FinalForTakeoff)
                {
                    if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains("LineUpPositionClear")) // if we are waiting to line up, no need to say final clear for takeoff
                    {
                        Checking_FinalForTakeoff = true;
                        if (ComChannelMgr.ActiveChannel.controller.ATC.IsEquivalentType(ATCCtlrType.Tower, false))
                        {
                            if (ATCMgr.AssignedRunway.IsFinalClear(1))
                            {
                                ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(FlightTrigger.FinalClearForTakeoff);
                            }
                        }
                    }
                }
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                Checking_FinalForTakeoff = false;
            }
        }

        /// <summary>
        /// The return value is always null, and the reflective caller discards it. The
        /// final-traffic list is refreshed first; LineUpPositionClear then goes only to a tower
        /// controller when final is clear, WaitingPushbackCommencement is marked,
        /// WaitingFinalClearForLineUp is not, and the line-up position itself is clear.
        /// </summary>
        public object CheckLineUpPositionClear()
        {
            try
            {
                DataMgr.AITrafficMgr.UpdateAITrafficOnFinal(ATCMgr.AssignedRunway);
                if (ComChannelMgr.ActiveChannel.controller.ControllerIsTower())
                {
                    if (ATCMgr.AssignedRunway.IsFinalClear(1))
                    {
                        if (LongHandledTriggers.Contains("WaitingPushbackCommencement"))
                        {
                            if (!LongHandledTriggers.Contains("WaitingFinalClearForLineUp"))
                            {
                                if (ATCMgr.AssignedRunway.IsLineUpPositionClear())
                                {
                                    ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(FlightTrigger.LineUpPositionClear);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Can fire only while RunwayClearForTakeoff is not in LongHandledTriggers and
        /// WaitingPushbackCommencement is; a clear runway sends it at once.
        /// </summary>
        public void CheckRunwayClearForTakeoff()
        {
            try
            {
                if (ComChannelMgr.ActiveChannel.controller.ATC.IsEquivalentType(ATCCtlrType.Tower, false))
                {
                    if (!LongHandledTriggers.Contains("RunwayClearForTakeoff"))
                    {
                        if (LongHandledTriggers.Contains("WaitingPushbackCommencement"))
                        {
                            if (ATCMgr.AssignedRunway.IsRunwayClear())
                            {
                                ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(FlightTrigger.RunwayClearForTakeoff);
                            }
                            else if (DataMgr.FltStateMgr.State == P2AEnums.FlightState.AtTakeoffPoint)
                            {
                                // This is the fallback when the runway stays occupied: 61 s after
                                // ArrivedAtTakeoffPoint stamped the time, the clearance is sent
                                // anyway. Setting DateTime.MaxValue makes the elapsed time
                                // negative, so the fallback cannot fire again until a new arrival
                                // is stamped.
                                if (DateTime.Now.Subtract(TimeArrivedAtTakeoffPt).TotalSeconds > 60)
                                {
                                    TimeArrivedAtTakeoffPt = DateTime.MaxValue;
                                    ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(FlightTrigger.RunwayClearForTakeoff);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// All three conditions must hold on one pass: the aircraft is near the assigned runway's
        /// takeoff position, its heading is within 15 degrees of the runway heading either way, and
        /// its ground speed is below 2. The arrival time is restamped on every pass where they
        /// hold.
        /// </summary>
        public void CheckArrivedAtTakeoffPoint()
        {
            try
            {
                if (DataMgr.userAcft.NearTakeoffPosition(ATCMgr.AssignedRunway))
                {
                    if (Math.Abs(Geo.TurnToBearingDegrees(DataMgr.userAcft.MagHeading, ATCMgr.AssignedRunway.RwyHeading)) < 15)
                    {
                        if (DataMgr.userAcft.GS < 2)
                        {
                            TimeArrivedAtTakeoffPt = DateTime.Now;
                            ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(FlightTrigger.ArrivedAtTakeoffPoint);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Acts as an edge detector: any pass on the ground arms the flag, and the first airborne
        /// pass after that sends AircraftLiftoff once and disarms it. Example: on the ground at
        /// tick 1 arms it, airborne at tick 2 fires, still airborne at tick 3 does nothing.
        /// </summary>
        public void CheckAircraftLiftoff()
        {
            if (!DepartureRunwayIsAtCurrentLocation)
            {
                if (DataMgr.userAcft.OnGround)
                {
                    DepartureRunwayIsAtCurrentLocation = true;
                }
            }
            if (DepartureRunwayIsAtCurrentLocation)
            {
                if (DataMgr.userAcft.OnGround == false)
                {
                    DepartureRunwayIsAtCurrentLocation = false;
                    ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(FlightTrigger.AircraftLiftoff);
                }
            }
        }

        /// <summary>
        /// Fires once per trigger reload: during LandingRoll, the first pass off the assigned
        /// arrival runway records the trigger in HandledTriggers, which SetActiveTriggers empties.
        /// </summary>
        public void CheckClearOfActiveRunway()
        {
            if (!HandledTriggers.Contains("ClearOfActiveRunway"))
            {
                if (State == FlightState.LandingRoll)
                {
                    if (DataMgr.userAcft.OnRunway(ATCMgr.AssignedArrivalRunway) == false)
                    {
                        HandledTriggers.Add("ClearOfActiveRunway");
                        ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(FlightTrigger.ClearOfActiveRunway);
                    }
                }
            }
        }


        /// <summary>
        /// Runs the traffic test on every third call: the counter goes 0, 1, 2 and the test runs at
        /// 2, about every 3 s on the 1 s timer.
        /// </summary>
        public void CheckClearedToCrossRunway()
        {
            if (RunwayToCross != null)
            {
                if (State == FlightState.WaitingToCrossRunway)
                {
                    if (CheckCrossRunwayClearCnt >= 2)
                    {
                        CheckCrossRunwayClearCnt = 0;
                        DataMgr.AITrafficMgr.UpdateAITrafficOnOrOverRunway(RunwayToCross);
                        // The runway counts as clear when no AI traffic is on or over it, or when
                        // every entry in AITrafficOnRunway is farther than 0.5; then final must be
                        // empty or its first entry farther than 1.5.
                        if (DataMgr.AITrafficMgr.AITrafficOnOrOverRunway.Count == 0 ||
                                    DataMgr.AITrafficMgr.AITrafficOnRunway.All(ai => ai.Distance > .5)) // runway is clear
                        {
                            DataMgr.AITrafficMgr.UpdateAITrafficOnFinal(RunwayToCross);
                            if (DataMgr.AITrafficMgr.AITrafficOnFinal.Count == 0 || DataMgr.AITrafficMgr.AITrafficOnFinal.First().Distance > 1.5)
                            {
                                ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(FlightTrigger.ClearedToCrossRunway);
                            }
                        }
                    }
                    else
                    {
                        CheckCrossRunwayClearCnt++;
                    }
                }
            }
        }
    }
}

/*
 * Handles the point where the aircraft reaches its current climb altitude: it picks the next
 * altitude to assign and issues it through the speech exchange. It stops early when there is no
 * flight plan, or when a long-lived trigger key shows that cruise altitude has already been given.
 * Otherwise it either follows the next waypoint's target altitude while climb restrictions still
 * apply, or steps NextAssignedAltitude up by the plan's step-climb increment. The result is
 * snapped to cruise altitude when it gets close to it. The chosen altitude is then adjusted for
 * route bearing, copied to NewAssignedAltitude, and handed to CheckAssignedAltitude while
 * _issuingNewAltitude is set.
 */
namespace P2ADataLinq {
#pragma warning disable CS8618
#pragma warning disable CS8600

    using P2ADataLinq.Data;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using Newtonsoft.Json;
    using System.Linq;
    using P2ADataLinq.Speech;


    public partial class Controller : NotifyPropertyChangedBase {

		#region Events


		#region Handled Triggers

		/// <summary>
		/// The exchange is passed by ref, so any phrases filled in here or by CheckAssignedAltitude
		/// go back to the caller.
		/// </summary>
		public void rOnReachedNextClimbAltitude(ref SpeechExchange exch)
		{
			classLogger.Info(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(59260) + ATCMgr.AssignedAltitude.ToString() + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(59337) + DataMgr.userAcft.AltMSL.ToString() + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(59358) + DataMgr.userAcft.VerticalSpeed.ToString() + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(59373) + DataMgr.ATCFltPlan?.CruiseAltitude.ToString());

            // The key tested here is the one added whenever cruise altitude is chosen below, so
            // after that point every call ends here. The HandledTriggers entry is still removed,
            // the same one removed after a normal issue.
            if (DataMgr.ATCFltPlan == null || DataMgr.FltStateMgr.LongHandledTriggers.Contains(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(6574)))
            {
                classLogger.Info(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(59400));
                DataMgr.FltStateMgr.HandledTriggers.Remove(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(6623));
                return;
            }


            // This return happens before any state changes, and it leaves the HandledTriggers
            // entry in place.
            if (StringTools.Contains(exch.InitialPhrase, A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(59471), StringComparison.OrdinalIgnoreCase))
            {
                return;
            }


            // While climb restrictions still apply, the next waypoint's target is used only if it
            // is above the current assignment. Otherwise a condition flag is set, and
            // NextAssignedAltitude keeps its old value.
            if (!DataMgr.ATCFltPlan.PastLastClimbAltRestriction && !AppSettings.ATCIgnoresSIDAltitudeRestrictions)
            {
                classLogger.Info(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(59482));
                if (DataMgr.ATCFltPlan.NextWpt.TargetAltitude > ATCMgr.AssignedAltitude)
                {
                    ATCMgr.NextAssignedAltitude = DataMgr.ATCFltPlan.NextWpt.TargetAltitude;
                }
                else
                {
                    DataMgr.FltStateMgr.ConditionFlags.Add(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(59543));
                }
            }
            else if (ATCMgr.AssignedAltitude <= ATCMgr.NextAssignedAltitude)  // if >= we are not going to climb anyway.
            {
                // Once NextAssignedAltitude has reached cruise altitude, this block is skipped and
                // no further step is added.
                if (ATCMgr.NextAssignedAltitude < DataMgr.ATCFltPlan.CruiseAltitude)    // it has not told the pilot this is the top altitude yet
                {
                    DataMgr.FltStateMgr.ConditionFlags.Remove(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(59543));
                    // CalcStepClimb runs only while the increment is zero, so a computed value
                    // stays on the plan and is reused on later calls.
                    if (DataMgr.ATCFltPlan.StepClimbIncrement == 0)
                        DataMgr.ATCFltPlan.CalcStepClimb();

                    // This fallback keeps every step above zero, so each call moves
                    // NextAssignedAltitude upward.
                    if (DataMgr.ATCFltPlan.StepClimbIncrement == 0) // well not all routes have points with step climb restrictions so just give it something
                        DataMgr.ATCFltPlan.StepClimbIncrement = 4000;

                    ATCMgr.NextAssignedAltitude += DataMgr.ATCFltPlan.StepClimbIncrement;
                    // Example: next 20000 plus 4000 gives 24000. With cruise 25000 the gap is
                    // 1000, which is within 2000, so it snaps to 25000 and the final key is added.
                    // With cruise 35000 it stays at 24000.
                    if (ATCMgr.NextAssignedAltitude >= DataMgr.ATCFltPlan.CruiseAltitude || DataMgr.ATCFltPlan.CruiseAltitude - ATCMgr.NextAssignedAltitude <= 2000)
                        // +2000 cuz because if we get all the way there, then we want to switch back and tell them they finally reached the top alt
                    {
                        ATCMgr.NextAssignedAltitude = DataMgr.ATCFltPlan.CruiseAltitude;
                        DataMgr.FltStateMgr.LongHandledTriggers.Add(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(6574));
                        classLogger.Info(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(6574));
                    }
                    classLogger.Info(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(59610) + ATCMgr.NextAssignedAltitude.ToString() + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(59659) + ATCMgr.AssignedAltitude.ToString());
                }
            }

            // A new altitude is issued only when it is above the current assignment. Otherwise the
            // method ends without touching the exchange.
            if (ATCMgr.NextAssignedAltitude > ATCMgr.AssignedAltitude)
            {
                ATCMgr.NextAssignedAltitude = Helper.CalculateBearingBasedAltitude(ATCMgr.NextAssignedAltitude, DataMgr.ATCFltPlan.RouteBearing, false, true);
                // The bearing adjustment can move the value, so the cruise-altitude snap is
                // checked again on the adjusted number.
                if (ATCMgr.NextAssignedAltitude >= DataMgr.ATCFltPlan.CruiseAltitude || DataMgr.ATCFltPlan.CruiseAltitude - ATCMgr.NextAssignedAltitude <= 2000)
                    // +2000 cuz because if we get all the way there, then we want to switch back and tell them they finally reached the top alt
                {
                    ATCMgr.NextAssignedAltitude = DataMgr.ATCFltPlan.CruiseAltitude;
                    DataMgr.FltStateMgr.LongHandledTriggers.Add(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(6574));
                    classLogger.Info(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(6574));
                }

                // This clears a different long-lived key before the new altitude is issued.
                DataMgr.FltStateMgr.LongHandledTriggers.Remove(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(6527));

                // The flag is true only while CheckAssignedAltitude runs for this issue and is
                // reset right after it.
                _issuingNewAltitude = true;
                ATCMgr.NewAssignedAltitude = ATCMgr.NextAssignedAltitude;
                classLogger.Info(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(59704) + ATCMgr.NextAssignedAltitude.ToString() + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(59659) + ATCMgr.AssignedAltitude.ToString());

                if (ATCMgr.NewAssignedAltitude > ATCMgr.AssignedAltitude)
                {
                    // The Contains check keeps this key from being added twice across repeated
                    // climbs.
                    if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(6466)))
                        DataMgr.FltStateMgr.LongHandledTriggers.Add(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(6466));
                }

                // Default call-sign phrases are built only when the caller supplied no initial
                // phrase, so an existing phrase is kept.
                if (string.IsNullOrEmpty(exch.InitialPhrase))
                {
                    exch.InitialPhrase = $"{DataMgr.userAcft.SpokenCallSign}{A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(5270)}";
                    exch.DisplayPhrase = $"{DataMgr.userAcft.SpokenCallSign}{A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(5270)}";
                    exch.ResponsePhrase = $"{A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(9743)}{DataMgr.userAcft.SpokenCallSign}{A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(5270)}";
                    exch.DisplayResponsePhrase = exch.ResponsePhrase;
                }

                CheckAssignedAltitude(ref exch, false, false, false, false);

                _issuingNewAltitude = false;
                // Removing this entry after issuing lets the trigger be handled again at the next
                // climb altitude.
                DataMgr.FltStateMgr.HandledTriggers.Remove(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(6623));
            }
        }







        #endregion Handled Triggers





        #endregion Events





#pragma warning restore CS8618
#pragma warning restore CS8600
    }



}

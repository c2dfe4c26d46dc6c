/*
 * Holds the flight-plan view model's planning values and the handlers that keep the screen, the
 * GPS flight plan in DataMgr and the planned and assigned procedures in ATCMgr in step. Property
 * changes raised by the GPS plan come in through onFltPlan_PropertyChanged, which copies them to
 * ATCMgr or re-raises the matching display-string properties. The Set* commands share one numeric
 * keypad: the command records a caller id, and the Accept handler writes the entered value to the
 * plan and to app settings according to that id. Changing the plan's values unchecks the Validate
 * button, so ValidateFltPlan must be run again before the plan counts as validated.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using HtmlAgilityPack;
using P2ADataLinq;
using P2ADataLinq.Data;
using WelmeDor.Map;
using GMap.NET;
using GMap.NET.WindowsPresentation;
using WelmeDor.Panels.FltPlanPanels;
using WelmeDor.Panels.Keyboards;
using WelmeDor.Utilities;
using NLog;
using Microsoft.Win32;
using P2ADataLinq.DataModel;
using WelmeDor.Panels;

using P2AEnums = P2ADataLinq.P2AEnums;

namespace WelmeDor.ViewModel
{
    public partial class FltPlanVM : VMBase
    {

        /// <summary>
        /// Bound command for the Validate button; the setter only raises a change when a different
        /// command instance is stored, and the other command properties below follow the same
        /// pattern.
        /// </summary>
        public VMCommand validateCommand
        {
            get => _validateCommand;
            set
            {
                if (Equals(_validateCommand, value)) return;
                _validateCommand = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Fills the approach final-bearing and navigation-frequency labels from the active
        /// approach; the frequency label is hidden rather than collapsed when the approach has no
        /// nav frequency, so the layout keeps its place.
        /// </summary>
        public void ShowApprBearingAndFreq()
        {
            if (DataMgr.GPSFltPlan.ActiveApproach != null)
            {
                ApprFinalBrgLabelText = "Final Brg:" + DataMgr.GPSFltPlan.ActiveApproach.FinalBearing.ToString();
                if (DataMgr.GPSFltPlan.ActiveApproach.navFreq != null)
                {
                    ApprFreqLabelText = "Nav Freq:" + DataMgr.GPSFltPlan.ActiveApproach.navFreq.FrequencyStr;
                    ApprFreqVisibility = Visibility.Visible;
                }
                else
                {
                    ApprFreqLabelText = "";
                    ApprFreqVisibility = Visibility.Hidden;
                }
            }
            // Runs whether or not an approach is active, so with no active approach the bearing
            // label shows whatever text it last held.
            ApprFinalBrgVisibility = Visibility.Visible;

        }

        /// <summary>
        /// Collapsed rather than Hidden, so both labels give up their layout space until
        /// ShowApprBearingAndFreq is called again.
        /// </summary>
        public void HideApprBearingAndFreq()
        {
            ApprFreqVisibility = Visibility.Collapsed;
            ApprFinalBrgVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Rebuilds the active SID, STAR and approach before validating, so Validate checks their
        /// current legs and not ones built for an earlier plan state.
        /// </summary>
        private void ValidateFltPlan()
        {
            if (DataMgr.GPSFltPlan.ActiveSID != null)
            {
                DataMgr.GPSFltPlan.ActiveSID.Init(false);
            }
            if (DataMgr.GPSFltPlan.ActiveSTAR != null)
            {
                DataMgr.GPSFltPlan.ActiveSTAR.Init(false);
            }

            if (DataMgr.GPSFltPlan.ActiveApproach != null)
            {
                // GetAwaiter().GetResult() blocks the calling thread until the approach build task
                // finishes, and any exception from it is rethrown here unwrapped rather than as an
                // AggregateException.
                DataMgr.GPSFltPlan.ActiveApproach.Build(false).GetAwaiter().GetResult();
            }

            IsValidated = DataMgr.GPSFltPlan.Validate();
            // The main window is told the plan changed whether validation passed or failed.
            mainWindowVM.FlightPlanChanged(true, true, false);

            if (!IsValidated)
            {
                // The busy flag is cleared before the modal message box, because MessageBox.Show
                // blocks until the user dismisses it.
                IsBusy = false;
                MessageBox.Show(DataMgr.GPSFltPlan.ValidityMessage, "Flight Plan Validation Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                // The message is cleared once shown, so the next failed validation does not show
                // this message again.
                DataMgr.GPSFltPlan.ValidityMessage = "";
                FltPlanVM.fltPlanPanel.btnValidate.IsChecked = false;
            }

            // Runs on both outcomes, after the Validate button's state has been set to match.
            RaiseNewFltPlanEvents(false, false, true);
        }

        /// <summary>
        /// Validation needs a plan with both a departure and a destination airport; a missing
        /// intermediate route is not checked here.
        /// </summary>
        public bool CanValidateFltPlan()
        {
            return ((DataMgr.GPSFltPlan != null) && (DataMgr.GPSFltPlan.DepartureAirport != null && DataMgr.GPSFltPlan.DestinationAirport != null));
        }


        public VMCommand newFltPlanCommand
        {
            get
            {
                return _newFltPlanCommand;
            }
            set
            {
                if (Equals(_newFltPlanCommand, value)) return;
                _newFltPlanCommand = value;
                RaisePropertyChanged();

            }
        }
        /// <summary>
        /// Starts over with fresh GPS and ATC plans and clears the displayed route, the map route,
        /// the approach overlay and ATC assignments. Nothing is reset when the flight-plan map
        /// overlay has not yet been created.
        /// </summary>
        internal void NewFltPlan()
        {
            if (overlayFltPlan == null) return;
            CreateNewGPSFltPlan();
            CreateNewATCFltPlan();
            DisplayRoute.Clear();
            ClearMapRoute();
            mainWindowVM.ClearApprOverlay();
            ATCMgr.Clear();
            FileBtnIsChecked = false;
            IsValidated = false;

            // Each bound display property is re-raised by name so the panel re-reads it from the
            // new, empty plans; a display property added later must be added to this list or it
            // keeps showing the old plan.
            RaisePropertyChanged("PlannedDepRwyStr");
            RaisePropertyChanged("PlannedApproachStr");
            RaisePropertyChanged("PlannedArrRwyStr");
            RaisePropertyChanged("PlannedSIDStr");
            RaisePropertyChanged("PlannedSTARStr");

            RaisePropertyChanged("AssignedDepRwyStr");
            RaisePropertyChanged("AssignedApproachStr");
            RaisePropertyChanged("AssignedArrRwyStr");
            RaisePropertyChanged("AssignedSIDStr");
            RaisePropertyChanged("AssignedSTARStr");

            RaisePropertyChanged("AssignedDepRwyColor");
            RaisePropertyChanged("AssignedApproachColor");
            RaisePropertyChanged("AssignedArrRwyColor");
            RaisePropertyChanged("AssignedSIDColor");
            RaisePropertyChanged("AssignedSTARColor");

            RaisePropertyChanged("CruiseAltStr");
            RaisePropertyChanged("PlanGSStr");
            RaisePropertyChanged("IFRisChecked");
            RaisePropertyChanged("VFRisChecked");
            RaisePropertyChanged("PlanDistStr");
            RaisePropertyChanged("PlanETEStr");
            RaisePropertyChanged("TODDistStr");
            RaisePropertyChanged("ClimbRateStr");
            RaisePropertyChanged("DescentRateStr");

            mainWindowVM.FlightPlanChanged(true, true, false);
        }

        public bool CanNewFltPlan()
        {
            return true;
        }


        /// <summary>
        /// The IFR and VFR radio buttons both read the plan's Type, so exactly one is checked when
        /// a plan exists and neither is checked when there is none.
        /// </summary>
        public bool IFRisChecked
        {
            get
            {
                if (DataMgr.GPSFltPlan == null) return false;
                else return (DataMgr.GPSFltPlan.Type == P2AEnums.FltPlanType.IFR ? true : false);

            }
            set
            {
                // Comparing with the getter stops the binding's own echo from reassigning the type
                // and raising the event again.
                if (IFRisChecked == value) return;
                if (DataMgr.GPSFltPlan == null)
                {
                    // Setting a flag with no plan creates a new GPS plan first, so the type always
                    // lands on a plan object.
                    CreateNewGPSFltPlan();
                    DataMgr.GPSFltPlan.Type = P2AEnums.FltPlanType.IFR;
                }
                // Only a true value writes the type; unchecking IFR leaves Type as it is, and the
                // type moves to VFR only through VFRisChecked's setter.
                if (value == true)
                {
                    DataMgr.GPSFltPlan.Type = P2AEnums.FltPlanType.IFR;
                }
                // Only this property is raised; the partner radio button is not re-read here.
                RaisePropertyChanged();

            }
        }

        /// <summary>
        /// Mirror of IFRisChecked for the VFR radio button; unlike that setter, creating a new plan
        /// here does not force a type before the value check.
        /// </summary>
        public bool VFRisChecked
        {
            get
            {
                if (DataMgr.GPSFltPlan == null) return false;
                else return (DataMgr.GPSFltPlan.Type == P2AEnums.FltPlanType.VFR ? true : false);
            }
            set
            {
                if (VFRisChecked == value) return;
                if (DataMgr.GPSFltPlan == null)
                {
                    CreateNewGPSFltPlan();
                }
                if (value == true)
                {
                    DataMgr.GPSFltPlan.Type = P2AEnums.FltPlanType.VFR;
                }
                RaisePropertyChanged();
            }
        }


        /// <summary>
        /// Dispatches GPS plan property-change events by name. Calculated values only re-raise
        /// their display-string property, while airport and procedure changes also reconcile the
        /// planned and, when forced by settings, assigned runways and procedures in ATCMgr.
        /// </summary>
        internal void onFltPlan_PropertyChanged(object sender, P2A_PropertyChangedEventArgs e)
        {

            if (e.PropertyName == "NextWpt")
            {
                NextWpt = DataMgr.GPSFltPlan.NextWpt;
            }
            else if (e.PropertyName == "AddWpt")
            {
                // A waypoint added to the plan rebuilds and redraws the displayed route with every
                // rebuild option off.
                BuildAndDisplayRoute(false, false, false, false);
            }
            else if (e.PropertyName == "CruiseAltitude")
            {
                RaisePropertyChanged("CruiseAltStr");
            }
            else if (e.PropertyName == "PlanGS")
            {
                RaisePropertyChanged("PlanGSStr");
            }
            else if (e.PropertyName == "PlanDist")
            {
                RaisePropertyChanged("PlanDistStr");
            }
            else if (e.PropertyName == "PlanETE")
            {
                RaisePropertyChanged("PlanETEStr");
            }
            else if (e.PropertyName == "TODDist")
            {
                RaisePropertyChanged("TODDistStr");
            }
            else if (e.PropertyName == "ClimbRate")
            {
                RaisePropertyChanged("ClimbRateStr");
            }
            else if (e.PropertyName == "DescentRate")
            {
                RaisePropertyChanged("DescentRateStr");
            }
            else if (e.PropertyName == "DepartureAirport")
            {
                if (e.NewValue is Airport)
                {
                    // The airport is written back only when it differs by ICAO code, so an event
                    // whose new value already matches the plan does not reassign it.
                    if (DataMgr.GPSFltPlan.DepartureAirport == null || DataMgr.GPSFltPlan.DepartureAirport.IcaoCode != ((Airport)e.NewValue).IcaoCode)
                    {
                        DataMgr.GPSFltPlan.DepartureAirport = (Airport)e.NewValue;
                    }
                }

                // With no departure airport there is nothing to reconcile with ATC.
                if (DataMgr.GPSFltPlan.DepartureAirport == null) return;

                // Only a planned runway that belongs to another airport is replaced; a null
                // planned runway or one already at this airport is left alone, as are the map and
                // labels. For example, changing from airport A to B with A's runway planned
                // switches to B's IFR departure runway.
                if (ATCMgr.PlannedDepRunway != null && ATCMgr.PlannedDepRunway.AirportId != DataMgr.GPSFltPlan.DepartureAirport.Id)
                {
                    ATCMgr.PlannedDepRunway = DataMgr.GPSFltPlan.DepartureAirport.IFRDepartureRunway;
                    // The active SID is kept only if it belongs to the new departure airport;
                    // otherwise it is cleared from both ATC and the plan, so no SID from the old
                    // airport remains.
                    if (DataMgr.GPSFltPlan.ActiveSID != null && DataMgr.GPSFltPlan.ActiveSID.Airport.IcaoCode == DataMgr.GPSFltPlan.DepartureAirport.IcaoCode)
                    {
                        ATCMgr.PlannedSID = DataMgr.GPSFltPlan.ActiveSID;
                    }
                    else
                    {
                        ATCMgr.PlannedSID = null;
                        DataMgr.GPSFltPlan.ActiveSID = null;
                    }

                    // With ForceDepRwy set, the assigned runway and SID follow the planned ones at
                    // once instead of waiting for an ATC assignment.
                    if (AppSettings.ForceDepRwy == true)
                    {
                        ATCMgr.AssignedDepartureRunway = ATCMgr.PlannedDepRunway;
                        ATCMgr.AssignedSID = ATCMgr.PlannedSID;
                    }

                    // Invoke runs the overlay clear and the button reset synchronously on the UI
                    // thread, since these touch WPF controls and this handler does not itself
                    // switch threads.
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {
                        mainWindowVM.ClearApprOverlay();
                        MainWindowVM.mnWindow.btnApprRte.IsChecked = false;
                    } ));
                    
                    // Redraws the plan route on the flight-plan overlay so the new departure
                    // runway is shown.
                    DrawRoute(overlayFltPlan, DataMgr.GPSFltPlan, true, false);
                    RaisePropertyChanged("AssignedDepRwyStr");
                    RaisePropertyChanged("AssignedSIDStr");
                    RaisePropertyChanged("AssignedDepRwyColor");
                    RaisePropertyChanged("AssignedSIDColor");

                }
            }
            else if (e.PropertyName == "ActiveSID")
            {
                // Acts only when the plan's SID differs from ATC's planned SID; the planned
                // departure runway follows the SID's active runway, and a cleared SID leaves the
                // planned runway as it was.
                if (ATCMgr.PlannedSID != DataMgr.GPSFltPlan.ActiveSID)
                {
                    ATCMgr.PlannedSID = DataMgr.GPSFltPlan.ActiveSID;
                    if (ATCMgr.PlannedSID != null)
                    {
                        ATCMgr.PlannedDepRunway = ATCMgr.PlannedSID.ActiveRunway;
                    }

                    if (AppSettings.ForceDepRwy == true)
                    {
                        ATCMgr.AssignedDepartureRunway = ATCMgr.PlannedDepRunway;
                        ATCMgr.AssignedSID = ATCMgr.PlannedSID;
                    }

                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {
                        mainWindowVM.ClearApprOverlay();
                        MainWindowVM.mnWindow.btnApprRte.IsChecked = false;
                    } ));
                }
                
                // Runs even when the SID was already in step with ATC.
                RaiseNewFltPlanEvents(false, false, false);

            }
            else if (e.PropertyName == "DestinationAirport")
            {
                if (e.NewValue is Airport)
                {
                    if (DataMgr.GPSFltPlan.DestinationAirport == null || DataMgr.GPSFltPlan.DestinationAirport.IcaoCode != ((Airport)e.NewValue).IcaoCode)
                    {
                        DataMgr.GPSFltPlan.DestinationAirport = (Airport)e.NewValue;
                    }

                }

                // Acts only when a destination is set, a planned arrival runway exists and it
                // belongs to a different airport; in every other case the handler ends here
                // without raising any label changes.
                if (DataMgr.GPSFltPlan.DestinationAirport == null || ATCMgr.PlannedArrivalRunway == null || ATCMgr.PlannedArrivalRunway.AirportId == DataMgr.GPSFltPlan.DestinationAirport.Id) return;
                // The planned arrival runway becomes the new destination's IFR arrival runway; the
                // planned STAR and approach are not changed in this branch.
                ATCMgr.PlannedArrivalRunway = DataMgr.GPSFltPlan.DestinationAirport.IFRArrivalRunway;

                if (AppSettings.ForceArrRwy == true)
                {
                    ATCMgr.AssignedArrivalRunway = ATCMgr.PlannedArrivalRunway;
                }

                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {
                    mainWindowVM.ClearApprOverlay();
                    MainWindowVM.mnWindow.btnApprRte.IsChecked = false;
                } ));

                RaisePropertyChanged("AssignedArrRwyStr");
                RaisePropertyChanged("AssignedSTARStr");
                RaisePropertyChanged("AssignedApproachStr");
                RaisePropertyChanged("AssignedArrRwyColor");
                RaisePropertyChanged("AssignedSTARColor");
                RaisePropertyChanged("AssignedApproachColor");
            }

            else if (e.PropertyName == "ActiveApproach")
            {
                // The approach is kept as planned only when it belongs to the destination airport;
                // this comparison expects DestinationAirport to be set whenever an approach is
                // active.
                if (DataMgr.GPSFltPlan.ActiveApproach != null && DataMgr.GPSFltPlan.ActiveApproach.AirportId == DataMgr.GPSFltPlan.DestinationAirport.Id)
                {
                    ATCMgr.PlannedApproach = DataMgr.GPSFltPlan.ActiveApproach;
                }
                else
                {
                    ATCMgr.PlannedApproach = null;
                }
                
                // With ForceArrRwy set, the assigned arrival runway and approach are copied from
                // the planned ones.
                if (AppSettings.ForceArrRwy == true)
                {
                    ATCMgr.AssignedArrivalRunway = ATCMgr.PlannedArrivalRunway;
                    ATCMgr.AssignedApproach = ATCMgr.PlannedApproach;
                }

                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {
                    mainWindowVM.ClearApprOverlay();
                    MainWindowVM.mnWindow.btnApprRte.IsChecked = false;
                } ));

                RaisePropertyChanged("AssignedArrRwyStr");
                RaisePropertyChanged("AssignedApproachStr");
                RaisePropertyChanged("AssignedArrRwyColor");
                RaisePropertyChanged("AssignedApproachColor");
            }
            else if (e.PropertyName == "ActiveSTAR")
            {
                // Same rule as for the approach: a STAR is planned only when it serves the
                // destination airport, and it also expects a destination airport whenever a STAR
                // is active.
                if (DataMgr.GPSFltPlan.ActiveSTAR != null && DataMgr.GPSFltPlan.ActiveSTAR.AirportId == DataMgr.GPSFltPlan.DestinationAirport.Id)
                {
                    ATCMgr.PlannedSTAR = DataMgr.GPSFltPlan.ActiveSTAR;
                }
                else
                {
                    ATCMgr.PlannedSTAR = null;
                }

                // With ForceArrRwy set, the assigned arrival runway and STAR follow the planned
                // ones.
                if (AppSettings.ForceArrRwy == true)
                {
                    ATCMgr.AssignedArrivalRunway = ATCMgr.PlannedArrivalRunway;
                    ATCMgr.AssignedSTAR = ATCMgr.PlannedSTAR;
                }

                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {
                    mainWindowVM.ClearApprOverlay();
                    MainWindowVM.mnWindow.btnApprRte.IsChecked = false;
                } ));

                RaisePropertyChanged("AssignedSTARStr");
                RaisePropertyChanged("AssignedArrRwyStr");
                RaisePropertyChanged("AssignedArrRwyColor");
                RaisePropertyChanged("AssignedSTARColor");
            }

            else if (e.PropertyName == "DepartureRwy")
            {
                RaisePropertyChanged("AssignedDepRwyStr");
            }

            else if (e.PropertyName == "ArrivalRwy")
            {
                RaisePropertyChanged("AssignedArrRwyStr");
            }

        }

        /// <summary>
        /// Formats the cruise altitude as a flight level above the transition altitude and in feet
        /// below it. The transition altitude comes from the departure airport, then the aircraft's
        /// current value once it has a position, then 18000. For example, 35000 with 18000 gives
        /// "FL 350", while 5000 gives "5,000 Ft".
        /// </summary>
        public string CruiseAltStr
        {
            get
            {
                if (fltPlan == null)
                {
                    return "- - -";
                }

                int alt = fltPlan.CruiseAltitude;
                // Zero means no cruise altitude has been entered.
                if (alt == 0)
                {
                    return "- - -";
                }

                long transAlt;
                if(fltPlan != null && fltPlan.DepartureAirport != null && fltPlan.DepartureAirport.TransitionAltitude > 0)
                {
                    transAlt = (long)fltPlan.DepartureAirport.TransitionAltitude;
                }    
                else if(DataMgr.userAcft != null && !DataMgr.userAcft.Position.IsEmpty && DataMgr.userAcft.CurrentTransitionAltitude > 0)
                {
                    transAlt = DataMgr.userAcft.CurrentTransitionAltitude;
                }
                else
                {
                    transAlt = 18000;
                }

                // Above the transition altitude the value is turned into hundreds of feet; with a
                // departure transition altitude of 6000, an entry of 8000 becomes 80 and shows "FL
                // 080".
                if (alt > transAlt)
                {
                    alt = alt / 100;
                }

                // Also divides any value still at or above 18000 feet, which covers a transition
                // altitude that is itself above 18000.
                if (alt >= 18000)
                {
                    alt = alt / 100;
                }

                // Values below 500 are treated as flight levels and padded to three digits, so a
                // keypad entry of 250 shows "FL 250".
                if (alt < 500)
                {
                    return "FL " + alt.ToString("000");
                }
                else
                {
                    return alt.ToString("###,###") + " Ft";
                }
            }
        }

        public string PlanGSStr
        {
            get
            {
                if (fltPlan == null)
                {
                    return "- - - -";
                }

                // The "###" format only applies to positive speeds; zero or less shows the dashed
                // placeholder.
                int gs = fltPlan.PlanGS;
                if (gs > 0)
                {
                    return gs.ToString("###") + " kts";
                }
                else
                {
                    return "- - - -";
                }
            }
        }

        public string PlanDistStr
        {
            get
            {
                if (DataMgr.GPSFltPlan != null)
                {
                    // The distance is rounded to one decimal and printed with the current culture,
                    // so 123.46 shows as "123.5 NM".
                    return Math.Round(DataMgr.GPSFltPlan.PlanDist, 1).ToString() + " NM";
                }
                else
                {
                    return "- - - NM";
                }
            }
        }

        public string TODDistStr
        {
            get
            {
                if (DataMgr.GPSFltPlan != null)
                {
                    // Top-of-descent distance uses the same one-decimal rounding as the plan
                    // distance.
                    return Math.Round(DataMgr.GPSFltPlan.TODDist, 1).ToString() + " NM";
                }
                else
                {
                    return "- - - NM";
                }
            }
        }

        public string PlanETEStr
        {
            get
            {
                if (DataMgr.GPSFltPlan != null)
                {
                    // The "hh" specifier is the hours component of the TimeSpan, so whole days are
                    // dropped: 25 hours 10 minutes shows as "01:10:00".
                    return DataMgr.GPSFltPlan.PlanETE.ToString(@"hh\:mm\:ss");
                }
                else
                {
                    return "00:00:00";
                }
            }
        }

        public Visibility ApprFinalBrgVisibility
        {
            get => _ApprFinalBrgVisibility;
            set
            {
                if (_ApprFinalBrgVisibility == value) return;
                _ApprFinalBrgVisibility = value;
                RaisePropertyChanged();
            }
        }

        public string ApprFinalBrgLabelText
        {
            get => _ApprFinalBrgLabelText;
            set
            {
                // String.Equals handles null on either side, so setting null twice raises no
                // change.
                if (String.Equals(_ApprFinalBrgLabelText, value)) return;
                _ApprFinalBrgLabelText = value;
                RaisePropertyChanged();
            }
        }


        public Visibility ApprFreqVisibility
        {
            get => _ApprFreqVisibility;
            set
            {
                if (_ApprFreqVisibility == value) return;
                _ApprFreqVisibility = value;
                RaisePropertyChanged();
            }
        }

        public string ApprFreqLabelText
        {
            get => _ApprFreqLabelText;
            set
            {
                if (String.Equals(_ApprFreqLabelText, value)) return;
                _ApprFreqLabelText = value;
                RaisePropertyChanged();
            }
        }

        public string ClimbRateStr
        {
            get
            {

                // Zero is treated as not yet known and shown as dashes.
                if (ClimbRate == 0)
                {
                    return "- - -";
                }
                else
                {
                    return ClimbRate.ToString("###") + " FPM";
                }
            }
        }

        public string DescentRateStr
        {
            get
            {
                // Four dashes with no plan and three when the plan's rate is zero, matching
                // PlanGSStr's and CruiseAltStr's placeholders.
                if (fltPlan == null)
                {
                    return "- - - -";
                }

                if (fltPlan.DescentRate == 0)
                {
                    return "- - -";
                }
                else
                {
                    return fltPlan.DescentRate.ToString("####") + " FPM";
                }
            }
        }

        /// <summary>
        /// Applies the new aircraft profile to the current plan and then rebuilds the routes and
        /// recalculates descents, climb, speeds and tracks in that order, since the speeds and leg
        /// times depend on the rebuilt routes.
        /// </summary>
        private void OnAircraftProfileChanged(EventArgs e)
        {
            currentAcftProfile = AircraftProfileMgr.CurrentAcftProfile;
            if(fltPlan != null)
            {
                fltPlan.acftProfile = currentAcftProfile;
                try
                {
                    fltPlan.BuildFullAndDisplayRoutes();
                    fltPlan.CalcApproachDescent();
                    fltPlan.CalcDescent();
                    fltPlan.CalcSTARDescent();
                    fltPlan.CalculateClimb();
                    fltPlan.CalcSpeedsAndTracks();
                    // The plan ETE is the sum of every displayed leg's ETE; legs of 10 and 20
                    // minutes give 1800 seconds, 00:30:00.
                    fltPlan.PlanETE = TimeSpan.FromSeconds(fltPlan.DisplayRoute.Sum(x => x.TrackETE.TotalSeconds));
                }
                catch(Exception ex)
                {
                    // Any failure in the recalculation is shown to the user and not rethrown, so
                    // the plan can be left with only some steps recalculated.
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Builds the shared numeric keypad once and adds it to the flight-plan panel's grid. Its
        /// height starts at 0, and the Set* methods use a zero height to mean the keypad is not
        /// shown.
        /// </summary>
        private void CreateNumKeypad()
        {
            numKeyPad = new NumericEntryPanel();
            numKeyPad.Clear();
            numKeyPadFlyIn = new ControlFlyIn();

            numKeyPad.Height = 0;
            numKeyPad.Margin = new Thickness(80, 80, 0, 0);
            numKeyPad.HorizontalAlignment = HorizontalAlignment.Left;
            numKeyPad.VerticalAlignment = VerticalAlignment.Top;
            numKeyPad.btnBack.Click += onNumKeyPadBackBtn_Clicked;
            numKeyPad.btnAccept.Click += onNumKeyPadAcceptBtn_Clicked;

            FltPlanVM.fltPlanPanel.gridMain.Children.Add(numKeyPad);
        }

        /// <summary>
        /// Back only flies the keypad out; nothing is written to the plan.
        /// </summary>
        private void onNumKeyPadBackBtn_Clicked(object sender, RoutedEventArgs e)
        {
            numKeyPadFlyIn.FlyOut();
        }

        /// <summary>
        /// Writes the entered keypad value to the plan field chosen by the caller id that the
        /// opening Set* method stored, saves it to app data so the next plan can reuse it, and
        /// re-raises the affected display strings, including TOD, ETE and distance, which depend on
        /// these values.
        /// </summary>
        private void onNumKeyPadAcceptBtn_Clicked(object sender, RoutedEventArgs e)
        {
            if (DataMgr.GPSFltPlan == null)
            {
                CreateNewGPSFltPlan();
            }

            // Any accepted value marks the plan as Planned, even when the caller id matches no
            // case below.
            DataMgr.GPSFltPlan.State = P2AEnums.FltPlanState.Planned;
            // The keypad value is converted to an int once; the CruiseAlt case casts it again
            // itself.
            int val = (int)numKeyPad.value;
            switch (numKeyPad.callerId)
            {
                case "CruiseAlt":
                    DataMgr.GPSFltPlan.CruiseAltitude = (int)numKeyPad.value;
                    AppDataMgr.SetValue("FltPlanCruiseAlt", val, true);
                    RaisePropertyChanged("CruiseAltStr");
                    RaisePropertyChanged("TODDistStr");
                    RaisePropertyChanged("PlanETEStr");
                    RaisePropertyChanged("PlanDistStr");
                    break;
                case "PlanGS":
                    DataMgr.GPSFltPlan.PlanGS = val;
                    AppDataMgr.SetValue("FltPlanGS", val, true);
                    RaisePropertyChanged("PlanGSStr");
                    RaisePropertyChanged("TODDistStr");
                    RaisePropertyChanged("PlanETEStr");
                    RaisePropertyChanged("PlanDistStr");
                    break;
                case "DescentRate":
                    DataMgr.GPSFltPlan.DescentRate = val;
                    AppDataMgr.SetValue("FltDescentRate", val, true);
                    RaisePropertyChanged("DescentRateStr");
                    RaisePropertyChanged("TODDistStr");
                    RaisePropertyChanged("PlanETEStr");
                    RaisePropertyChanged("PlanDistStr");
                    break;
            }

            // A changed value invalidates the earlier validation, so the Validate button is
            // unchecked and the plan must be validated again.
            fltPlanPanel.btnValidate.IsChecked = false;
            RaiseNewFltPlanEvents(false, false, false);
        }

        public VMCommand SetCruiseAltCommand
        {
            get => _SetCruiseAltCommand;
            set
            {
                if (Equals(_SetCruiseAltCommand, value)) return;
                _SetCruiseAltCommand = value;
                RaisePropertyChanged();

            }
        }
        /// <summary>
        /// Toggles the keypad for cruise altitude: a zero height opens it tagged "CruiseAlt" and
        /// cleared of any earlier entry, and any other height flies it out.
        /// </summary>
        private void SetCruiseAlt()
        {
            if (numKeyPad == null)
                CreateNumKeypad();
            if (numKeyPad.Height == 0)
            {
                numKeyPad.callerId = "CruiseAlt";
                numKeyPadFlyIn.FlyIn(fltPlanPanel, numKeyPad, P2AEnums.FlyInFromLocation.Left, 250, 150, false, false);
                numKeyPad.Clear();
            }
            else
            {
                numKeyPadFlyIn.FlyOut();
            }
        }

        /// <summary>
        /// Cruise altitude cannot be set without a plan or while the route selection panel is
        /// showing.
        /// </summary>
        private bool CanSetCruiseAlt()
        {
            if (DataMgr.GPSFltPlan == null || (routeSelectionPanel != null && routeSelectionPanel.IsVisible))
                return false;
            else
                return true;
        }

        public VMCommand SetPlanGSCommand
        {
            get => _SetPlanGSCommand;
            set
            {
                if (Equals(_SetPlanGSCommand, value)) return;
                _SetPlanGSCommand = value;
                RaisePropertyChanged();

            }
        }
        /// <summary>
        /// Same toggle as SetCruiseAlt, tagging the keypad "PlanGS" so Accept writes the planned
        /// ground speed.
        /// </summary>
        private void SetPlanGS()
        {
            if (numKeyPad == null)
                CreateNumKeypad();
            if (numKeyPad.Height == 0)
            {
                numKeyPad.callerId = "PlanGS";
                numKeyPadFlyIn.FlyIn(fltPlanPanel, numKeyPad, P2AEnums.FlyInFromLocation.Left, 250, 150, false, false);
                numKeyPad.Clear();
            }
            else
            {
                numKeyPadFlyIn.FlyOut();
            }
        }

        /// <summary>
        /// Unlike CanSetCruiseAlt, this does not check the route selection panel.
        /// </summary>
        private bool CanSetPlanGS()
        {
            if (DataMgr.GPSFltPlan == null)
                return false;
            else
                return true;
        }

        public VMCommand SetDescentRateCommand
        {
            get => _SetDescentRateCommand;
            set
            {
                if (Equals(_SetDescentRateCommand, value)) return;
                _SetDescentRateCommand = value;
                RaisePropertyChanged();

            }
        }
        /// <summary>
        /// Same toggle as SetCruiseAlt, tagging the keypad "DescentRate" so Accept writes the
        /// descent rate.
        /// </summary>
        private void SetDescentRate()
        {
            if (numKeyPad == null)
                CreateNumKeypad();
            if (numKeyPad.Height == 0)
            {
                numKeyPad.callerId = "DescentRate";
                numKeyPadFlyIn.FlyIn(fltPlanPanel, numKeyPad, P2AEnums.FlyInFromLocation.Left, 250, 150, false, false);
                numKeyPad.Clear();
            }
            else
            {
                numKeyPadFlyIn.FlyOut();
            }
        }

        /// <summary>
        /// Only requires an existing GPS plan.
        /// </summary>
        private bool CanSetDescentRate()
        {
            if (DataMgr.GPSFltPlan == null)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Bound command for adding a waypoint to the plan route.
        /// </summary>
        public VMCommand AddWptCommand
        {
            get => _AddWptCommand;
            set
            {
                if (Equals(_AddWptCommand, value)) return;
                _AddWptCommand = value;
                RaisePropertyChanged();

            }
        }

        /// <summary>
        /// Bound command for deleting a waypoint from the plan route.
        /// </summary>
        public VMCommand DeleteWptCommand
        {
            get => _DeleteWptCommand;
            set
            {
                if (Equals(_DeleteWptCommand, value)) return;
                _DeleteWptCommand = value;
                RaisePropertyChanged();

            }
        }

        /// <summary>
        /// Bound command for moving a waypoint up in the route order.
        /// </summary>
        public VMCommand WptUpCommand
        {
            get => _WptUpCommand;
            set
            {
                if (Equals(_WptUpCommand, value)) return;
                _WptUpCommand = value;
                RaisePropertyChanged();

            }
        }

        /// <summary>
        /// Bound command for moving a waypoint down in the route order.
        /// </summary>
        public VMCommand WptDownCommand
        {
            get => _WptDownCommand;
            set
            {
                if (Equals(_WptDownCommand, value)) return;
                _WptDownCommand = value;
                RaisePropertyChanged();

            }
        }
    }
}

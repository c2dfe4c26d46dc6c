/*
 * Backs the flight plan view model's display of assigned departure and arrival procedures. Two
 * click handlers open or close one shared procedure detail panel for a SID or a STAR. Read-only
 * properties turn the GPS flight plan and the ATC manager's assignments into text and brushes. The
 * text properties usually prefer the flight plan's active procedure, then the ATC assignment, then
 * a "- - - -" placeholder. Reading AssignedArrRwyStr also writes the ATC manager's planned arrival
 * runway, and may write its assigned arrival runway.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NLog;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using WelmeDor.Panels.AptInfo;
using WelmeDor.Panels.FltPlanPanels;
using WelmeDor.Utilities;

namespace WelmeDor.ViewModel
{
    public partial class FltPlanVM : VMBase
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public static Color defaultMissedApprColor = Colors.Red;

        #region METHODS
        /// <summary>
        /// Toggles the detail panel for the SID passed as sender; a sender that is not a SID makes
        /// the cast below throw InvalidCastException.
        /// </summary>
        private void OnSIDBtn_Clicked(object sender, EventArgs e)
        {
            // The panel and its fly-in controller are built only once and then reused by both the
            // SID and STAR handlers, so the Back and Load handlers are subscribed only once.
            if (aptProcDetailPanel == null)
            {
                aptProcDetailPanel = new AptProcDetailPanel(SelectedApt);
                
                aptProcDetailPanelFlyIn = new ControlFlyIn();
                aptProcDetailPanel.btnBack.Click      += onAptProcDetailBackBtn_Clicked;
                aptProcDetailPanel.btnLoad.Click      += onAptProcDetailLoadBtn_Clicked;

                // Width zero is the closed state, so the first click after creation reaches the
                // fly-in branch below.
                aptProcDetailPanel.Width               = 0;
                aptProcDetailPanel.Margin              = new Thickness(0, 0, 0, 0);
                aptProcDetailPanel.HorizontalAlignment = HorizontalAlignment.Left;
                aptProcDetailPanel.VerticalAlignment   = VerticalAlignment.Top;

                fltPlanPanel.gridMain.Children.Add(aptProcDetailPanel);
            }

            // The type is set before the open/closed check, so a click that closes the panel still
            // changes its type.
            aptProcDetailPanel.ProcedureType = "SID";

            // A zero width means the panel is closed, so this click opens it for this SID; any
            // other width closes it.
            if (aptProcDetailPanel.Width == 0)
            {
                aptProcDetailPanel.airport   = SelectedApt;
                aptProcDetailPanel.sid       = (SID)sender;
                // Only the SID handler sets the panel height; the STAR handler leaves it as it is.
                aptProcDetailPanel.Height    = fltPlanPanel.Height;
                selectedSID = aptProcDetailPanel.sid;
                aptProcDetailPanelFlyIn.FlyIn(fltPlanPanel, aptProcDetailPanel, FlyInFromLocation.RightFixed, 475, 250, false, false);
            }
            else
            {
                aptProcDetailPanelFlyIn.FlyOut();
            }

        }

        /// <summary>
        /// Raises the new-flight-plan events, with all three flags false, only when a GPS flight
        /// plan with both departure and destination airports already exists as the panel loads.
        /// </summary>
        private void fltPlanPanel_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DepartureAirport != null && DataMgr.GPSFltPlan.DestinationAirport != null)
            {
                RaiseNewFltPlanEvents(false, false, false);
            }
        }

        /// <summary>
        /// Works like the SID handler with the shared panel, but stores a STAR, records
        /// selectedSTAR and does not set the height.
        /// </summary>
        private void OnSTARBtn_Clicked(object sender, EventArgs e)
        {
            if (aptProcDetailPanel == null)
            {
                aptProcDetailPanel = new AptProcDetailPanel(SelectedApt);
               
                aptProcDetailPanelFlyIn = new ControlFlyIn();
                aptProcDetailPanel.btnBack.Click      += onAptProcDetailBackBtn_Clicked;
                aptProcDetailPanel.btnLoad.Click      += onAptProcDetailLoadBtn_Clicked;

                aptProcDetailPanel.Width               = 0;
                aptProcDetailPanel.Margin              = new Thickness(0, 0, 0, 0);
                aptProcDetailPanel.HorizontalAlignment = HorizontalAlignment.Left;
                aptProcDetailPanel.VerticalAlignment   = VerticalAlignment.Top;

                fltPlanPanel.gridMain.Children.Add(aptProcDetailPanel);
            }

            aptProcDetailPanel.ProcedureType = "STAR";

            if (aptProcDetailPanel.Width == 0)
            {
                aptProcDetailPanel.airport  = SelectedApt;
                aptProcDetailPanel.star     = (STAR)sender;
                selectedSTAR = aptProcDetailPanel.star;
                aptProcDetailPanelFlyIn.FlyIn(fltPlanPanel, aptProcDetailPanel, FlyInFromLocation.RightFixed, 475, 250, false, false);
            }
            else
            {
                aptProcDetailPanelFlyIn.FlyOut();
            }

        }

        #endregion METHODS

        #region PROPERTIES

        /// <summary>
        /// Aqua means ATC has assigned no departure runway, and Coral means it has.
        /// </summary>
        public Brush AssignedDepRwyColor
        {
            get
            {
                if (ATCMgr.AssignedDepartureRunway == null)
                    return Brushes.Aqua;
                return Brushes.Coral;
            }

        }

        /// <summary>
        /// Order of choice: with no plan, the placeholder; then the ATC-assigned runway; then the
        /// airport's IFR or VFR departure runway by plan type; then the list of all departure
        /// runways. Replace strips every "RW" from a name, so "RW27L" becomes "27L".
        /// </summary>
        public string AssignedDepRwyStr
        {
            get
            {
                if (DataMgr.GPSFltPlan == null)
                    return "- - - -";

                if (ATCMgr.AssignedDepartureRunway == null)
                {
                    if (DataMgr.GPSFltPlan.Type == FltPlanType.IFR)
                    {
                        if (DataMgr.GPSFltPlan.DepartureAirport != null && DataMgr.GPSFltPlan.DepartureAirport.IFRDepartureRunway != null)
                            return DataMgr.GPSFltPlan.DepartureAirport.IFRDepartureRunway.Name.Replace("RW", "");
                        else
                            return DepRwysStr;
                    }
                    else
                    {
                        if (DataMgr.GPSFltPlan.DepartureAirport != null && DataMgr.GPSFltPlan.DepartureAirport.VFRDepartureRunway != null)
                            return DataMgr.GPSFltPlan.DepartureAirport.VFRDepartureRunway.Name.Replace("RW", "");
                        else
                            return DepRwysStr;
                    }
                }
                return ATCMgr.AssignedDepartureRunway.Name.Replace("RW", "");
            }
        }

        /// <summary>
        /// An active SID in the flight plan wins over an ATC-assigned SID. If neither exists, the
        /// placeholder is returned.
        /// </summary>
        public string AssignedSIDStr
        {
            get
            {
                if (DataMgr.GPSFltPlan == null)
                    return "- - - -";

                var sidStr = "- - - -";

                if (DataMgr.GPSFltPlan.ActiveSID != null )
                    return DataMgr.GPSFltPlan.ActiveSID.DisplayName;

                if (ATCMgr.AssignedSID != null)
                    sidStr = ATCMgr.AssignedSID.DisplayName;

                return sidStr;
            }
        }

        public Brush AssignedSIDColor
        {
            get
            {
                if (ATCMgr.AssignedSID == null)
                    return Brushes.Aqua;
                return Brushes.Coral;
            }
        }

        /// <summary>
        /// Needs a non-null GPSFltPlan, because only its departure airport is null-checked. Runways
        /// RW09 and RW27 give "09; 27; ", with a trailing separator. An airport with no departure
        /// runways gives an empty string.
        /// </summary>
        public string DepRwysStr
        {
            get
            {
                if (DataMgr.GPSFltPlan.DepartureAirport == null)
                    return "- - - -";

                var lstDepRwys = DataMgr.GPSFltPlan.DepartureAirport.DepartureRunways.Select(r => r.Name.Replace("RW", "")).ToList();

                StringBuilder sb = new StringBuilder();
                foreach (var str in lstDepRwys)
                {
                    sb.Append(str + "; ");
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Same form as DepRwysStr but for the destination's arrival runways. It also needs a
        /// non-null GPSFltPlan.
        /// </summary>
        public string ArrRwysStr
        {
            get
            {
                if (DataMgr.GPSFltPlan.DestinationAirport == null)
                    return "- - - -";

                var lstArrRwys = DataMgr.GPSFltPlan.DestinationAirport.ArrivalRunways.Select(r => r.Name.Replace("RW", "")).ToList();

                StringBuilder sb = new StringBuilder();
                foreach (var str in lstArrRwys)
                {
                    sb.Append(str + "; ");
                }

                return sb.ToString();
            }
        }

        public Brush AssignedArrRwyColor
        {
            get
            {
                if (ATCMgr.AssignedArrivalRunway == null)
                    return Brushes.Aqua;
                return Brushes.Coral;
            }

        }

        /// <summary>
        /// The runway is recomputed when there is no assignment, when the assignment belongs to
        /// another airport, or when its name differs from the destination's IFR arrival runway.
        /// That comparison uses the IFR runway even on VFR plans. Recomputing sets
        /// PlannedArrivalRunway, and copies it into AssignedArrivalRunway only when ForceArrRwy is
        /// set. Once copied, later reads match and show the stored runway. Without ForceArrRwy the
        /// assignment stays null, so every read recomputes.
        /// </summary>
        public string AssignedArrRwyStr
        {
            get
            {
                if (DataMgr.GPSFltPlan == null)
                    return "- - - -";

                if (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DestinationAirport != null)
                {
                    // Calculate the planned arrival runway only once for each airport - to avoid switching rwys all the time during simulation
                    if (ATCMgr.AssignedArrivalRunway == null || ATCMgr.AssignedArrivalRunway.AirportId != DataMgr.GPSFltPlan.DestinationAirport.Id ||
                        (DataMgr.GPSFltPlan.DestinationAirport.IFRArrivalRunway != null &&
                         ATCMgr.AssignedArrivalRunway.Name != DataMgr.GPSFltPlan.DestinationAirport.IFRArrivalRunway.Name))
                    {
                        // The plan type selects which of the destination's runways becomes the
                        // planned one. If that runway is missing, the list of all arrival runways
                        // is shown and nothing is stored.
                        if (DataMgr.GPSFltPlan.Type == FltPlanType.IFR)
                        {
                            if (DataMgr.GPSFltPlan.DestinationAirport != null && DataMgr.GPSFltPlan.DestinationAirport.IFRArrivalRunway != null)
                            {
                                ATCMgr.PlannedArrivalRunway = DataMgr.GPSFltPlan.DestinationAirport.IFRArrivalRunway;
                                if (ATCMgr.ForceArrRwy)
                                    ATCMgr.AssignedArrivalRunway = ATCMgr.PlannedArrivalRunway;

                                return ATCMgr.PlannedArrivalRunway.Name.Replace("RW", "");

                            }
                            else
                                return ArrRwysStr;
                        }
                        else
                        {
                            if (DataMgr.GPSFltPlan.DestinationAirport != null && DataMgr.GPSFltPlan.DestinationAirport.VFRArrivalRunway != null)
                            {
                                ATCMgr.PlannedArrivalRunway = DataMgr.GPSFltPlan.DestinationAirport.VFRArrivalRunway;
                                if (ATCMgr.ForceArrRwy)
                                    ATCMgr.AssignedArrivalRunway = ATCMgr.PlannedArrivalRunway;

                                return ATCMgr.PlannedArrivalRunway.Name.Replace("RW", "");
                            }
                            else
                                return ArrRwysStr;
                        }
                    }
                }
                // If not, display the already calculated rwy.
                if (ATCMgr.AssignedArrivalRunway != null)
                    return ATCMgr.AssignedArrivalRunway.Name.Replace("RW", "");

                // Reached only when there is no destination airport and no ATC-assigned arrival
                // runway.
                return "- - - -";
            }
        }

        /// <summary>
        /// An active STAR in the flight plan wins over an ATC-assigned STAR. If neither exists, the
        /// placeholder is returned.
        /// </summary>
        public string AssignedSTARStr
        {
            get
            {
                if (DataMgr.GPSFltPlan == null)
                    return "- - - -";

                var starStr = "- - - -";

                if (DataMgr.GPSFltPlan.ActiveSTAR != null)
                    return DataMgr.GPSFltPlan.ActiveSTAR.DisplayName;

                if (ATCMgr.AssignedSTAR != null)
                    starStr = ATCMgr.AssignedSTAR.DisplayName;

                return starStr;
            }
        }

        /// <summary>
        /// Aqua means ATC has assigned no STAR, and Coral means it has.
        /// </summary>
        public Brush AssignedSTARColor
        {
            get
            {
                if (ATCMgr.AssignedSTAR == null)
                    return Brushes.Aqua;
                return Brushes.Coral;
            }
        }

        /// <summary>
        /// An active approach in the flight plan wins over an ATC-assigned approach. If neither
        /// exists, the placeholder is returned.
        /// </summary>
        public string AssignedApproachStr
        {
            get
            {
                if (DataMgr.GPSFltPlan == null)
                    return "- - - -";

                var appr = "- - - -";

                if (DataMgr.GPSFltPlan.ActiveApproach != null)
                    return DataMgr.GPSFltPlan.ActiveApproach.DisplayName;

                if (ATCMgr.AssignedApproach != null)
                    appr = ATCMgr.AssignedApproach.DisplayName;

                return appr;
            }
        }

        /// <summary>
        /// Needs a non-null GPSFltPlan. Coral appears only when ATC has assigned an approach and
        /// the plan either has no active approach or one with the same display name. A different
        /// active approach gives Aqua, even though AssignedApproachStr then shows the active one.
        /// </summary>
        public Brush AssignedApproachColor
        {
            get
            {
                if (ATCMgr.AssignedApproach == null || (DataMgr.GPSFltPlan.ActiveApproach != null && ATCMgr.AssignedApproach.DisplayName != DataMgr.GPSFltPlan.ActiveApproach.DisplayName))
                    return Brushes.Aqua;
                return Brushes.Coral;
            }
        }

        #endregion PROPERTIES

    }
}

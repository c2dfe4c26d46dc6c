/*
 * Shows one waypoint and lets the user change the flight plan from it: set a planned altitude, add
 * or remove the waypoint, and pick, add or remove airways. The panel holds the waypoint itself and
 * also hands it to a WptInfoVM that it creates as DataContext. The add, remove and airway handlers
 * act through that view model, while altitude changes use the panel's own wpt. After edits it asks
 * the main window's flight-plan view model to rebuild or re-announce the route. The airway-type
 * radio buttons and the view model's SelectedAirwayType are kept in step in both directions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using WelmeDor.ViewModel;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace WelmeDor.Panels.FltPlanPanels
{
    /// <summary>
    /// Interaction logic for WptInfoPanel.xaml
    /// </summary>
    public partial class WptInfoPanel : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Main window view model handed to the WptInfoVM; the handlers below reach the flight-plan
        /// panel through the static MainWindowVM.mnWindow instead.
        /// </summary>
        internal MainWindowVM mainWindowVM;
        public WptInfoPanel(Wpt myWpt, MainWindowVM mnWindowVM)
        {
            InitializeComponent();
            mainWindowVM = mnWindowVM;
            // The view model is given the same waypoint as the panel, so both start pointing at
            // one object.
            DataContext = new WptInfoVM(this, mainWindowVM);
            (DataContext as WptInfoVM).wpt = myWpt;
            this.wpt = myWpt;
        }
        Wpt _wpt = null;
        public Wpt wpt
        {
            get { return _wpt; }
            set
            {
                // Uses object.Equals, so reassigning an equal waypoint raises no change
                // notification.
                if (object.Equals(_wpt, value))
                {
                    return;
                }
                _wpt = value;
                NotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private void btnSetAlt_Click(object sender, RoutedEventArgs e)
        {
            int altitude;

            // Nothing happens unless there is a waypoint and the text is a whole number; e.g.
            // "8500" sets 8500, while "8500.5" or an empty box are ignored.
            if (wpt != null && Int32.TryParse(txtWptPlannedAlt.Text, out altitude))
            {
                wpt.TargetAltitude = altitude;
                wpt.TargetAltitudeSetByUser = true;

                Wpt nWpt = null;
                Wpt fWpt = null;

                // Finds the first waypoint with the same Identifier in the named and full lists of
                // the waypoint's owner; any other owner type leaves both null, so only wpt itself
                // is updated.
                switch (wpt.OwnerType)
                {
                    case WptOwnerType.SID:
                        nWpt = (wpt.Owner as SIDSegment).NamedWpts.Find(w => w.Identifier == wpt.Identifier);
                        fWpt = (wpt.Owner as SIDSegment).FullWpts.Find(w => w.Identifier == wpt.Identifier);
                        break;

                    case WptOwnerType.DepTransition:
                    case WptOwnerType.AirUnknown:
                        nWpt = DataMgr.GPSFltPlan.DisplayRoute.Find(w => w.Identifier == wpt.Identifier);
                        fWpt = DataMgr.GPSFltPlan.FullRoute.Find(w => w.Identifier == wpt.Identifier);
                        break;

                    case WptOwnerType.STAR:
                        nWpt = (wpt.Owner as STARSegment).NamedWpts.Find(w => w.Identifier == wpt.Identifier);
                        fWpt = (wpt.Owner as STARSegment).FullWpts.Find(w => w.Identifier == wpt.Identifier);
                        break;
                }

                // Walks forward while identifiers match, so consecutive entries sharing the
                // identifier all get the altitude; it stops at the first different identifier or
                // the end of the chain.
                while (nWpt != null)
                {
                    if (nWpt.Identifier == wpt.Identifier)
                    {
                        nWpt.TargetAltitude = altitude;
                        nWpt.TargetAltitudeSetByUser = true;
                        nWpt = nWpt.NextWaypoint;
                    }
                    else
                    {
                        break;
                    }
                }

                // The first match is updated unconditionally, then following entries while they
                // share the identifier; e.g. a full list A, B, B, C with B selected updates both B
                // entries and stops at C.
                while (fWpt != null)
                {
                    fWpt.TargetAltitude = altitude;
                    fWpt.TargetAltitudeSetByUser = true;
                    fWpt = fWpt.NextWaypoint;

                    if (fWpt == null)
                        break;

                    if (fWpt.Identifier != wpt.Identifier)
                        break;
                }

                // Announces the changed plan through the main window's flight-plan view model so
                // that other views can refresh.
                MainWindowVM.mnWindow.fltPlanPanel.fltPlanVM.RaiseNewFltPlanEvents(true, true, false);
            }
        }


        private void btnRemoveFromFltPlan_Click(object sender, RoutedEventArgs e)
        {
            // Reads the view model's waypoint; this local hides the panel's wpt property here.
            Wpt wpt = (DataContext as WptInfoVM).wpt;

            if ((wpt != null) && (DataMgr.GPSFltPlan != null))
            {
                // Only waypoints with owner type AirUnknown or DepTransition are removed and mark
                // the plan as changed; for other owners the route is still rebuilt but nothing is
                // removed.
                if ((wpt.OwnerType == WptOwnerType.AirUnknown) || (wpt.OwnerType == WptOwnerType.DepTransition))
                {
                    DataMgr.GPSFltPlan.route.Remove(wpt);
                    DataMgr.GPSFltPlan.State = FltPlanState.NotLoadedChanged;
                }

                MainWindowVM.mnWindow.fltPlanPanel.fltPlanVM.BuildAndDisplayRoute(false, false, false, false);
            }

        }

        private void btnAddToFltPlan_Click(object sender, RoutedEventArgs e)
        {
            Wpt wpt = (DataContext as WptInfoVM).wpt;

            if ((wpt != null) && (DataMgr.GPSFltPlan != null))
            {
                // Appends the waypoint as a direct leg and marks the plan not loaded and changed
                // before the route is rebuilt.
                DataMgr.GPSFltPlan.AddWpt(wpt, AirwayType.Direct);
                DataMgr.GPSFltPlan.State = FltPlanState.NotLoadedChanged;

                MainWindowVM.mnWindow.fltPlanPanel.fltPlanVM.BuildAndDisplayRoute(false, false, false, false);
            }
        }

        private void AirwayType_RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Maps the button's text label to an airway type; a label other than "Hi", "Lo",
            // "Both" or "All", or non-string content, keeps the previous type, yet the airways are
            // still reloaded.
            String type = (sender as RadioButton).Content as String;

            if (type != null)
            {
                switch (type)
                {
                    case "Hi":
                        (DataContext as WptInfoVM).SelectedAirwayType = AirwayType.HighAlt;
                        break;

                    case "Lo":
                        (DataContext as WptInfoVM).SelectedAirwayType = AirwayType.LowAlt;
                        break;

                    case "Both":
                        (DataContext as WptInfoVM).SelectedAirwayType = AirwayType.Both;
                        break;

                    case "All":
                        (DataContext as WptInfoVM).SelectedAirwayType = AirwayType.All;
                        break;
                }
            }

            (DataContext as WptInfoVM).LoadAirways();
        }

        internal void SetAirwayTypeRadioBtn(AirwayType type)
        {
            // Only a visible panel is updated, and the change is queued on the dispatcher so it
            // runs after the current work. Checking a button raises its Checked handler, which
            // stores the type and reloads airways; a button that is already checked raises
            // nothing.
            if (Visibility == Visibility.Visible)
            {
                Application.Current.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        switch (type)
                        {
                            case AirwayType.LowAlt:
                                rbLoAirway.IsChecked = true;
                                break;

                            case AirwayType.HighAlt:
                                rbHiAirway.IsChecked = true;
                                break;

                            case AirwayType.Both:
                                rbBothAirway.IsChecked = true;
                                break;

                            case AirwayType.All:
                                rbAllAirway.IsChecked = true;
                                break;

                        }
                    }));
            }
        }

        private void btnAddAirway_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as WptInfoVM).AddAirway();
        }

        private void btnRemoveAirway_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as WptInfoVM).RemoveAirway();
        }


        private void txtWptPlannedAlt_KeyDown(object sender, KeyEventArgs e)
        {
            // Return in the altitude box runs the same logic as the Set button.
            if(e.Key == Key.Return)
            {
                btnSetAlt_Click(sender, e);
            }
        }
    }
}

/*
 * A WPF panel that finds candidate routes between a flight plan's departure and destination
 * airports, lists them as toggle buttons and draws the chosen one on a satellite map. Assigning
 * FlightPlan stores a new plan built from selected fields of the assigned one. The Find button
 * clears the map and calls PlanRoute, which queries RouteFinder, filters the candidates and
 * attaches SID, STAR and approach data; ShowRoutes then lists them. Clicking a button calls
 * DisplayRoute, which loads that candidate into the stored plan and redraws it. The SID/STAR
 * checkbox states are saved and restored through AppDataMgr.
 */
using GMap.NET;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using WelmeDor.Map;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using P2AEnums = P2ADataLinq.P2AEnums;

namespace WelmeDor.Panels.FltPlanPanels
{
    /// <summary>
    /// Interaction logic for RouteSelectionPanel.xaml
    /// </summary>
    /// 
    public partial class RouteSelectionPanel : UserControl, INotifyPropertyChanged
    {
        #region Definitions


        /// <summary>
        /// All route drawing goes to this overlay. It is cleared when the plan's endpoints change,
        /// when Find is pressed and before each route is shown.
        /// </summary>
        MapOverlay overlayRoute;
        List<RouteCandidate> Rtes = new List<RouteCandidate>();
        /// <summary>
        /// This is the plan built in the FlightPlan setter, not the caller's object; PlanRoute and
        /// DisplayRoute import route strings into it.
        /// </summary>
        FltPlan FltPln;
        Style btnStyle;
        bool _LoadBtnIsEnabled;
        RouteCandidate route;
        string _DisplayName = "Calculating Routes";
        string _activeProcType;
        Approach _activeAPPR = null;
        bool IsBusy;
        #endregion

        #region Construction
        /// <summary>
        /// The style lookup uses "as", so a missing resource leaves btnStyle null; ShowRoutes looks
        /// it up again in that case.
        /// </summary>
        internal RouteSelectionPanel()
        {
            InitializeComponent();

            btnStyle = FindResource("MetalWrappingToggleButton") as Style;

            //Initialize the Route Map Overlay
            overlayRoute = new MapOverlay(map, "RouteOverlay");

            //Add Map stuff
            map.MapProvider = GMap.NET.MapProviders.GMapProviders.GoogleSatelliteMap;
            map.MaxZoom = 14;
            map.MinZoom = 2;
            map.CanDragMap = true;
            map.DragButton = MouseButton.Left;
            map.MouseWheelZoomEnabled = true;
            map.MouseWheelZoomType = MouseWheelZoomType.MousePositionAndCenter;

        }
        #endregion

        #region Flight Plan
        /// <summary>
        /// Assigning an equal plan changes nothing. Otherwise the map route and button list are
        /// cleared only when the departure or destination ICAO differs, or when
        /// Helper.isFlightLevel gives different answers for the old and new cruise altitudes. Both
        /// calls use the old plan's departure transition altitude, because FltPln has not been
        /// replaced yet at that point.
        /// </summary>
        public FltPlan FlightPlan
        {
            get
            {
                return this.FltPln;
            }
            set
            {
                if (object.Equals(this.FltPln, value))
                    return;

                if (this.FltPln != null)
                {
                    if (this.FltPln.DepartureAirportICAO != value.DepartureAirportICAO || this.FltPln.DestinationAirportICAO != value.DestinationAirportICAO
                        || Helper.isFlightLevel(this.FltPln.CruiseAltitude, (int)FltPln.DepartureAirport.TransitionAltitude.Value) !=
                        Helper.isFlightLevel(value.CruiseAltitude, (int)FltPln.DepartureAirport.TransitionAltitude.Value))
                    {

                        this.map.ClearRoute(this.overlayRoute);

                        ClearViewer();
                    }
                }

                this.overlayRoute.ZoomAndCenterOnMarkers();

                // Only type, airports, cruise altitude, active approach and ground speed are
                // carried over, so any route, SID or STAR from the assigned plan is left behind.
                this.FltPln = new FltPlan()
                {
                    Type = value.Type,
                    DepartureAirport = value.DepartureAirport,
                    DestinationAirport = value.DestinationAirport,
                    CruiseAltitude = value.CruiseAltitude,
                    ActiveApproach = value.ActiveApproach,
                    PlanGS = value.PlanGS

                };

                // FindBtnIsEnabled has no setter and depends on FlightPlan, so its change is
                // raised here.
                NotifyPropertyChanged("FindBtnIsEnabled");
                NotifyPropertyChanged();
            }
        }
        #endregion

        #region Notify
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters can call this with no
        /// argument.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Button Enabled
        public bool LoadBtnIsEnabled
        {
            get => this._LoadBtnIsEnabled;
            set
            {
                if (this._LoadBtnIsEnabled == value)
                    return;
                this._LoadBtnIsEnabled = value;
                NotifyPropertyChanged();
            }
        }

        public bool FindBtnIsEnabled
        {
            get => this.FlightPlan != null && this.FlightPlan.DepartureAirport != null && this.FlightPlan.DestinationAirport != null;
        }
        #endregion

        #region Route Display Name
        public string DisplayName
        {
            get => this._DisplayName;
            set
            {
                if (string.Equals(this._DisplayName, value, StringComparison.Ordinal))
                    return;
                this._DisplayName = value;
                this.NotifyPropertyChanged();
            }
        }
        #endregion

        #region Routes
        /// <summary>
        /// The equality check compares list references, so the in-place RemoveAll in PlanRoute
        /// raises no notification.
        /// </summary>
        public List<RouteCandidate> Routes
        {
            get => this.Rtes;
            set
            {
                if (object.Equals(this.Routes, value))
                    return;

                this.Rtes = value;

                NotifyPropertyChanged();
            }
        }

        public RouteCandidate SelectedRoute
        {
            get => this.route;
            set
            {
                if (object.Equals(this.route, value))
                    return;
                this.route = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Each candidate becomes a ToggleButton whose Tag holds the candidate, and
        /// onRouteBtnClicked reads it back from there. An empty list produces a single placeholder
        /// button with a null Tag. A button is pre-checked when its candidate's Name matches
        /// SelectedRoute.
        /// </summary>
        private void ShowRoutes()
        {
            ClearViewer();

            if (this.Routes == null)
                return;

            if (this.btnStyle == null)
            {
                this.btnStyle = FindResource("MetalWrappingToggleButton") as Style;
            }

            StackPanel stackpanel = new StackPanel();

            if (Routes.Count == 0)
            {
                ToggleButton tb = new ToggleButton();

                tb.Content = "No Routes Found";
                tb.Style = btnStyle;
                tb.Tag = null;
                tb.HorizontalContentAlignment = HorizontalAlignment.Center;
                tb.Height = 60;
                tb.Padding = new Thickness(10, 4, 10, 4);
                tb.Foreground = Brushes.Aqua;
                tb.HorizontalAlignment = HorizontalAlignment.Stretch;
                tb.FontSize = 12;
                tb.Click += onRouteBtnClicked;

                stackpanel.Children.Add(tb);
                this.scrollVwr.Content = stackpanel;

                return;

            }

            foreach (RouteCandidate rte in Routes)
            {
                ToggleButton tb = new ToggleButton();

                tb.Content = rte.StackedName;
                tb.Style = btnStyle;
                tb.Tag = rte;
                tb.HorizontalContentAlignment = HorizontalAlignment.Center;
                tb.Height = 70;
                tb.Padding = new Thickness(10, 4, 10, 4);
                tb.Foreground = Brushes.Aqua;
                tb.HorizontalAlignment = HorizontalAlignment.Stretch;
                tb.FontSize = 12;
                tb.Click += onRouteBtnClicked;

                if (SelectedRoute != null)
                {
                    if (SelectedRoute.Name == rte.Name)
                        tb.IsChecked = true;
                }
               

                stackpanel.Children.Add(tb);
            }

            this.scrollVwr.Content = stackpanel;
        }
        /// <summary>
        /// The order matters: the route string is imported first, then the procedures PlanRoute
        /// attached are set, and only then is the full route rebuilt and drawn. Showing a route is
        /// what enables the Load button.
        /// </summary>
        private void DisplayRoute(RouteCandidate rte)
        {
            DisplayName = rte.Name;

            FltPln.ImportP2ARouteFltPlan(rte.RouteString);
            FltPln.ActiveSID = rte.sid;
            FltPln.ActiveSTAR = rte.star;
            FltPln.ActiveApproach = rte.approach;

            FltPln.BuildFullAndDisplayRoutes();

            map.DisplayFullRoute(this.FltPln, Colors.Magenta, Colors.Red, this.overlayRoute);

            this.overlayRoute.ZoomAndCenterOnMarkers();


            LoadBtnIsEnabled = true;
        }

         
        




        public string activeProcType
        {
            get => _activeProcType;
            set
            {
                if (string.Equals(this._activeProcType, value, StringComparison.Ordinal))
                    return;
                this._activeProcType = value;
                NotifyPropertyChanged();
            }
        }

       

        internal Approach activeAPPR
        {
            get => _activeAPPR;
            set
            {
                if (Equals(this._activeAPPR, value))
                    return;
                this._activeAPPR = value;
                NotifyPropertyChanged();
            }
        }
        #endregion

        private void ClearViewer()
        {
            this.scrollVwr.Content = null;
        }

        /// <summary>
        /// The casts hold because ShowRoutes only ever puts a StackPanel of ToggleButtons into the
        /// viewer.
        /// </summary>
        private void ClearCheckedButtons()
        {
            if (this.scrollVwr.Content == null)
                return;

            foreach (ToggleButton v in ((StackPanel)this.scrollVwr.Content).Children)
            {
                v.IsChecked = false;
            }
        }

        /// <summary>
        /// Unchecking every button and then checking the clicked one makes the list act as a single
        /// choice. A second click on the checked button leaves it checked. A null Tag comes from
        /// the placeholder button, so only the name is updated.
        /// </summary>
        private void onRouteBtnClicked(object sender, RoutedEventArgs e)
        {
            ToggleButton clickedButton = (ToggleButton)sender;

            ClearCheckedButtons();

            clickedButton.IsChecked = true;

            RouteCandidate rte = (RouteCandidate)clickedButton.Tag;

            SelectedRoute = rte;

            overlayRoute.ClearOverlay();

            if (rte == null)
            {
                this.DisplayName = "No Routes Found";
                return;
            }

            this.DisplayRoute(rte);
        }
     
        /// <summary>
        /// Only airport-to-airport plans with both airports set are planned; otherwise Routes keeps
        /// its previous value.
        /// </summary>
        public void PlanRoute()
        {
            IsBusy = true;

            this.Cursor = System.Windows.Input.Cursors.Wait;

            try
            {
                if (FltPln.Type == P2AEnums.FltPlanType.Airport2Airport && FltPln.DepartureAirport != null && FltPln.DestinationAirport != null)
                {
                    // Cruise below 18000 selects low airways and anything else selects high ones:
                    // 17000 gives AirwayLow, while 18000 gives AirwayHigh.
                    P2AEnums.AirwayType awyType = P2AEnums.AirwayType.AirwayHigh;

                    if (FltPln.CruiseAltitude < 18000)
                        awyType = P2AEnums.AirwayType.AirwayLow;

                    // The checkbox states must be copied into RouteFinder's static flags before
                    // FindRoutes runs.
                    RouteFinder.AssignSID = chkAddSID.IsChecked.Value;
                    RouteFinder.AssignSTAR = chkAddSTAR.IsChecked.Value;

                    Routes = RouteFinder.FindRoutes(FltPln.DepartureAirportICAO, FltPln.DestinationAirportICAO, FltPln.DepartureAirport.IFRDepartureRunway.Name, FltPln.DestinationAirport.IFRArrivalRunway.Name, awyType, FltPln.ActiveApproach);

                    // Removal waits until after the loop because a list cannot be changed while
                    // foreach enumerates it.
                    List<RouteCandidate> RtesToRemove = new List<RouteCandidate>();
                    foreach (RouteCandidate rte in Routes)
                    {
                        // A candidate is dropped if any segment is an airway of a type other than
                        // the selected one. Intersection, direct and procedure segments are
                        // allowed with either airway type.
                        if (rte.Segs.Any(s => s.AwyType != awyType && s.AwyType != P2AEnums.AirwayType.Intersection && s.AwyType != P2AEnums.AirwayType.Direct && s.AwyType != P2AEnums.AirwayType.Procedure) == true)
                        {
                            RtesToRemove.Add(rte);
                            continue;
                        }

                        List<string> sra = null;
                        if (!string.IsNullOrEmpty(rte.RouteString) && rte.RouteString.Length > 0)
                        {
                            sra = rte.RouteString.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                            // Importing every candidate overwrites the stored plan's route.
                            // DisplayRoute imports the chosen candidate again before drawing it.
                            FltPln.ImportP2ARouteFltPlan(rte.RouteString);

                            if (AppSettings.ATCAssignsApproaches && sra.Count > 1)
                            {
                                String fix = "";
                                // The first route token is split on ':'; a SID is looked up only
                                // when there are exactly three parts. For "X/Y:A:B" the call is
                                // GetSID("A", "Y", "B"). If there is no '/', IndexOf returns -1,
                                // so Substring(0) uses the whole first part.
                                string[] sa = sra.First().Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                                if (sa.Length == 3)
                                    rte.sid = FltPln.DepartureAirport.GetSID(sa[1], sa[0].Substring(sa[0].IndexOf("/") + 1), sa[2]);

                                string[] sp = sra.Last().Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                                if (sp.Length == 3)
                                {
                                    // For the STAR the argument order differs from GetSID: the
                                    // second and third parts come first, then the text after the
                                    // '/' in the first part.
                                    rte.star = FltPln.DestinationAirport.GetSTAR(sp[1], sp[2], sp[0].Substring(sp[0].IndexOf("/") + 1));
                                    // The fix passed to the approach lookup is the waypoint before
                                    // the STAR's last full waypoint. Failing that, if the third
                                    // part contains '-', the second part is split on '-' and its
                                    // third piece is used.
                                    if (rte.star != null && rte.star.FullWpts.Count > 1 && rte.star.FullWpts.Last().PreviousWaypoint != null)
                                        fix = rte.star.FullWpts.Last().PreviousWaypoint.Identifier;
                                    else if (sp.Last().Contains("-"))
                                    {
                                        string[] istar = sp[1].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                                        if (istar.Length == 3)
                                            fix = istar[2];
                                    }
                                    rte.approach = FltPln.DestinationAirport.GetRecommendedApproach(FltPln, "", fix);
                                }

                            }
                        }

                        // This fallback runs when no approach was found above. It uses the STAR's
                        // second-to-last waypoint, or else the second-to-last route token when
                        // there are more than two tokens: with four tokens, the one at index 2.
                        if (AppSettings.ATCAssignsApproaches && rte.approach == null)
                        {
                            STAR star = rte.star;
                            string fix = "";

                            if (star != null)
                            {
                                fix = star.FullWpts[star.FullWpts.Count() - 2].Identifier;
                            }
                            else if (sra != null && sra.Count > 2)
                            {
                                fix = sra[sra.Count() - 2];
                            }

                            rte.approach = FltPln.DestinationAirport.GetRecommendedApproach(FltPln, "", fix);
                        }

                    }

                    if (RtesToRemove.Count > 0)
                    {
                        Routes.RemoveAll(r => RtesToRemove.Contains(r));
                    }
                }
            }
            catch (Exception)
            {
                // Any exception ends planning early and discards the partly processed candidates;
                // finally still restores the cursor and clears IsBusy.
                Routes = new List<RouteCandidate>();
                return;
            }
            finally
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                IsBusy = false;
            }
        }

     
       
        /// <summary>
        /// Each time the panel becomes visible, the current plan is rebuilt and redrawn and the
        /// saved checkbox states are restored.
        /// </summary>
        private void routeSelectionPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible == true)
            {
                this.FlightPlan.BuildFullAndDisplayRoutes();
                this.map.DisplayFullRoute(this.FltPln, Colors.Magenta, Colors.Red, this.overlayRoute);
                this.overlayRoute.ZoomAndCenterOnMarkers();
                LoadRouteOptions();
            }
        }

        private void LoadRouteOptions()
        {
            // Setting IsChecked to a different value fires the Checked/Unchecked handlers, which
            // store the same value back.
            this.chkAddSID.IsChecked = AppDataMgr.GetBooleanValue("RouteFinderAddSID", false);
            this.chkAddSTAR.IsChecked = AppDataMgr.GetBooleanValue("RouteFinderAddSTAR", false);
        }

        /// <summary>
        /// Each handler saves the checkbox's current state under the key LoadRouteOptions reads, so
        /// both places must use the same key.
        /// </summary>
        private void chkAddSID_Checked(object sender, RoutedEventArgs e)
        {
            AppDataMgr.SetBooleanValue("RouteFinderAddSID", this.chkAddSID.IsChecked.Value, true);
        }

        private void chkAddSID_Unchecked(object sender, RoutedEventArgs e)
        {
            AppDataMgr.SetBooleanValue("RouteFinderAddSID", this.chkAddSID.IsChecked.Value, true);
        }

        /// <summary>
        /// Mirrors the SID handlers for the STAR checkbox and its key.
        /// </summary>
        private void chkAddSTAR_Unchecked(object sender, RoutedEventArgs e)
        {
            AppDataMgr.SetBooleanValue("RouteFinderAddSTAR", this.chkAddSTAR.IsChecked.Value, true);
        }

        private void chkAddSTAR_Checked(object sender, RoutedEventArgs e)
        {
            AppDataMgr.SetBooleanValue("RouteFinderAddSTAR", this.chkAddSTAR.IsChecked.Value, true);
       
        }

        /// <summary>
        /// Clearing the active SID, STAR and route before redrawing leaves only the bare plan on
        /// the map while planning runs. An empty result skips ShowRoutes, so the list area stays
        /// cleared.
        /// </summary>
        private void btnFindRoute_Click(object sender, RoutedEventArgs e)
        {
            ClearViewer();

            this.map.ClearRoute(this.overlayRoute);

            FlightPlan.ActiveSID = null;
            FlightPlan.ActiveSTAR = null;
            FlightPlan.route.Clear();
            FlightPlan.BuildFullAndDisplayRoutes();
            this.map.DisplayFullRoute(this.FltPln, Colors.Magenta, Colors.Red, this.overlayRoute);


            PlanRoute();

            if (this.Routes.Count > 0)
            {
                ShowRoutes();
            }
        }

       

        /// <summary>
        /// Leaving Handled false lets the routed Click event keep bubbling to the containing
        /// elements.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = false;
        }

        /// <summary>
        /// As with Back, the Click event is left unhandled so it keeps bubbling to the containing
        /// elements.
        /// </summary>
        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = false;
        }
    }
}

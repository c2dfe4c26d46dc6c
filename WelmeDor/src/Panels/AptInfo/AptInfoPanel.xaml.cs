/*
 * Shows one airport's details behind a row of tab toggle buttons (info, runways, gates,
 * approaches, frequencies, weather), with one sub-panel at a time placed in gridContent. The
 * Airport setter raises change notifications for the bound display strings and pushes the new
 * airport into each sub-panel already created. Sub-panels are created when their tab is first
 * checked, except the runway panel, which is rebuilt on every check. CurToggleBtn tracks the
 * visible tab, and each tab handler unchecks the previous tab before swapping content. Besides
 * display, the panel writes to shared flight plan state: a runway selection becomes the plan's
 * departure or arrival runway, and loading an approach updates DataMgr.GPSFltPlan and ATCMgr.
 * Departure, destination and approach-unload choices are handed to onFltPlan_Modified listeners to
 * apply.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using WelmeDor.Map;
using WelmeDor.Panels.Keyboards;

namespace WelmeDor.Panels.AptInfo
{
    /// <summary>
    /// Interaction logic for AptInfoPanel.xaml
    /// </summary>
    public partial class AptInfoPanel : UserControl, INotifyPropertyChanged
    {
        Control Owner = null;
        Map.Map map = null;
        AptInfoSubPanel infoSubPanel = null;
        AptFreqPanel aptFreqPanel = null;
        AptWxPanel aptWxPanel = null;
        AptAPPRPanel aptAPPRPanel = null;
        /// <summary>
        /// Read once from DataMgr.userAcft when the panel is constructed. DistanceStr and
        /// BearingStr use this field.
        /// </summary>
        UserAcft userAcft = DataMgr.userAcft;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the caller's name when no name is given, but every call in
        /// this class passes an explicit property name.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        
        Airport _Airport = null;
        /// <summary>
        /// Returned by AptICAO only while no airport is set.
        /// </summary>
        string _AptICAO = null;
        /// <summary>
        /// Holds the tab whose sub-panel is currently in gridContent. The constructor sets it to
        /// btnInfo.
        /// </summary>
        ToggleButton CurToggleBtn = null;
        RwyInfoPanel rwyInfoPanel = null;
        GateInfoPanel gateInfoPanel = null;

        WelmeDor.Panels.Keyboards.WptKeyboard wptEntryPanel = null;

        /// <summary>
        /// Airport is assigned before InitializeComponent while every sub-panel field is still
        /// null, so that step only raises notifications. apt must not be null, because
        /// AptInfoSubPanel reads its Position.
        /// </summary>
        internal AptInfoPanel(Control owner, Map.Map gMap, Airport apt)
        {
            map = gMap;
            Airport = apt;
            Owner = owner;
            InitializeComponent();

            infoSubPanel = new AptInfoSubPanel(apt);
            gridContent.Children.Add(infoSubPanel);
            btnInfo.IsChecked = true;
            CurToggleBtn = btnInfo;
        }

        // events
        public delegate void ApprLoadBtn_Clicked(object sender, RoutedEventArgs e);
        /// <summary>
        /// Raised after an approach Load click has been handled, whether the aircraft is on the
        /// ground or airborne.
        /// </summary>
        public event ApprLoadBtn_Clicked OnApprLoadBtn_Clicked;
        public delegate void ApprUnLoadBtn_Clicked(object sender, RoutedEventArgs e);
        public event ApprUnLoadBtn_Clicked OnApprUnLoadBtn_Clicked;
        public delegate void FlightPlanCreated(object sender, EventArgs e);
        public event FlightPlanCreated onFltPlan_Created;       
        /// <summary>
        /// Carries a property name ("DepartureAirport", "DestinationAirport" or "Approach") and the
        /// value for a listener to apply to the flight plan.
        /// </summary>
        public delegate void FlightPlanModified(object sender, P2A_PropertyChangedEventArgs e);
        public event FlightPlanModified onFltPlan_Modified;

        // AptInfoPanel Public Data Elements ----
        internal Airport Airport
        {
            get { return _Airport; }
            set
            {
                // Assigning an equal airport is a no-op: no notifications are raised and no
                // sub-panel is updated.
                if (Object.Equals(this._Airport, value)) return;
                this._Airport = value;
                NotifyPropertyChanged("Airport");

                // Inform when backing fields are populated
                if (value != null)
                {
                    // These properties all read _Airport, so bindings must be told to re-read
                    // them. Assigning null raises only the "Airport" notification, and the
                    // sub-panels keep the previous airport.
                    this.NotifyPropertyChanged("DistanceStr");
                    this.NotifyPropertyChanged("BearingStr");
                    this.NotifyPropertyChanged("AptICAO");
                    this.NotifyPropertyChanged("AptName");
                    this.NotifyPropertyChanged("AptLat");
                    this.NotifyPropertyChanged("AptLon");

                    // hand fleet level airprt object to subPanels
                    // Info SubPanel -------
                    if (infoSubPanel != null)
                    {
                        // Sub-panels that have not been created yet get the airport when their tab
                        // handler first builds them.
                        infoSubPanel.airport = this._Airport;
                    }
                    // Runway Panel -------
                    if (rwyInfoPanel != null)
                    {
                        rwyInfoPanel.airport = this._Airport;
                    }
                    // Gate Panel -------
                    if (gateInfoPanel != null)
                    {
                        gateInfoPanel.airport = this._Airport;
                    }
                    // Active Approach Panel -------
                    if (aptAPPRPanel != null)
                    {
                        aptAPPRPanel.airport = this._Airport;
                    }
                    // Frequency Panel -------
                    if (aptFreqPanel != null)
                    {
                        aptFreqPanel.airport = this._Airport;
                    }
                    // Weather Panel -------
                    if (aptWxPanel != null)
                    {
                        aptWxPanel.airport = this._Airport;
                    }
                }
            }
        }

        public string DistanceStr
        {
            get
            {
                double nmDistance = 0.0;

                if (userAcft == null || userAcft.Position.IsEmpty)
                {
                    return "Dist: - - - NM";
                }
                // Format "####.#" keeps one decimal and drops a leading zero. For example, 123.46
                // gives "123.5" and 0.5 gives ".5".
                nmDistance = this.Airport.Position.DistanceTo(userAcft.Position);
                return "Dist: " + nmDistance.ToString("####.#") + " NM";
            }
        }

        public string BearingStr
        {
            get
            {
                int bearingCourse = 0;

                if (userAcft == null || userAcft.Position.IsEmpty)
                {
                    return "Brg: - - ° ";
                }
                // Course from the aircraft to the airport, corrected by the airport's magnetic
                // variation and returned as a whole number of degrees.
                bearingCourse = Geo.MagneticCourse(userAcft.Position, this.Airport.Position, (double)this.Airport.MagVar);
                return "Brg: " + bearingCourse.ToString() + "° ";
            }
        }

        /// <summary>
        /// While an airport is set, the getter always reports that airport's code. The setter only
        /// changes the fallback value.
        /// </summary>
        public string AptICAO
        {
            get
            {
                if (_Airport == null)
                {
                    return this._AptICAO;
                }
                else
                {
                    return this._Airport.IcaoCode;
                }
            }
            set
            {
                if (string.Equals(this._AptICAO, value)) return;
                this._AptICAO = value;
                this.NotifyPropertyChanged("AptICAO");
            }
        }

        public string AptName
        {
            get
            {
                // The placeholder text is shown until an airport is assigned.
                if (_Airport == null) { return "- - - -"; }
                return this._Airport.Name;
            }
        }
        public string AptLat
        {
            get
            {
                if (_Airport == null) { return "- - - -"; }
                return this._Airport.LatStr;
            }
        }
        public string AptLon
        {
            get
            {
                if (_Airport == null) { return "- - - -"; }
                return this._Airport.LonStr;
            }
        }

        /// <summary>
        /// Unlike the other tabs, this one reacts to Click and reuses the info sub-panel built in
        /// the constructor, refreshing its airport. The previous tab is unchecked only if it is a
        /// different button, so the pressed button is not cleared.
        /// </summary>
        private void btnInfo_Click(object sender, RoutedEventArgs e)
        {
            if (Airport == null) { return; }

            if (CurToggleBtn != btnInfo)
            {
                CurToggleBtn.IsChecked = false;
            }
            CurToggleBtn = btnInfo;
            this.gridContent.Children.Clear();
            infoSubPanel.airport = this.Airport;
            this.gridContent.Children.Add(infoSubPanel);
        }

        /// <summary>
        /// A new RwyInfoPanel is built on every check, so rwyInfoPanel always refers to the
        /// instance on screen, which onRwyInfoPanelPropertyChanged reads.
        /// </summary>
        private void btnRunways_Checked(object sender, RoutedEventArgs e)
        {
            if (Airport == null) { return; }

            if (CurToggleBtn != btnRunways)
            {
                // Unchecking the previous tab raises its Unchecked event, not Checked, so this
                // handler does not re-enter.
                CurToggleBtn.IsChecked = false;
            }
            CurToggleBtn = btnRunways;
            this.gridContent.Children.Clear();
            rwyInfoPanel = new RwyInfoPanel(this.Airport);
            rwyInfoPanel.PropertyChanged += onRwyInfoPanelPropertyChanged;
            this.gridContent.Children.Add(rwyInfoPanel);
        }

        private void onRwyInfoPanelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The selected runway becomes the departure runway if this airport is the plan's
            // departure. Otherwise it becomes the arrival runway if this airport is the
            // destination. If the airport is both, departure wins. If it is neither, the selection
            // is ignored.
            if (e.PropertyName == "ActiveRunway")
            {
                FltPlan fltPlan = DataMgr.GPSFltPlan;
                Runway selectedRwy = rwyInfoPanel.SelectedRwy;

                if (fltPlan.DepartureAirportICAO == this.Airport.IcaoCode)
                {
                    fltPlan.DepartureRwy = selectedRwy;
                }
                else if (fltPlan.DestinationAirportICAO == this.Airport.IcaoCode)
                {
                    fltPlan.ArrivalRwy = selectedRwy;
                }
            }
        }

        /// <summary>
        /// The gate panel is created once and reused, with the current airport pushed in on each
        /// visit.
        /// </summary>
        private void btnGates_Checked(object sender, RoutedEventArgs e)
        {
            if (Airport == null) { return; }
            if (CurToggleBtn != btnGates)
            {
                CurToggleBtn.IsChecked = false;
            }
            CurToggleBtn = btnGates;
            this.gridContent.Children.Clear();
            if (gateInfoPanel == null)
            {
                gateInfoPanel = new GateInfoPanel();
            }
            gateInfoPanel.airport = this.Airport;
            this.gridContent.Children.Add(gateInfoPanel);
        }

        private void btnApproaches_Checked(object sender, RoutedEventArgs e)
        {
            if (Airport == null) { return; }

            if (CurToggleBtn != btnApproaches)
            {
                CurToggleBtn.IsChecked = false;
            }
            CurToggleBtn = btnApproaches;
            this.gridContent.Children.Clear();
            // Load and Unload handlers are attached only when the panel is first created, so later
            // visits do not subscribe them twice.
            if (aptAPPRPanel == null)
            {
                aptAPPRPanel = new AptAPPRPanel();
                aptAPPRPanel.btnLoad.Click += onAptAPPRPanel_btnLoadClick;
                aptAPPRPanel.btnUnload.Click += onAptAPPRPanel_btnUnloadClick;

            }
            aptAPPRPanel.airport = this.Airport;
            this.gridContent.Children.Add(aptAPPRPanel);
        }

        /// <summary>
        /// Does not change the flight plan itself. It only raises onFltPlan_Modified with this
        /// airport, so nothing happens unless a listener is subscribed.
        /// </summary>
        private void btnDepartureApt_Click(object sender, RoutedEventArgs e)
        {
            if (Airport == null) { return; }
            
            if (onFltPlan_Modified != null)
            {
                onFltPlan_Modified(this, new P2A_PropertyChangedEventArgs("DepartureAirport", this.Airport));
            }
        }

        private void btnDestinationApt_Click(object sender, RoutedEventArgs e)
        {
            if (Airport == null) { return; }

            if (onFltPlan_Modified != null)
            {
                onFltPlan_Modified(this, new P2A_PropertyChangedEventArgs("DestinationAirport", this.Airport));
            }
        }
        /// <summary>
        /// Nothing happens until an approach is selected. On the ground the approach is written
        /// into the flight plan; airborne, only the approach's nav frequency is tuned.
        /// </summary>
        private void onAptAPPRPanel_btnLoadClick(object sender, RoutedEventArgs e)
        {
            if (aptAPPRPanel.activeAPPR != null)
            {
                if (DataMgr.userAcft.OnGround)
                {
                    // the route is set with approach, transition & runway.
                    // a separate set of vectors are loaded into ATC. VECTOR button is optional on ATC Panel
                    if (aptAPPRPanel.activeAPPR.ActiveTransition == null)
                    {
                        // With no transition chosen, the approach is flown from vectors.
                        aptAPPRPanel.activeAPPR.ActiveTransitionName = "Vectors"; 
                    }
                    
                    // we only have active approach if destination has been set.
                    if (DataMgr.GPSFltPlan.DestinationAirport != null && DataMgr.GPSFltPlan.DestinationAirportICAO == aptAPPRPanel.airport.IcaoCode)
                    {
                        // Reached only when the plan's destination is the approach panel's
                        // airport. Otherwise, the ground path changes nothing but the transition
                        // name.
                        DataMgr.GPSFltPlan.ActiveApproach = aptAPPRPanel.activeAPPR;
                        // if ATC is not already primed with the same approach
                        if (ATCMgr.AssignedApproach != aptAPPRPanel.activeAPPR)
                        {
                            // Marking the plan Modified makes ATC rebuild its clearance. This runs
                            // only when ATC's assigned approach differs, so reloading the same
                            // approach does not trigger a rebuild.
                            DataMgr.GPSFltPlan.State = FltPlanState.Modified; // force rebuild in ATC
                            DataMgr.GPSFltPlan.DestinationAirport.UserSelectedArrRwy = aptAPPRPanel.activeAPPR.Runway;

                            // we check for matching STAR
                            if (DataMgr.GPSFltPlan.ActiveSTAR != null
                                && DataMgr.GPSFltPlan.ActiveApproach.RwyName != DataMgr.GPSFltPlan.ActiveSTAR.ActiveRunwayName)
                            {
                                // Example: the approach is for runway 27 but the active STAR was
                                // built for 09. The STAR with the same name and transition is
                                // fetched for runway 27 and tagged with that runway's name.
                                Runway rwy = DataMgr.GPSFltPlan.ActiveApproach.Runway;
                                DataMgr.GPSFltPlan.ActiveSTAR = rwy.GetEquivalentSTAR(DataMgr.GPSFltPlan.ActiveSTAR.Name, DataMgr.GPSFltPlan.ActiveSTAR.ActiveTransitionName);
                                DataMgr.GPSFltPlan.ActiveSTAR.ActiveRunwayName = rwy.Name;
                                // ATC's previous STAR and arrival runway assignments are cleared
                                // so they no longer follow the old runway.
                                ATCMgr.AssignedSTAR = null;
                                ATCMgr.AssignedArrivalRunway = null;
                            }
                        }
                    }
                }
                else 
                {
                    // Airborne loading tunes the active NAV radio only when the approach defines a
                    // nav frequency. The flight plan is not touched.
                    Approach appr = aptAPPRPanel.activeAPPR;
                    if (appr.navFreq != null)
                    {
                        P2ASIM.radioStack.ActiveNavFreq = appr.navFreq;
                    }
                }
                OnApprLoadBtn_Clicked?.Invoke(this, new RoutedEventArgs());

                // Airborne loading does not set ActiveApproach, so Unload is enabled only if the
                // plan already holds one.
                if (DataMgr.GPSFltPlan.ActiveApproach != null)
                {
                    this.aptAPPRPanel.btnUnload.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// On the ground, listeners are asked through onFltPlan_Modified to clear the plan's
        /// approach. In all cases the unload event is raised and Unload is disabled.
        /// </summary>
        private void onAptAPPRPanel_btnUnloadClick(object sender, RoutedEventArgs e)
        {
            if (DataMgr.userAcft.OnGround)
            {
                if (onFltPlan_Modified != null)
                {
                    onFltPlan_Modified(this, new P2A_PropertyChangedEventArgs("Approach", null));
                }
            }

            OnApprUnLoadBtn_Clicked?.Invoke(this, new RoutedEventArgs());
            this.aptAPPRPanel.btnUnload.IsEnabled = false;
        }

        /// <summary>
        /// The frequency panel is created once, and its radio-stack handler is subscribed only at
        /// creation, so it is never added twice. P2ASIM.radioStack must exist by the first visit.
        /// </summary>
        private void btnFrequencies_Checked(object sender, RoutedEventArgs e)
        {
            if (Airport == null) { return; }

            if (CurToggleBtn != btnFrequencies)
            {
                CurToggleBtn.IsChecked = false;
            }
            CurToggleBtn = btnFrequencies;
            this.gridContent.Children.Clear();
            if (aptFreqPanel == null)
            {
                aptFreqPanel = new AptFreqPanel();
                P2ASIM.radioStack.PropertyChanged += aptFreqPanel.onRadioStack_PropertyChanged;
            }
            aptFreqPanel.airport = this.Airport;
            this.gridContent.Children.Add(aptFreqPanel);
            
        }

        /// <summary>
        /// The weather panel is created once and reused, with the current airport pushed in on each
        /// visit.
        /// </summary>
        private void btnWeather_Checked(object sender, RoutedEventArgs e)
        {
            if (Airport == null) { return; }

            if (CurToggleBtn != btnWeather)
            {
                CurToggleBtn.IsChecked = false;
            }
            CurToggleBtn = btnWeather;
            this.gridContent.Children.Clear();
            if (aptWxPanel == null)
            {
                aptWxPanel = new AptWxPanel();
            }
            aptWxPanel.airport = this.Airport;
            this.gridContent.Children.Add(aptWxPanel);
        }

        /// <summary>
        /// Back is consumed only when the approaches tab is showing a transition list; it then
        /// returns to the approach list. Otherwise the routed event is left unhandled and continues
        /// to outer handlers.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            if (CurToggleBtn == btnApproaches)
            {
                if (aptAPPRPanel.currentView == "ApproachTransition")
                {
                    e.Handled = true;
                    aptAPPRPanel.ShowApprs();
                }
            }
        }

        /// <summary>
        /// When the panel becomes visible, the current tab's panel is refreshed with Airport. The
        /// case labels must match the XAML button names. The gates tab has no case, so its panel is
        /// not refreshed here.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (CurToggleBtn != null)
            {
                if (this.Visibility == Visibility.Visible)
                {
                    switch (CurToggleBtn.Name)
                    {
                        case "btnInfo":
                            infoSubPanel.airport = this.Airport;
                            break;
                        case "btnRunways":
                            rwyInfoPanel.airport = this.Airport;
                            break;
                        case "btnApproaches":
                            aptAPPRPanel.airport = this.Airport;
                            break;
                        case "btnFrequencies":
                            aptFreqPanel.airport = this.Airport;
                            break;
                        case "btnWeather":
                            aptWxPanel.airport = this.Airport;
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Return looks up the typed code and assigns the result to Airport. Any other key pressed
        /// while the box already holds more than 3 characters empties it. Because KeyDown fires
        /// before the key's text is inserted, the character of the fifth key lands in the emptied
        /// box.
        /// </summary>
        private void txtAptICAO_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.Airport = DataMgr.GetAirport(txtAptICAO.Text);
            }
            else if (txtAptICAO.Text.Length > 3)
            {
                txtAptICAO.Text = "";
            }
        }
    }
}

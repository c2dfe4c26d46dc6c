/*
 * Holds the flight plan view model's map overlays, panel references and commands, and loads and
 * saves the GPS flight plan as .p2a files. The constructor builds the shared DisplayRoute
 * collection and pairs each command with its CanX test. CreateNewGPSFltPlan and
 * CreateNewATCFltPlan put fresh plans into DataMgr and subscribe onFltPlan_PropertyChanged, and
 * the currentAcftProfile setter pushes the chosen profile into the GPS plan. Loading runs
 * LoadFltPlan, then NewFltPlan, then LoadTheFltPlan, which replaces DataMgr.GPSFltPlan and copies
 * its procedures into ATCMgr; the UI is notified and the map zoomed afterwards. The static fields
 * are shared by every instance and must be assigned before the methods that read them run.
 */
using GMap.NET;
using GMap.NET.WindowsPresentation;
using HtmlAgilityPack;
using NLog;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using WelmeDor.Map;
using WelmeDor.Panels.AptInfo;
using WelmeDor.Panels.FltPlanPanels;
using WelmeDor.Panels.Keyboards;
using WelmeDor.Utilities;
using System;
using System.Windows;
using System.Linq;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Microsoft.Win32;
using System.IO;
using Spire.Pdf;

using P2AEnums = P2ADataLinq.P2AEnums;

namespace WelmeDor.ViewModel
{
    public partial class FltPlanVM : VMBase
    {

        /// <summary>
        /// Static, so all instances draw into the same overlays. DisplayMap calls overlayFltPlan
        /// without a null check, while ClearMapRoute checks both.
        /// </summary>
        public static WelmeDor.Map.MapOverlay overlayFltPlan;
        public static WelmeDor.Map.MapOverlay overlayAppr;

        public static int routeZIndex;
        /// <summary>
        /// IsBusy, LoadFltPlan, ScrollWptIntoView and GridRoute_CurrentCellChanged all dereference
        /// this panel, so it must be set before any of them runs.
        /// </summary>
        public static FltPlanPanel fltPlanPanel;
        /// <summary>
        /// Read by the double-click handler and LoadFltPlan to open info panels and clear the
        /// approach overlay.
        /// </summary>
        public static MainWindowVM mainWindowVM;

        // AIRCRAFT PROFILE
        AircraftProfile _currentAcftProfile;
        NumericEntryPanel numKeyPad = null;
        ControlFlyIn numKeyPadFlyIn = null;
        WptKeyboard wptEntryPanel = null;
        ControlFlyIn wptEntryFlyIn = null;

        FltPlanImportPanel fltPlanImportPanel = null;
        ControlFlyIn fltPlanImportFlyIn = null;
        private int ClimbRate;

        FltPlanExportPanel fltPlanExportPanel = null;
        ControlFlyIn fltPlanExportFlyIn = null;
        private Airport SelectedApt;
        private AptProcDetailPanel aptProcDetailPanel;
        private ControlFlyIn aptProcDetailPanelFlyIn;
        // Backing fields of the command and state properties in the other parts.
        private VMCommand _AutoRouteCommand, _GenProcsCommand, _fileCommand, _ActivateApproachCommand, _validateCommand, _newFltPlanCommand, _SetCruiseAltCommand, _SetPlanGSCommand, _SetDescentRateCommand, _AddWptCommand, _DeleteWptCommand, _WptUpCommand, _WptDownCommand, _ExportFltPlanCommand, _ImportFltPlanCommand, _PrintFltPlanCommand, _RefreshFltPlanCommand, _EditProceduresCommand;
        private bool _FileBtnIsChecked, _ApproachIsActivated;
        private Visibility _ApprFinalBrgVisibility, _ApprFreqVisibility;
        private string _ApprFinalBrgLabelText, _ApprFreqLabelText, _SimBriefPilotId;
        internal static AptProcPanel aptProcPanel;
        private Approach selectedAppr;
        private SID selectedSID;
        private STAR selectedSTAR;
        private string selectedTransitionName;
        private string selectedRwyName;
        public Color defaultTransColor = Colors.Navy;
        public Color defaultRteColor = Colors.AliceBlue;

        /// <summary>
        /// Lets bindings to static properties hear changes; the sender passed is always null
        /// because no instance is involved.
        /// </summary>
        public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;
        public static void RaiseStaticPropertyChanged(string PropertyName)
        {
            // The delegate is copied to a local so that a handler removed between the null test
            // and the call cannot leave a null to invoke.
            EventHandler<PropertyChangedEventArgs> changed = StaticPropertyChanged;
            if (changed != null)
                changed(null, new PropertyChangedEventArgs(PropertyName));
        }
        public static WelmeDor.Map.Map map { get; set; }
        /// <summary>
        /// An equal value returns at once, with no notification and no change to the plan.
        /// Otherwise the change is raised first, and the GPS plan is only touched when
        /// DataMgr.GPSFltPlan exists.
        /// </summary>
        public AircraftProfile currentAcftProfile
        {
            get
            {
                return _currentAcftProfile;
            }
            set
            {
                if (Object.Equals(_currentAcftProfile, value)) return;
                _currentAcftProfile = value;
                RaisePropertyChanged("currentAcftProfile");
                if (DataMgr.GPSFltPlan != null)
                {
                    if (_currentAcftProfile != null)
                    {
                        CallSignMgr.InitCallSign(_currentAcftProfile);
                        DataMgr.GPSFltPlan.acftProfile = _currentAcftProfile;
                        CallSignMgr.RefreshCallSigns();
                    }
                    else
                    {
                        // A null profile leaves the plan without profile values, so the stored
                        // settings fill altitude, speed and descent rate instead.
                        ApplyStoredPlanDefaults();
                    }
                }
            }
        }

        /// <summary>
        /// With no profile, the GPS plan falls back to stored settings, defaulting to 250, 300
        /// and 1200. The casts assume the stored values are ints.
        /// </summary>
        private void ApplyStoredPlanDefaults()
        {
            int cruiseAlt = (int)AppDataMgr.GetValue("FltPlanCruiseAlt", 250);
            int planGS = (int)AppDataMgr.GetValue("FltPlanGS", 300);
            int descentRate = (int)AppDataMgr.GetValue("FltDescentRate", 1200);

            DataMgr.GPSFltPlan.CruiseAltitude = cruiseAlt;
            DataMgr.GPSFltPlan.PlanGS = planGS;
            DataMgr.GPSFltPlan.DescentRate = descentRate;
        }

        internal void CreateNewGPSFltPlan()
        {
            // DataMgr makes a new plan object, so the state, type and handler below must be set on
            // that fresh instance. A handler on the old plan does not carry over.
            DataMgr.CreateNewGPSFltPlan();
            DataMgr.GPSFltPlan.State = P2AEnums.FltPlanState.orig;
            DataMgr.GPSFltPlan.Type = P2AEnums.FltPlanType.IFR;
            DataMgr.GPSFltPlan.P2A_PropertyChanged += onFltPlan_PropertyChanged;
            // The field is cleared so the setter always applies a non-null profile to the new
            // DataMgr.GPSFltPlan; a null profile leaves the setter with nothing to do, so the
            // stored defaults are applied below. With a profile, the lines below then overwrite
            // altitude, speed and descent rate from it.
            _currentAcftProfile = null;
            currentAcftProfile = AircraftProfileMgr.CurrentAcftProfile;
            if (currentAcftProfile != null)
            {
                DataMgr.GPSFltPlan.CruiseAltitude = currentAcftProfile.CruiseAltitude;
                DataMgr.GPSFltPlan.PlanGS = currentAcftProfile.CruiseTAS;
                DataMgr.GPSFltPlan.DescentRate = currentAcftProfile.DescentRate;
            }
            else
            {
                ApplyStoredPlanDefaults();
            }
        }

        /// <summary>
        /// Unlike the GPS version, the backing field is not cleared first. If the profile is
        /// unchanged, the setter returns early. If it changed, the setter updates
        /// DataMgr.GPSFltPlan, not this ATC plan. With no profile, this plan keeps the values a new
        /// FltPlan starts with, as there is no stored-default fallback here.
        /// </summary>
        internal void CreateNewATCFltPlan()
        {
            DataMgr.ATCFltPlan = null;
            DataMgr.ATCFltPlan = new FltPlan();
            DataMgr.ATCFltPlan.State = P2AEnums.FltPlanState.orig;
            DataMgr.ATCFltPlan.Type = P2AEnums.FltPlanType.IFR;
            // The ATC plan reports through the same handler as the GPS plan.
            DataMgr.ATCFltPlan.P2A_PropertyChanged += onFltPlan_PropertyChanged;
            currentAcftProfile = AircraftProfileMgr.CurrentAcftProfile;
            if (currentAcftProfile != null)
            {
                DataMgr.ATCFltPlan.CruiseAltitude = currentAcftProfile.CruiseAltitude;
                DataMgr.ATCFltPlan.PlanGS = currentAcftProfile.CruiseTAS;
                DataMgr.ATCFltPlan.DescentRate = currentAcftProfile.DescentRate;
            }
        }

        /// <summary>
        /// DisplayRoute is static, so each new instance replaces the shared collection and hooks
        /// only the new one.
        /// </summary>
        public FltPlanVM()
        {
            DisplayRoute = new ObservableCollection<Wpt>();
            DisplayRoute.CollectionChanged += onDisplayRouteChanged;

            IFRisChecked = true;

            loadCommand = new VMCommand(LoadFltPlan, CanLoadFltPlan);
            saveCommand = new VMCommand(SaveFltPlan, CanSaveFltPlan);
            fileCommand = new VMCommand(FileFltPlan, CanFileFltPlan);
            ActivateApproachCommand = new VMCommand(ActivateApproach, CanActivateApproach);
            validateCommand = new VMCommand(ValidateFltPlan, CanValidateFltPlan);
            newFltPlanCommand = new VMCommand(NewFltPlan, CanNewFltPlan);
            SetCruiseAltCommand = new VMCommand(SetCruiseAlt, CanSetCruiseAlt);
            SetPlanGSCommand = new VMCommand(SetPlanGS, CanSetPlanGS);
            SetDescentRateCommand = new VMCommand(SetDescentRate, CanSetDescentRate);

            AddWptCommand = new VMCommand(AddWpt, CanAddWpt);
            DeleteWptCommand = new VMCommand(DeleteWpt, CanDeleteWpt);
            // Moving up and moving down share one CanMoveWpt test.
            WptUpCommand = new VMCommand(WptUp, CanMoveWpt);
            WptDownCommand = new VMCommand(WptDown, CanMoveWpt);

            ExportFltPlanCommand = new VMCommand(ExportFltPlan, CanExportFltPlan);
            ImportFltPlanCommand = new VMCommand(ImportFltPlan, CanImportFltPlan);
            PrintFltPlanCommand = new VMCommand(PrintFltPlan, CanPrintFltPlan);

            EditProceduresCommand = new VMCommand(EditProcedures, CanEditDepProcedures);

            RefreshFltPlanCommand = new VMCommand(RefreshFltPlan, CanRefreshFltPlan);
            AutoRouteCommand = new VMCommand(AutoRouteFltPlan, CanAutoRouteFltPlan);
            GenProcsCommand = new VMCommand(GenerateFltPlanProcedures, CanGenerateFltPlanProcedures);

            // Profile changes from AircraftProfileMgr reach this instance through
            // OnAircraftProfileChanged.
            AircraftProfileMgr.AcftProfileChanged += OnAircraftProfileChanged;

            // A missing setting yields an empty pilot id.
            SimBriefPilotId = (string)AppDataMgr.GetValue("SimBriefPilotId", "");

        }

        /// <summary>
        /// The commands' CanX tests read DisplayRoute (e.g. its count), so the buttons ask again.
        /// </summary>
        private void onDisplayRouteChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// The overlay is cleared on the calling thread. The route is then drawn synchronously on
        /// the UI dispatcher from the current GPS plan, and the caller's flag is passed through.
        /// </summary>
        public void DisplayMap(bool DisplayRouteEventFired = false)
        {
            overlayFltPlan.ClearOverlay();
            App.Current.Dispatcher.Invoke(delegate
            {
                DrawRoute(overlayFltPlan, DataMgr.GPSFltPlan, false, DisplayRouteEventFired);
            });
        }

        /// <summary>
        /// Shared by all instances and bound by the route grid; its CollectionChanged drives
        /// command requery.
        /// </summary>
        public static ObservableCollection<Wpt> DisplayRoute { get; set; }

        private int _SelectedDisplayRteIndex;
        /// <summary>
        /// Holds -1 when the selected waypoint is not found in DisplayRoute.
        /// </summary>
        public int SelectedDisplayRteIndex
        {
            get
            {
                return _SelectedDisplayRteIndex;
            }
            set
            {
                if (_SelectedDisplayRteIndex == value)
                {
                    return;
                }
                _SelectedDisplayRteIndex = value;
                RaisePropertyChanged("SelectedDisplayRteIndex");
            }
        }

        public Wpt _SelectedWpt;
        /// <summary>
        /// The index is found by reference first. If that fails, it falls back to the first
        /// waypoint with the same Identifier that is not Passed. For example, with the route [KABC,
        /// FIX1 (passed), FIX1], selecting a different FIX1 object gives index 2. A null value
        /// still updates the index but leaves AppVars.ActiveInfoItem as it was.
        /// </summary>
        public Wpt SelectedWpt
        {
            get
            {
                return _SelectedWpt;
            }
            set
            {
                if (Object.Equals(_SelectedWpt, value)) return;
                _SelectedWpt = value;
                if (value != null) AppVars.ActiveInfoItem = value;
                RaisePropertyChanged("SelectedWpt");
                SelectedDisplayRteIndex = DisplayRoute.IndexOf(_SelectedWpt);
                if (SelectedDisplayRteIndex < 0 && value != null)
                    SelectedDisplayRteIndex = DisplayRoute.ToList().FindIndex(w => w.Identifier == value.Identifier && w.Passed == false);
                // Raised again so the grid hears the index even when its own setter returned early
                // on an equal value.
                RaisePropertyChanged("SelectedDisplayRteIndex");
            }
        }

        public void GridRoute_CellMouseClick(Wpt currentWpt)
        {
            SelectedWpt = currentWpt;
        }
        /// <summary>
        /// The waypoint type decides how an airport is found. A runway carries its Airport in Tag.
        /// For an airport waypoint, the ICAO is the text before the first space, so "KABC Main"
        /// gives "KABC". For a SID, it is the text before the first hyphen. When no airport
        /// results, the waypoint's own info is shown instead.
        /// </summary>
        public void GridRoute_CellMouseDoubleClick(Wpt wpt)
        {
            if (wpt == null) return;
            Airport apt = null;
            if (wpt.Type == P2AEnums.WptType.Runway)
            {
                apt = wpt.Tag as Airport;
            } else if (wpt.Type == P2AEnums.WptType.Airport)
            {
                string icao = wpt.Identifier;
                if (!string.IsNullOrEmpty(icao))
                {
                    apt = DataMgr.GetAirport(icao.Substring(0, icao.IndexOf(" ")).Trim(), wpt.CountryCode);
                }
            } else if ( wpt.Type == P2AEnums.WptType.SID)
            {
                string icao = wpt.Identifier;
                if (!string.IsNullOrEmpty(icao))
                {
                    apt = DataMgr.GetAirport(icao.Substring(0, icao.IndexOf("-")).Trim(), wpt.CountryCode);
                }
            }
            if (apt != null)
            {
                mainWindowVM.ShowHideAptInfo(apt);
            } else
            {
                mainWindowVM.ShowHideWptInfo(wpt);
            }
        }

        /// <summary>
        /// Only changes made while the pointer is over the grid select a waypoint. Current-cell
        /// changes from scrolling or code, with the mouse elsewhere, leave the selection alone.
        /// </summary>
        public void GridRoute_CurrentCellChanged(Wpt currentWpt)
        {
            if (fltPlanPanel.gridRoute.IsMouseOver)
            {
                SelectedWpt = currentWpt;
            }
        }

        /// <summary>
        /// The backing field is static, so all instances share one next waypoint. The setter always
        /// notifies, even when the value is the same.
        /// </summary>
        public static Wpt _NextWpt;
        public Wpt NextWpt
        {
            get
            {
                return _NextWpt;
            }
            set
            {
                _NextWpt = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Marshalled to the UI dispatcher because the grid may only be touched on its own thread.
        /// </summary>
        private void ScrollWptIntoView (Wpt wpt)
        {
            App.Current.Dispatcher.Invoke(delegate
            {
                fltPlanPanel.gridRoute.ScrollIntoView(wpt);
            });
        }
        /// <summary>
        /// Only two property names are acted on; any other change from the user aircraft is
        /// ignored.
        /// </summary>
        internal void onUserAcftPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var propName = e.PropertyName;
            switch (propName)
            {
                case "NextGPSWpt":
                    NextWpt = DataMgr.GPSFltPlan.NextWpt;
                    break;
                case "acftProfile":
                    // The VM's current profile is pushed into the plan, and the four altitude and
                    // rate strings are re-read by the view.
                    DataMgr.GPSFltPlan.acftProfile = currentAcftProfile;
                    RaiseNewAcftProfileEvents();
                    break;
            }
        }

        /// <summary>
        /// Reads DataMgr on every get, so it follows plan replacements made by loading or by new
        /// plans.
        /// </summary>
        public FltPlan fltPlan
        {
            get
            {
                return DataMgr.GPSFltPlan;
            }

        }

        private bool _IsValidated;
        public bool IsValidated
        {
            get
            {
                return _IsValidated;
            }

            set
            {
                if (_IsValidated == value)
                {
                    return;
                }

                _IsValidated = value; RaisePropertyChanged("IsValidated");
            }
        }

        private VMCommand _loadCommand;
        public VMCommand loadCommand
        {
            get
            {
                return _loadCommand;
            }

            set
            {
                if (Object.Equals(_loadCommand, value))
                {
                    return;
                }

                _loadCommand = value; RaisePropertyChanged("loadCommand");
            }
        }
        private VMCommand _saveCommand;
        public VMCommand saveCommand
        {
            get
            {
                return _saveCommand;
            }

            set
            {
                if (Object.Equals(_saveCommand, value))
                {
                    return;
                }

                _saveCommand = value; RaisePropertyChanged("saveCommand");
            }
        }

        private bool _IsBusy = false;
        public bool IsBusy
        {
            get
            {
                return _IsBusy;
            }

            set
            {
                if (_IsBusy == value)
                {
                    return;
                }

                _IsBusy = value; RaisePropertyChanged("IsBusy");
                // Mirrored to the panel, so fltPlanPanel must be set before IsBusy changes.
                fltPlanPanel.IsBusy = value;
            }
        }

        private ControlFlyIn routeSelectionFlyIn = null;
        RouteSelectionPanel routeSelectionPanel = null;

        /// <summary>
        /// An active approach is dealt with before the dialog opens by clearing ApproachIsActivated
        /// and calling ActivateApproach. This, and resetting the state to orig, happen even if the
        /// user then cancels.
        /// </summary>
        private void LoadFltPlan()
        {
            if (DataMgr.GPSFltPlan.ActiveApproach != null && DataMgr.GPSFltPlan.ActiveApproach.IsActivated)
            {
                ApproachIsActivated = false;
                ActivateApproach();
            }
            DataMgr.GPSFltPlan.State = P2AEnums.FltPlanState.orig;

            OpenFileDialog fileDialog = new OpenFileDialog();
            if (!string.IsNullOrEmpty(AppSettings.FlightPlanSaveFolder)) fileDialog.InitialDirectory = AppSettings.FlightPlanSaveFolder;
            fileDialog.DefaultExt = "p2a";
            fileDialog.Filter = "P2A FltPlan File|*.p2a";
            fileDialog.ValidateNames = true;

            // On cancel the method ends here, and the current plan stays loaded.
            if (fileDialog.ShowDialog().Value)
            {
                // The current plan is replaced by a new one first. The cursor, approach overlay
                // and approach button are then changed on the UI thread.
                NewFltPlan();
                App.Current.Dispatcher.Invoke(delegate
                {
                    MainWindowVM.mnWindow.Cursor = Cursors.Wait;
                    mainWindowVM.ClearApprOverlay();
                    MainWindowVM.mnWindow.btnApprRte.IsChecked = false;
                });
                IsBusy = true;
                fltPlanPanel.btnFltPlanFile.IsChecked = false;
                fltPlanPanel.btnValidate.IsChecked = false;

                fltPlanPanel.btnActivateAppr.IsChecked = false;
                // LoadTheFltPlan swaps DataMgr.GPSFltPlan, so the approach check below reads the
                // loaded plan.
                LoadTheFltPlan(fileDialog.FileName);
                if (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.ActiveApproach != null &&
                    DataMgr.GPSFltPlan.ActiveApproach.IsActivated)
                {
                    fltPlanPanel.btnActivateAppr.IsChecked = true;
                }
                IsBusy = false;
                // Refreshes with zoom requested. The routes are then rebuilt and every display
                // waypoint is marked unpassed, so a loaded plan starts from its first waypoint.
                RaiseNewFltPlanEvents(true, false, false);
                DataMgr.GPSFltPlan.BuildFullAndDisplayRoutes();
                if (DataMgr.GPSFltPlan.DisplayRoute != null)
                    DataMgr.GPSFltPlan.DisplayRoute.ForEach(w => w.Passed = false);
                App.Current.Dispatcher.Invoke(delegate
                {
                    MainWindowVM.mnWindow.Cursor = Cursors.Arrow;
                });
                overlayFltPlan.ZoomAndCenterOnMarkers();
            }
        }

        /// <summary>
        /// Only the four profile-driven strings are refreshed here; RaiseChangedFltPlanEvents
        /// covers the full set.
        /// </summary>
        public void RaiseNewAcftProfileEvents()
        {
            RaisePropertyChanged("CruiseAltStr");
            RaisePropertyChanged("PlanGSStr");
            RaisePropertyChanged("ClimbRateStr");
            RaisePropertyChanged("DescentRateStr");
        }
        /// <summary>
        /// RefreshFlightPlan is called with the caller's three flags, followed by true and false.
        /// All bound flight plan properties are then re-raised.
        /// </summary>
        public void RaiseNewFltPlanEvents(bool ZoomAndCenter = false, bool SuppressTODCalc = false, bool SuppressRebuild = false)
        {
            RefreshFlightPlan(ZoomAndCenter, SuppressTODCalc, SuppressRebuild, true, false);
            RaiseChangedFltPlanEvents();
        }
        /// <summary>
        /// These are the names the view re-reads after a plan change. A new bound plan property
        /// needs its name added here to refresh.
        /// </summary>
        public void RaiseChangedFltPlanEvents()
        {
            RaisePropertyChanged("DisplayRoute");
            RaisePropertyChanged("CruiseAltStr");
            RaisePropertyChanged("PlanGSStr");
            RaisePropertyChanged("IFRisChecked");
            RaisePropertyChanged("VFRisChecked");
            RaisePropertyChanged("PlanDistStr");
            RaisePropertyChanged("PlanETEStr");
            RaisePropertyChanged("TODDistStr");
            RaisePropertyChanged("ClimbRateStr");
            RaisePropertyChanged("DescentRateStr");
            RaisePropertyChanged("AssignedDepRwyColor");
            RaisePropertyChanged("AssignedDepRwyStr");
            RaisePropertyChanged("AssignedSIDStr");
            RaisePropertyChanged("AssignedSIDColor");
            RaisePropertyChanged("AssignedSTARStr");
            RaisePropertyChanged("AssignedSTARColor");
            RaisePropertyChanged("AssignedArrRwyStr");
            RaisePropertyChanged("AssignedArrRwyColor");
            RaisePropertyChanged("AssignedApproachStr");
            RaisePropertyChanged("AssignedApproachColor");
            RaisePropertyChanged("NextWpt");
        }

        private async void LoadTheFltPlan(string fileName)
        {
            // EndsWith is case-sensitive here, so a name ending ".P2A" is refused as well.
            if (!fileName.EndsWith(".p2a"))
            {
                MessageBox.Show("Unable to load file of this type.  Only files ending in '.p2a' can be loaded.  Try Importing.");
                return;
            }
            // The plan is loaded and its routes are built in a local object before it becomes
            // DataMgr's GPS plan, and the handler is then attached to it.
            FltPlan fltPlan = new FltPlan();
            fltPlan.Load(fileName);
            fltPlan.BuildFullAndDisplayRoutes();
            DataMgr.SetGPSFltPlan(fltPlan);
            DataMgr.GPSFltPlan.P2A_PropertyChanged += onFltPlan_PropertyChanged;
            ATCMgr.PlannedSID = DataMgr.GPSFltPlan.ActiveSID;
            // Planned runways are copied only when both airports exist, taking the IFR or VFR
            // runway of each airport to match the plan's type. The SID, STAR and approach are
            // copied even without airports.
            if (DataMgr.GPSFltPlan.DepartureAirport != null && DataMgr.GPSFltPlan.DestinationAirport != null)
            {
                if (DataMgr.GPSFltPlan.Type == P2AEnums.FltPlanType.IFR)
                {
                    ATCMgr.PlannedDepRunway = DataMgr.GPSFltPlan.DepartureAirport.IFRDepartureRunway;
                    ATCMgr.PlannedArrivalRunway = DataMgr.GPSFltPlan.DestinationAirport.IFRArrivalRunway;
                }
                else
                {
                    ATCMgr.PlannedDepRunway = DataMgr.GPSFltPlan.DepartureAirport.VFRDepartureRunway;
                    ATCMgr.PlannedArrivalRunway = DataMgr.GPSFltPlan.DestinationAirport.VFRArrivalRunway;
                }
            }
            ATCMgr.PlannedSTAR = DataMgr.GPSFltPlan.ActiveSTAR;
            ATCMgr.PlannedApproach = DataMgr.GPSFltPlan.ActiveApproach;
            // When the settings force runways, the planned departure or arrival choices also
            // become the ATC assignments.
            if (AppSettings.ForceDepRwy)
            {
                ATCMgr.AssignedSID = ATCMgr.PlannedSID;
                ATCMgr.AssignedDepartureRunway = ATCMgr.PlannedDepRunway;
            }
            if (AppSettings.ForceArrRwy)
            {
                ATCMgr.AssignedApproach = ATCMgr.PlannedApproach;
                ATCMgr.AssignedArrivalRunway = ATCMgr.PlannedArrivalRunway;
                ATCMgr.AssignedSTAR = ATCMgr.PlannedSTAR;
            }
            // A freshly loaded plan counts as neither validated nor filed.
            IsValidated = false;
            FileBtnIsChecked = false;
        }

        private bool CanLoadFltPlan()
        {
            return true;
        }

        private void SaveFltPlan()
        {
            // This refuses a plan with an empty full route. CanSaveFltPlan does not test the
            // route, so the button can be enabled while this check still blocks the save.
            if (DataMgr.GPSFltPlan == null || DataMgr.GPSFltPlan.FullRoute.Count == 0)
            {
                MessageBox.Show("You cannot save an empty flgiht plan.", "Flight Plan Save Error", MessageBoxButton.OK);
                return;
            }
            FltPlan fltPlan = DataMgr.GPSFltPlan;
            if (fltPlan.DepartureAirport == null || fltPlan.DestinationAirport == null)
            {
                MessageBox.Show("A valid flight plan must have a Departure and Destination Airport.  Save Aborted.", "Flight Plan Save Error", MessageBoxButton.OK);
                return;
            }
            SaveFileDialog fileDialog = new SaveFileDialog();
            if (!string.IsNullOrEmpty(AppSettings.FlightPlanSaveFolder)) fileDialog.InitialDirectory = AppSettings.FlightPlanSaveFolder;
            string fileName = "";
            // The suggested name joins the two ICAO codes, so KABC to KXYZ gives "KABCKXYZ.p2a".
            fileName = fltPlan.DepartureAirportICAO + fltPlan.DestinationAirportICAO + ".p2a";
            fileDialog.AddExtension = true;
            fileDialog.FileName = fileName;
            fileDialog.DefaultExt = "p2a";
            fileDialog.Filter = "P2A FltPlan File|*.p2a";
            fileDialog.ValidateNames = true;

            if (fileDialog.ShowDialog().Value)
            {
                string saveToFile = fileDialog.FileName;
                // Any other extension is replaced with .p2a, so the file can later pass the load
                // check.
                if (!saveToFile.EndsWith(".p2a")) saveToFile = System.IO.Path.ChangeExtension(saveToFile, ".p2a");
                fltPlan.Save(saveToFile);
                // The chosen folder is remembered and becomes the starting folder of both the load
                // and save dialogs.
                AppSettings.FlightPlanSaveFolder = System.IO.Path.GetDirectoryName(saveToFile);
            }
        }

        private bool CanSaveFltPlan()
        {
            return DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DepartureAirport != null && DataMgr.GPSFltPlan.DestinationAirport != null;
        }


        /// <summary>
        /// Each overlay is cleared only if it has been assigned.
        /// </summary>
        private static void ClearMapRoute()
        {
            if (overlayFltPlan != null) overlayFltPlan.ClearOverlay();
            if (overlayAppr != null) overlayAppr.ClearOverlay();
        }
    }
}

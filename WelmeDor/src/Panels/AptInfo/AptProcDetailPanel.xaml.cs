/*
 * Shows one airport's approach or STAR on a map and lets the user switch its transition or runway
 * from a fly-in choice list. The constructor sets up the map, four named overlays and an airport
 * pin, and it sets airport, which the approach and star setters later read for their titles.
 * Setting approach or star fills the title and name strings, picks a default transition, and
 * redraws that procedure on its own overlay. The button handler opens one shared list filled with
 * either runway or transition names, and the selection handler writes the choice back and redraws
 * the shown procedure.
 */
using GMap.NET.WindowsPresentation;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using WelmeDor.Map;
using WelmeDor.Panels.Keyboards;
using WelmeDor.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using P2ADataLinq.P2AEnums;

namespace WelmeDor.Panels.AptInfo
{
    public partial class AptProcDetailPanel : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Each kind of drawing has its own overlay, so one can be cleared and redrawn without
        /// removing the airport pin or another procedure.
        /// </summary>
        MapOverlay overlayApproach, overlaySID, overlaySTAR, overlayAirport;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling property's name, so the setters call this with no
        /// argument.
        /// </summary>
        protected void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "") { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }

        Airport _airport;
        internal Airport airport
        {
            get { return _airport; }
            // Setting an equal value returns early, so no PropertyChanged is raised for a repeated
            // assignment.
            set { if (object.Equals(_airport, value)) return; _airport = value; NotifyPropertyChanged(); }
        }

        #region Propertied
        /// <summary>
        /// Transition and route lines are drawn light when the configured provider name contains
        /// "Satellite" and navy otherwise; the setting is read when each panel is created.
        /// </summary>
        public Color defaultTransColor = AppSettings.AptProcMapProvider.Contains("Satellite") ? Colors.AliceBlue : Colors.Navy;
        public Color defaultRteColor = AppSettings.AptProcMapProvider.Contains("Satellite") ? Colors.AliceBlue : Colors.Navy;
        public Color defaultMissedApprColor = Colors.Red;


        /// <summary>
        /// This string property and those below compare ordinally, so a change in letter case alone
        /// counts as a new value and notifies bindings.
        /// </summary>
        public string ProcedureType { get => _ProcedureType; set { if (String.Equals(_ProcedureType, value, StringComparison.Ordinal)) return; _ProcedureType = value; NotifyPropertyChanged(); } }
        string _ProcedureType = "";

        public string ProcedureTitle { get => _ProcedureTitle; set { if (String.Equals(_ProcedureTitle, value, StringComparison.Ordinal)) return; _ProcedureTitle = value; NotifyPropertyChanged(); } }
        string _ProcedureTitle = "Procedure Detail";

        public string RunwayName { get => _RunwayName; set { if (String.Equals(_RunwayName, value, StringComparison.Ordinal)) return; _RunwayName = value; NotifyPropertyChanged(); } }
        /// <summary>
        /// "- - - -" is the placeholder shown until a procedure is set.
        /// </summary>
        string _RunwayName = "- - - -";

        public string ProcedureName { get => _ProcedureName; set { if (String.Equals(_ProcedureName, value, StringComparison.Ordinal)) return; _ProcedureName = value; NotifyPropertyChanged(); } }
        string _ProcedureName = "- - - -";

        public string SelectedTransitionName { get => _SelectedTransitionName; set { if (String.Equals(_SelectedTransitionName, value, StringComparison.Ordinal)) return; _SelectedTransitionName = value; NotifyPropertyChanged(); } }
        string _SelectedTransitionName = "- - - -";

        public string SelectedRunwayName { get => _SelectedRunwayName; set { if (String.Equals(_SelectedRunwayName, value, StringComparison.Ordinal)) return; _SelectedRunwayName = value; NotifyPropertyChanged(); } }
        string _SelectedRunwayName = "- - - -";

        /// <summary>
        /// These are reassigned to the lists the approach or STAR returns, and the choice list is
        /// pointed at one of them each time it opens.
        /// </summary>
        List<String> TransitionNames = new List<string>();
        List<String> RunwayNames = new List<string>();
        #endregion

        internal AptProcDetailPanel(Airport apt)
        {
            InitializeComponent();
            // The map is centred on the airport at zoom 9, can zoom to 20, drags with the left
            // button and zooms around the mouse position.
            map.MapProvider = GMap.NET.MapProviders.GMapProviders.GoogleSatelliteMap;
            map.Position = apt.Position.GMapPos;
            map.MaxZoom = 20;
            map.Zoom = 9;
            map.CanDragMap = true;
            map.DragButton = MouseButton.Left;
            map.MouseWheelZoomEnabled = true;
            map.MouseWheelZoomType = GMap.NET.MouseWheelZoomType.MousePositionAndCenter;

            overlayApproach = new MapOverlay(map, "overlayApproach");
            overlaySID = new MapOverlay(map, "overlaySID");
            overlaySTAR = new MapOverlay(map, "overlaySTAR");
            overlayAirport = new MapOverlay(map, "overlayAirport");
            // Set after the overlays exist; the approach and star setters build their titles from
            // airport's ICAO code.
            airport = apt;

            //OVERLAY: Airport location
            var aptMarker = new GMapMarker(apt.Position.GMapPos);
            var aptMarkerImage = new ImageMarker(map, aptMarker, "AirportVFRMultiRWPinkWhite.png");
            aptMarkerImage.ToolTip = apt.IcaoCode + ": " + apt.Name;
            aptMarker.Shape = aptMarkerImage;
            // A ZIndex of 10 draws the pin above markers with a lower ZIndex.
            aptMarker.ZIndex = 10;
            overlayAirport.AddMarker(aptMarker);
        }

        internal Approach approach
        {
            get { return _approach; }
            set
            {
                if (object.Equals(_approach, value)) return; _approach = value; NotifyPropertyChanged();

                // An approach starts on "Vectors", both in the displayed name and in the
                // approach's active transition, so the first drawing matches the button text. With
                // ICAO "ABCD", type "ILS", runway "27" and name "X", the title becomes "ABCD - ILS
                // 27 (X)".
                TransitionNames = _approach.TransitionNames;
                SelectedTransitionName = "Vectors";
                ProcedureTitle = airport.IcaoCode + " - " + approach.TypeStr + " " + approach.RwyName + " (" + approach.Name + ")";
                RunwayName = approach.RwyName;
                ProcedureName = approach.TypeStr + " (" + approach.Name + ")";
                approach.ActiveTransitionName = "Vectors";
                // Clearing first keeps lines of the previous approach from remaining on the map.
                overlayApproach.ClearOverlay();
                map.DisplayApproach(approach, defaultRteColor, defaultTransColor, defaultMissedApprColor, overlayApproach, true, scrollVwr,false);

            }
        } Approach _approach;

        internal SID sid
        {
            get { return _sid; }
            set { if (object.Equals(_sid, value)) return; _sid = value; NotifyPropertyChanged(); }
        } SID _sid;

        internal STAR star
        {
            get { return _star; }
            set
            {
                if (object.Equals(_star, value)) return; _star = value; NotifyPropertyChanged();

                // The default transition is the first enroute transition; with none, it is the
                // identifier of the last leg of the common route, and Last() needs that route to
                // have at least one leg.
                TransitionNames = _star.EnrouteTransitionNames;
                RunwayNames = _star.RunwayNames;
                if (TransitionNames.Count == 0) SelectedTransitionName = star.CommonRouteSeg.Legs.Last().Identifier;
                else SelectedTransitionName = TransitionNames.First();

                // The first runway is the default, so First() needs at least one runway name; with
                // runway "27" and name "Y" the title reads "ABCD - STAR 27 (Y)".
                SelectedRunwayName = star.RunwayNames.First();
                ProcedureTitle = airport.IcaoCode + " - STAR " + SelectedRunwayName + " (" + star.Name + ")";
                RunwayName = SelectedRunwayName;
                ProcedureName = SelectedRunwayName + " (" + star.Name + ")";
                // The active names are set on the STAR before drawing so DisplaySTAR draws the
                // chosen runway and transition.
                star.ActiveRunwayName = SelectedRunwayName;
                star.ActiveTransitionName = SelectedTransitionName;

                overlaySTAR.ClearOverlay();
                map.DisplaySTAR(star, defaultTransColor, overlaySTAR, false);
            }
        } STAR _star;


        #region ChoiceList
        /// <summary>
        /// The list and its fly-in are made on the first click and reused; choosingRunway records
        /// which button opened the list so the selection handler knows which name to set.
        /// </summary>
        ControlFlyIn transitionChoiceFlyIn;
        TextChoiceListPanel ChoiceList;
        bool choosingRunway;
        private void btnTransition_Click(object sender, RoutedEventArgs e)
        {
            if (ChoiceList == null)
            {
                // Starting at height 0 makes the first click take the open branch below.
                ChoiceList = new TextChoiceListPanel()
                {
                    Height = 0,
                    HorizontalAlignment = HorizontalAlignment.Center,
                };
                gridMain.Children.Add(ChoiceList);
                // Subscribed only once, because this block runs only on the first click.
                ChoiceList.ChoiceBtnClicked += onTransitionSelected;
                transitionChoiceFlyIn = new ControlFlyIn();
            }
            // A zero height counts as closed, so the click opens the list; any other height closes
            // it. Choices are reloaded on each open so they follow the current procedure and the
            // button clicked: runway names for the Runway button, transition names otherwise.
            if (ChoiceList.Height == 0)
            {
                choosingRunway = sender == btnRunway;
                ChoiceList.Choices = choosingRunway ? RunwayNames : TransitionNames;
                transitionChoiceFlyIn.FlyIn(this, ChoiceList, FlyInFromLocation.Bottom);
            }
            else transitionChoiceFlyIn.FlyOut();
        }
        /// <summary>
        /// The choice sets the runway when the Runway button opened the list, otherwise the
        /// transition. This redraws the approach when one is set and no STAR is shown, otherwise
        /// the STAR when one is set.
        /// </summary>
        private void onTransitionSelected(object sender, EventArgs e)
        {
            if (choosingRunway) SelectedRunwayName = ChoiceList.Choice;
            else SelectedTransitionName = ChoiceList.Choice;
            transitionChoiceFlyIn.FlyOut();
            // The approach is redrawn unless ProcedureType is exactly "STAR"; only the transition
            // is passed to it, so a runway choice changes the shown name but not the approach
            // drawing.
            if (approach != null && ProcedureType != "STAR")
            {
                overlayApproach.ClearOverlay();
                approach.ActiveTransitionName = SelectedTransitionName;
                map.DisplayApproach(approach, defaultRteColor, defaultTransColor, defaultMissedApprColor, overlayApproach, true, scrollVwr,false);
            }
            else if (star != null)
            {
                overlaySTAR.ClearOverlay();
                star.ActiveRunwayName = SelectedRunwayName;
                star.ActiveTransitionName = SelectedTransitionName;
                map.DisplaySTAR(star, defaultTransColor, overlaySTAR, false);
            }
        }
        #endregion

        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}

/*
 * Edits and displays an airport's ground layout on a GMap.NET map: taxi points, taxi paths, gates,
 * runway labels, an aircraft marker, computed taxi routes and airspace boundaries. Airport data
 * reaches the control through a chain of BindingSources rooted at CurAirport, and every drawn
 * marker or route carries its domain object in Tag so handlers can map a click back to a
 * TaxiPoint, TaxiPath, Gate or ATCController. Hover and press events record _EnteredMarker,
 * _EnteredRoute and _MousePosition and swap the context menu, and the menu handlers then act on
 * that recorded state. InitMap, run from OnCreateControl, must build the overlays, binding sources
 * and menus before any drawing or editing method is used. Selection and highlight state is kept in
 * the Selected* properties and the Highlighted* lists, and the redraw methods read them to choose
 * marker colours.
 */
using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.WindowsForms;
using GMap.NET.WindowsForms.Markers;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.Helpers;
using P2AEnums = P2ADataLinq.P2AEnums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Button = System.Windows.Forms.Button;
using CheckBox = System.Windows.Forms.CheckBox;
using Control = System.Windows.Forms.Control;
using DataGridView = System.Windows.Forms.DataGridView;
using Image = System.Drawing.Image;
using ListBox = System.Windows.Forms.ListBox;
using MessageBox = System.Windows.Forms.MessageBox;
using NumericUpDown = System.Windows.Forms.NumericUpDown;
using Point = System.Drawing.Point;
using Timer = System.Windows.Forms.Timer;
using ToolTip = System.Windows.Forms.ToolTip;

namespace WinFormMap
{

    public partial class MapControl : GMapControl
    {

        #region constructor

        /// <summary>
        /// Saves the chosen provider name to settings before switching, then picks a tile provider
        /// and a label brush that reads against it: light on satellite imagery, dark on the street
        /// map. A null name is treated as "", and any unrecognised name leaves MapProvider and
        /// ARTCCTxtColor unchanged, although the name is still saved. ARTCCPriorTxtColor is
        /// captured first so the check at the end can tell whether the brush changed.
        /// </summary>
        public void SetMapProvider(string mapProvider)
        {
            ARTCCPriorTxtColor = ARTCCTxtColor;
            string priMapProvider = AppSettings.DataMntMapSource;
            AppSettings.DataMntMapSource = mapProvider;
            AppSettings.SaveDataMntSettings();
            switch (mapProvider ?? "")
            {
                case "Google Satellite":
                    MapProvider = GMapProviders.GoogleSatelliteMap;
                    ARTCCTxtColor = Brushes.AliceBlue;
                    break;
                case "Bing Satellite":
                    MapProvider = GMapProviders.BingSatelliteMap;
                    ARTCCTxtColor = Brushes.AliceBlue;
                    break;
                case "Open Street Map":
                    MapProvider = P2A_OSMProvider.Instance;
                    ARTCCTxtColor = Brushes.DarkSlateGray;
                    break;
            }
            // Airspace labels are built with the brush current at the time, so they must be
            // rebuilt to take the new colour; e.g. going from Google Satellite to Open Street Map
            // changes AliceBlue to DarkSlateGray and redraws, while Google to Bing keeps AliceBlue
            // and skips the redraw.
            if (ARTCCControllersVisible && ARTCCPriorTxtColor != ARTCCTxtColor)
                ShowVisibleARTCCAirspace();
        }

        /// <summary>
        /// Set on every mouse-down and cleared by ForceStopDragging, so a press whose release never
        /// reached OnMouseUp can still be detected on the next mouse move.
        /// </summary>
        private bool _wasDragging;

        /// <summary>
        /// InitMap runs after the base control is created, so overlays, binding sources and menus
        /// exist before any hover, click or drawing call needs them.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            InitMap();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // A press was recorded but no button is held now, so the release was lost; drag state
            // is reset and this move does nothing else.
            if (_wasDragging && Control.MouseButtons == MouseButtons.None)
            {   // We missed a mouse up somehow – clean up now
                ForceStopDragging("MouseMove with no buttons");
                return;
            }

            // A marker drag needs the left button held, a marker armed by OnMouseDown and a marker
            // under the cursor. The stored offset keeps the grab point fixed: a press 5 px left of
            // the marker's position gives offset X = +5, so the marker stays 5 px right of the
            // cursor as it moves.
            if (e.Button == MouseButtons.Left && _MarkerSelected && _EnteredMarker != null)
            {
                // OnMouseUp checks these flags to tell a finished drag from a plain click, and
                // _MarkerMoving stops the enter and leave handlers reacting while the marker
                // slides along under the cursor.
                _MouseMoving = true;
                _MarkerMoving = true;
                _EnteredMarker.Position = this.GMapFromLocalXYToPtLatLng(
                                            (int)(e.X + _MouseMarkerOffset.X), (int)(e.Y + _MouseMarkerOffset.Y));
                // Only the map marker moves while dragging; the TaxiPoint or Gate behind it is
                // updated when the button is released.
                this.GMapUpdateMarkerLocalPosition(_EnteredMarker);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            _wasDragging = true;

            // Every press stores the map coordinate under the cursor. A right click presses before
            // its menu opens, so the menu handlers read this value as the location the user
            // clicked.
            _MousePosition = this.GMapFromLocalXYToPtLatLng(e.X, e.Y);

            // Arms a marker drag when a left press starts over the entered marker and records the
            // pixel offset from the cursor to the marker's position.
            if (_EnteredMarker != null && e.Button == MouseButtons.Left)
            {
                _MarkerSelected = true;
                GPoint markerPos = this.GMapFromPtLatLonToLocalXY(_EnteredMarker.Position);
                // e.g. marker at (100, 80) and press at (96, 84) give an offset of (4, -4).
                _MouseMarkerOffset = markerPos - (GSize)new GPoint(e.X, e.Y);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // ForceStopDragging returns at once when no press was recorded; the reflection reset
            // below runs in every case.
            ForceStopDragging("MouseUp");

            // Let'm off the leash
            Type gType = typeof(GMapControl);

            // Clears the base class's non-public isMouseDown and isDragging fields by reflection
            // so the map stops panning after the release; if a field is not found, the
            // null-conditional call skips it.
            gType.GetField("isMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(this, false);
            gType.GetField("isDragging", BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(this, false);
            Cursor = Cursors.Default;

            // A drag ends here: the marker's final position is written back to its TaxiPoint or
            // Gate and that whole layer is redrawn. A marker with any other Tag is left where it
            // was dropped and nothing is saved.
            if (_MarkerSelected && _MouseMoving && e.Button == MouseButtons.Left && _MarkerMoving && _EnteredMarker != null)
            {   // We've dragged a marker
                _MouseMoving = false;
                _MarkerMoving = false;
                _MarkerSelected = false;
                _EnteredMarker.Position = this.GMapFromLocalXYToPtLatLng(
                                            (int)(e.X + _MouseMarkerOffset.X), (int)(e.Y + _MouseMarkerOffset.Y));
                this.GMapUpdateMarkerLocalPosition(_EnteredMarker);
                // The taxiway layer is rebuilt because its route segments were drawn from the
                // point's old coordinates.
                if (_EnteredMarker.Tag is TaxiPoint)
                {
                    ((TaxiPoint)_EnteredMarker.Tag).Position.GMapPos = _EnteredMarker.Position;
                    HideAllTaxiways();
                    ShowAllTaxiways();
                }
                else if (_EnteredMarker.Tag is Gate)
                {
                    ((Gate)_EnteredMarker.Tag).Position.GMapPos = _EnteredMarker.Position;
                    HideAllGates();
                    ShowAllGates();
                }
                // After a drop the marker is forgotten, so the next marker action needs a fresh
                // enter or click.
                _EnteredMarker = null;
            }
            else
            {
                // A right click that was not a drag opens whichever menu is assigned at the
                // moment: cmMap, cmTaxiPt, cmGate or cmTaxiPath, as set by the enter, leave and
                // click handlers.
                if (e.Button == MouseButtons.Right)
                    ContextMenuStrip.Show(this, e.Location);
            }

            // Zeroing the offset keeps a stale grab offset from shifting the marker at the start
            // of the next drag.
            _MouseMarkerOffset = new GPoint(0, 0);
        }

        /// <summary>
        /// Losing focus during a press, for example when a dialog opens, would leave the base
        /// control believing a button is still down; the same reflection reset clears that. This
        /// class's own drag flags are left as they are.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);

            Type gType = typeof(GMapControl);
            gType.GetField("isMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(this, false);
            gType.GetField("isDragging", BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(this, false);
            Cursor = Cursors.Default;
        }
        /// <summary>
        /// Resets this class's drag flag and then the base class's non-public press, drag and
        /// button fields, and restores the default cursor. It does nothing when no press has been
        /// recorded since the last reset. Any exception from reflection is swallowed after the
        /// cursor is reset.
        /// </summary>
        private void ForceStopDragging(string reason)
        {
            if (!_wasDragging) return;

            // clear the app’s internal flag first
            _wasDragging = false;

            // now clear the mapcontrol’s internals
            Type gType = typeof(GMapControl);
            try
            {
                FieldInfo? fiDown = gType.GetField("isMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
                FieldInfo? fiDrag = gType.GetField("isDragging", BindingFlags.NonPublic | BindingFlags.Instance);
                FieldInfo? fiBtn = gType.GetField("button", BindingFlags.NonPublic | BindingFlags.Instance);

                if (fiDown != null)
                    fiDown.SetValue(this, false);
                fiDrag?.SetValue(this, false);
                // Besides the two flags, the base class's stored mouse button is set to None.
                fiBtn?.SetValue(this, System.Windows.Forms.MouseButtons.None);
                Cursor = System.Windows.Forms.Cursors.Default;
            }
            catch 
            {
                // Fallback: at least reset the cursor
                Cursor = System.Windows.Forms.Cursors.Default;
            }
        }
        #endregion

        #region Properties

        #region Private data

        private P2ADataLinq.Data.GeoPoint mCurAcftPos = new P2ADataLinq.Data.GeoPoint();

        /// <summary>
        /// Taxi points drawn as yellow dots. The redraw paths check this list, so a selected point
        /// stays yellow across HideAllTaxiways and ShowAllTaxiways; SelectTaxiPt adds to it and
        /// ClearTaxiPtSelect removes from it.
        /// </summary>
        private List<TaxiPoint> HighlightedTaxiPts = new List<TaxiPoint>();

        /// <summary>
        /// Routes stroked orange by HighlightTaxiPath because they share the selected path's name.
        /// ClearTaxiPathSelect gives members of this list blue instead of red or green, and
        /// ClearTaxiwayHighlight empties it.
        /// </summary>
        private List<TaxiPath> HighlightedTaxiPaths = new List<TaxiPath>();

        /// <summary>
        /// Gates drawn as pink dots by a gate filter. ClearGateSelect restores pink rather than
        /// purple for members, and ClearGateFilter empties the list.
        /// </summary>
        private List<Gate> HighlightedGates = new List<Gate>();

        private List<P2ADataLinq.P2AEnums.ParkingAreaType> GateTypeFilterValues = new List<P2ADataLinq.P2AEnums.ParkingAreaType>();

        private string LastGateType = "";

        /// <summary>
        /// mAirplane is the image SetAcftPosition builds the aircraft marker from.
        /// </summary>
        private Bitmap mAirplane;
        private Bitmap mTaxiNode;
        private Bitmap mAirplaneSmall;

        /// <summary>
        /// Map coordinate of the last mouse-down; used as the location for moving the aircraft,
        /// adding gates and points, and setting the taxi-to position.
        /// </summary>
        private PointLatLng _MousePosition;
        /// <summary>
        /// Marker the menu actions target. It is set on enter and on click and cleared on leave,
        /// after a drop and by some menu actions; its Tag holds the TaxiPoint, Gate or
        /// ATCController.
        /// </summary>
        private GMapMarker _EnteredMarker;
        /// <summary>
        /// Route under the cursor, set by _OnRouteEnter and cleared on leave; its Tag is the
        /// TaxiPath the path menu items change.
        /// </summary>
        private GMapRoute _EnteredRoute;
        /// <summary>
        /// Pixel offset from the cursor to the dragged marker's position, set at press time and
        /// reset after every release.
        /// </summary>
        private GPoint _MouseMarkerOffset;
        /// <summary>
        /// _MarkerSelected is set by a left press on a marker and _MouseMoving and _MarkerMoving
        /// once it is dragged; OnMouseUp needs all three to commit a drop.
        /// </summary>
        private bool _MouseMoving;
        private bool _MarkerMoving;
        private bool _MarkerSelected;
        private bool _RouteSelected;
        private GMapRoute _CurRoute;
        /// <summary>
        /// Path being built across the two-step first point / second point menu actions: the first
        /// step creates it with one point, the second adds the other end and attaches it to the
        /// airport.
        /// </summary>
        private TaxiPath _NewTaxiPath;

        /// <summary>
        /// Text marker with the hovered route's name, added to mTaxiTipOverlay on route enter; the
        /// leave handler clears that overlay.
        /// </summary>
        private GMapMarkerText _RouteNameTip;
        private bool _TaxiPointMoving;

        /// <summary>
        /// Destination for DisplayRouteToPosition, set from the map menu or taken from the selected
        /// gate; choosing an active runway clears it.
        /// </summary>
        private P2ADataLinq.Data.GeoPoint tTaxiToPosition;

        // Keeps the message box on top (Win32 MB_TOPMOST)
        private const MsgBoxStyle MsgBoxTopMost = (MsgBoxStyle)0x40000;

        #endregion

        #region Public Properties

        // Event handler for property changed event.
        public event Data_PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// The taxi-point type menu items use this to pass the requested type to the host as a
        /// property name and new value, rather than setting it on the point here.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName, object newValue)
        {
            PropertyChanged?.Invoke(this, new Data_PropertyChangedEventArgs(propertyName, newValue));
        }

        /// <summary>
        /// These two flags are set only by the Show and Hide methods, so they report what was last
        /// drawn, not what the data holds.
        /// </summary>
        public bool TaxiwaysVisible { get; private set; }
        public bool GatesVisible { get; private set; }
        public bool TaxiRouteVisible { get; set; }

        public bool HightlightTaxiways;

        /// <summary>
        /// _OnMarkerEnter compares against this, so the taxi-point menu appears only over the point
        /// that is already selected.
        /// </summary>
        public TaxiPoint? SelectedTaxiPt { get; set; }

        public TaxiPath? SelectedTaxiPath { get; set; }

        public Gate? SelectedGate { get; set; }

        /// <summary>
        /// Set from the map menu to the runway nearest the click; DisplayRouteToRunway refuses to
        /// search without it.
        /// </summary>
        public Runway? ActiveRunway { get; set; }

        /// <summary>
        /// Backed by bsTaxiPaths, so it stays in step with anything else bound to that source, and
        /// bsTaxiPoints, which is a child of it, follows the current path.
        /// </summary>
        public TaxiPath? CurrentTaxiPath
        {
            get => (TaxiPath?)bsTaxiPaths.Current;
            set => bsTaxiPaths.Position = bsTaxiPaths.IndexOf(value);
        }

        /// <summary>
        /// Start point of every route search; set to the airport's position when CurAirport changes
        /// and moved by Move Aircraft to Here.
        /// </summary>
        public P2ADataLinq.Data.GeoPoint CurAcftPosition { get; set; } = new P2ADataLinq.Data.GeoPoint();

        public bool RwyNamesVisible { get; set; }

        /// <summary>
        /// Source of the random heading given to the aircraft when it is moved from the map menu.
        /// </summary>
        Random mRandom = new Random();


        // Allow binding airport when the airport object may not have been instantiated
        Airport? _CurAirport;

        /// <summary>
        /// Assigning a different airport instance rebinds the data sources and places the aircraft
        /// at the airport's reference position; assigning the same instance again does nothing.
        /// </summary>
        public Airport? CurAirport
        {
            get => _CurAirport;

            set
            {
                if (!ReferenceEquals(_CurAirport, value))
                {
                    _CurAirport = value;

                    SetAirportDataSource();
                    CurAcftPosition = new P2ADataLinq.Data.GeoPoint() { GMapPos = _CurAirport.Position.GMapPos };

                    // SetAcftPosition creates the aircraft marker on first use and moves it
                    // afterwards.
                    SetAcftPosition();
                }
            }
        }

        #endregion

        #region Data members

        // Builtin Controls

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Four context menus: cmTaxiPt for the selected taxi point, cmTaxiPath for a hovered
        /// route, cmGate for the selected gate and cmMap otherwise; the enter, leave and click
        /// handlers decide which one the control shows.
        /// </summary>
        internal ContextMenuStrip cmTaxiPt;
        internal ToolStripMenuItem tsmiDeleteTaxiPoint;
        internal ToolStripMenuItem SetTypeToolStripMenuItem;
        internal ToolStripMenuItem tsmiHoldShortPtType;
        internal ToolStripMenuItem tsmiILSHoldShortPtType;
        internal ToolStripMenuItem tsmiNormalPtType;
        internal ToolStripMenuItem tsmiParkingPtType;
        internal ToolStripMenuItem ToolStripMenuItem3;
        internal ToolStripMenuItem AddTaxiPathToolStripMenuItem1;
        internal ToolStripMenuItem tsmiAddPathFirstTaxiPt;
        internal ToolStripMenuItem tsmiAddTaxiPathSecondTaxiPt;
        internal ContextMenuStrip cmTaxiPath;
        internal ToolStripMenuItem tsmiDeleteTaxiPath;
        internal ToolStripMenuItem ToolStripMenuItem6;
        internal ToolStripMenuItem tsmiAddNewTaxiPoint;
        internal ToolStripMenuItem tsmiRenamePath;
        internal ToolStripMenuItem tsmiSetTaxiPathTypeToParking;
        internal ToolStripMenuItem tsmiSetPathTypeToTaxi;
        internal ToolStripMenuItem tsmiSetPathTypeToRunway;
        internal ToolStripMenuItem ParkingToolStripMenuItem;
        internal ContextMenuStrip cmMap;
        internal ToolStripMenuItem MoveAircraftToHereToolStripMenuItem;
        internal ToolStripMenuItem SetActiveRunwayToolStripMenuItem;
        internal ToolStripMenuItem SetTaxiToPosition_ToolStripMenuItem;
        internal ToolStripMenuItem ToolStripMenuItem2;
        internal ToolStripMenuItem AddTaxiPathToolStripMenuItem;
        internal ToolStripMenuItem AddTaxiPath_SelectFirstPoint;
        internal ToolStripMenuItem AddTaxiPath_SelectSecondPoint;
        internal ToolStripMenuItem ToolStripMenuItem4;
        internal ToolStripMenuItem tsmiAddGate;
        internal ToolStripMenuItem ToolStripMenuItem7;
        internal ToolStripMenuItem tsmiRouteToRwyPosition;
        internal ToolStripMenuItem tsmiRouteToGate;
        internal ContextMenuStrip cmGate;
        internal ToolStripMenuItem tsmiDeleteGate;

        // Binding sources


        BindingSource bsAirport
        {
            get;
            set;
        }

        BindingSource bsRunways
        {
            get;
            set;
        }

        /// <summary>
        /// Child of bsTaxiPaths, so it lists only the points of the current taxi path; IndexOf here
        /// finds a point only while its path is current.
        /// </summary>
        BindingSource bsTaxiPoints
        {
            get;
            set;

        }

        BindingSource bsTaxiPaths
        {
            get;
            set;

        }

        BindingSource bsGates
        {
            get;
            set;

        }

        BindingSource bsAirlines
        {
            get;
            set;

        }

        BindingSource bsAptCtlrs
        {
            get;
            set;

        }

        /// <summary>
        /// Created in InitMap without a data source; ShowVisibleARTCCAirspace adds placeholder
        /// controllers to it.
        /// </summary>
        BindingSource bsARTCCCtlrs
        {
            get;
            set;

        }

        BindingSource bsGateAirlines
        {
            get;
            set;

        }

        // Overlays

        private GMapOverlay mAirplaneOverlay;
        /// <summary>
        /// Each kind of drawing has its own overlay so it can be cleared alone: points and paths in
        /// mTaxiwayOverlay, runway labels in mRunwayOverlay, gates in mGateOverlay, found routes in
        /// mTaxiRouteOverlay, name tips in mTaxiTipOverlay and airspace in mAirspaceOverlay.
        /// </summary>
        private GMapOverlay mTaxiwayOverlay;
        private GMapOverlay mRunwayOverlay;
        private GMapOverlay mGateOverlay;
        private GMapOverlay mTaxiRouteOverlay;
        private GMapOverlay mTaxiTipOverlay;
        private GMapOverlay mAirspaceOverlay;

        /// <summary>
        /// Built on the first SetAcftPosition call and reused for every later move.
        /// </summary>
        private GMapMarkerX mAirplaneMarker;

        /// <summary>
        /// Heading in degrees, passed to the aircraft marker as its bearing.
        /// </summary>
        private int mCurAcftHdg;

        // ARTCC Controllers
        private ATCController SelectedCtlr;
        /// <summary>
        /// Airspace label marker last clicked; its Tag is the controller handed to SetSelectedCtlr.
        /// </summary>
        GMapTextRectangle SelectedCtlrMarker;

        public GMapTextRectangle SelectedARTCCMarker { get; set; }

        #endregion

        // Allow us to access GMapOverlay object
        public GMapOverlay TaxiwayOverlay
        {
            // Gives callers the taxiway overlay, for example to pass to HideTaxiPaths.
            get { return mTaxiwayOverlay; }
        }
        #endregion

        #region Events

        /// <summary>
        /// Raised through SetSelectedCtlr when a clicked airspace label carries a different
        /// controller from the current one.
        /// </summary>
        public event System.EventHandler<ATCControllerEventArgs> SelectedARTCCCtlrChanged;
        protected virtual void OnSelectedARTCCCtlrChanged(ATCController ctlr)
        {
            SelectedARTCCCtlrChanged?.Invoke(this, new ATCControllerEventArgs(ctlr));
        }

        /// <summary>
        /// Raised by SelectGateMarker after bsGates has moved to the gate and its marker has turned
        /// blue.
        /// </summary>
        public event System.EventHandler<GateEventArgs> SelectedGateChanged;
        protected virtual void OnSelectedGateChanged(Gate gate)
        {
            SelectedGateChanged?.Invoke(this, new GateEventArgs(gate));
        }

        /// <summary>
        /// Raised by SelectTaxiPath when a different path becomes selected.
        /// </summary>
        public event System.EventHandler<TaxiPathEventArgs> SelectedTaxiPathChanged;
        protected virtual void OnSelectedTaxiPathChanged(TaxiPath path)
        {
            SelectedTaxiPathChanged?.Invoke(this, new TaxiPathEventArgs(path));
        }

        /// <summary>
        /// Raised by SelectTaxiPt when a different point becomes selected.
        /// </summary>
        public event System.EventHandler<TaxiPointEventArgs> SelectedTaxiPointChanged;
        protected virtual void OnSelectedTaxiPointChanged(TaxiPoint Point)
        {
            SelectedTaxiPointChanged?.Invoke(this, new TaxiPointEventArgs(Point));
        }

        #endregion

        #region Local methods

        #region Initialization

        /// <summary>
        /// Builds the map state that every other method relies on: tile mode, drag button, icons,
        /// the seven overlays, the binding chain, the library event hooks and the menu item
        /// handlers.
        /// </summary>
        private void InitMap()
        {
            // Menus are created here only while cmMap is still null.
            if (cmMap == null)
                InitComponent();
            // Tiles are fetched from the provider and kept in the local cache.
            GMaps.Instance.Mode = GMap.NET.AccessMode.ServerAndCache;
            // The left button pans the map; the mouse overrides add marker dragging on top of
            // that.
            this.GMapSetDragButton(System.Windows.Forms.MouseButtons.Left);
            mAirplane = Properties.Resources.airplaneGold32;
            mAirplaneSmall = Properties.Resources.airplaneGold16;

            mAirplaneOverlay = new GMapOverlay("AircraftOverlay");
            mAirspaceOverlay = new GMapOverlay("AirspaceOverlay");
            mTaxiwayOverlay = new GMapOverlay("TaxiwayOverlay");
            mTaxiRouteOverlay = new GMapOverlay("TaxiRouteOverlay");
            mTaxiTipOverlay = new GMapOverlay("TaxiTipOverlay");
            mRunwayOverlay = new GMapOverlay("RunwayOverlay");
            mGateOverlay = new GMapOverlay("GateOverlay");

            // GMap.NET draws overlays in collection order, so later ones such as gates paint above
            // the taxiway layer.
            this.GMapAddOverlay(mTaxiwayOverlay);
            this.GMapAddOverlay(mAirplaneOverlay);
            this.GMapAddOverlay(mAirspaceOverlay);
            this.GMapAddOverlay(mTaxiRouteOverlay);
            this.GMapAddOverlay(mTaxiTipOverlay);
            this.GMapAddOverlay(mRunwayOverlay);
            this.GMapAddOverlay(mGateOverlay);

            // bsAirport gets the Airport type as its source, so it knows the Airport shape with no
            // item yet. Gates, taxi paths, runways and controllers are children by member name,
            // and bsTaxiPoints is a grandchild through the current taxi path.
            bsAirport = new BindingSource();
            bsAirport.DataMember = null;
            bsAirport.DataSource = typeof(Airport);

            bsGates = new BindingSource();
            bsGates.DataMember = "_Gates";
            bsGates.DataSource = bsAirport;

            bsTaxiPaths = new BindingSource();
            bsTaxiPaths.DataMember = "_TaxiPaths";
            bsTaxiPaths.DataSource = bsAirport;

            bsTaxiPoints = new BindingSource();
            bsTaxiPoints.DataMember = "TaxiPoints";
            bsTaxiPoints.DataSource = bsTaxiPaths;

            bsRunways = new BindingSource();
            bsRunways.DataMember = "_Runways";
            bsRunways.DataSource = bsAirport;

            // The airline list is bound straight to DataMgr and does not depend on the airport.
            bsAirlines = new BindingSource();
            bsAirlines.DataMember = null;
            bsAirlines.DataSource = DataMgr.Airlines;

            bsAptCtlrs = new BindingSource();
            bsAptCtlrs.DataMember = "Controllers";
            bsAptCtlrs.DataSource = bsAirport;

            bsARTCCCtlrs = new BindingSource();

            // Library hover and click callbacks feed _EnteredMarker, _EnteredRoute and the
            // selection state that the menu handlers read.
            OnMarkerEnter += _OnMarkerEnter;
            OnMarkerLeave += _OnMarkerLeave;
            OnMarkerClick += _OnMarkerClick;
            OnRouteClick += _OnRouteClick;
            OnRouteEnter += _OnRouteEnter;
            OnRouteLeave += _OnRouteLeave;
            // cmMap is the default menu; the enter and leave handlers swap it for the marker and
            // path menus.
            this.GMapSetContextMenuStrip(cmMap);

            // The handlers read _EnteredMarker, _EnteredRoute or _MousePosition when clicked, so
            // they act on what was under the cursor when the menu opened.
            tsmiDeleteTaxiPoint.Click += tsmiDeleteTaxiPoint_Click;
            SetActiveRunwayToolStripMenuItem.Click += SetActiveRunwayToolStripMenuItem_Click;
            SetTaxiToPosition_ToolStripMenuItem.Click += SetTaxiToPosition_ToolStripMenuItem_Click;
            tsmiAddGate.Click += tsmiAddGate_Click;
            AddTaxiPath_SelectFirstPoint.Click += AddPath_FirstTaxiPtToolStripMenuItem_Click;
            AddTaxiPath_SelectSecondPoint.Click += AddPath_SecondTaxiPtToolStripMenuItem_Click;
            MoveAircraftToHereToolStripMenuItem.Click += MoveAircraftToHereToolStripMenuItem_Click;
            tsmiHoldShortPtType.Click += tsmiHoldShortPtType_Click;
            tsmiILSHoldShortPtType.Click += tsmiILSHoldShortPtType_Click;
            tsmiNormalPtType.Click += tsmiNormalPtType_Click;
            tsmiParkingPtType.Click += tsmiParkingPtType_Click;
            tsmiAddPathFirstTaxiPt.Click += tsmiAddPathFirstTaxiPt_Click;
            tsmiAddTaxiPathSecondTaxiPt.Click += tsmiAddTaxiPathSecondTaxiPt_Click;
            tsmiDeleteTaxiPath.Click += tsmiDeleteTaxiPath_Click;
            tsmiAddNewTaxiPoint.Click += tsmiAddNewTaxiPoint_Click;
            tsmiRenamePath.Click += tsmiRenamePath_Click;
            tsmiSetTaxiPathTypeToParking.Click += tsmiSetTaxiPathTypeToParking_Click;
            tsmiSetPathTypeToTaxi.Click += tsmiSetPathTypeToTaxi_Click;
            tsmiSetPathTypeToRunway.Click += tsmiSetPathTypeToRunway_Click;
            ParkingToolStripMenuItem.Click += ParkingToolStripMenuItem_Click;
            MoveAircraftToHereToolStripMenuItem.Click += MoveAircraftToHereToolStripMenuItem_Click;
            tsmiRouteToRwyPosition.Click += tsmiRouteToRwyPosition_Click;
            tsmiRouteToGate.Click += tsmiRouteToGate_Click;
            tsmiDeleteGate.Click += tsmiDeleteGate_Click;
        }

        /// <summary>
        /// Button-up messages are handled here, before GMap.NET sees them, so a click that lands on
        /// a marker reaches _OnMarkerClick even when the library's own hit test misses it. Every
        /// message then goes on to the base class.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // Intercept left and right button-up messages
            bool isLeftButtonUp = m.Msg == 0x202;      // WM_LBUTTONUP
            bool isRightButtonUp = m.Msg == 0x205;     // WM_RBUTTONUP

            if (isLeftButtonUp || isRightButtonUp)
            {
                // Compute the client‐relative point under the cursor
                var pt = this.PointToClient(Cursor.Position);

                // Look for any marker whose pixel‐bounds contain this client point
                GMapMarker? hit = null;
                // Overlays are searched in order and the first visible marker within half its
                // width of the cursor wins; e.g. a 20 px wide marker centred at (50, 50) catches a
                // release at (56, 58), since the distance is exactly 10.
                foreach (GMapOverlay overlay in Overlays)
                {
                    foreach (var marker in overlay.Markers)
                    {
                        if (!marker.IsVisible) continue;

                        // Marker.LocalPosition is the center in control coordinates
                        int dx = marker.LocalPosition.X - pt.X;
                        int dy = marker.LocalPosition.Y - pt.Y;
                        double dist = Math.Sqrt(dx * dx + dy * dy);
                        // Use half the marker width as radius
                        double radius = marker.Size.Width / 2.0;

                        if (dist <= radius)
                        {
                            hit = marker;
                            break;
                        }
                    }
                    if (hit != null) break;
                }
                // Build a fake MouseEventArgs
                var e = new MouseEventArgs(
                    isLeftButtonUp ? MouseButtons.Left : MouseButtons.Right,
                    1,    // clicks
                    pt.X, pt.Y,
                    0     // delta
                );

                // When a marker is hit, the marker-click handler runs first and the message still
                // goes on to base.WndProc, so OnMouseUp runs for that click as well.
                if (hit != null)
                {
                    // Dispatch into the existing marker‐click handler
                    _OnMarkerClick(hit, e);
                }
            }

            // Fall back to default behavior
            base.WndProc(ref m);
        }

        #endregion

        #region  Event Handlers

        #region marker click, enter, leave

        void _OnMarkerEnter(GMapMarker item)
        {
            // If we're currently moving the marker, it scoots along with the mouse and triggers this event, we don't want this to happen.

            if (!_MarkerMoving)
            {
                _EnteredMarker = item;

                // The taxi-point or gate menu is offered only when the entered marker is the one
                // already selected; over any other marker the current menu stays, so a marker must
                // be clicked before its menu appears.
                if (_EnteredMarker.Tag is TaxiPoint && SelectedTaxiPt != null)
                {
                    if (SelectedTaxiPt.Matches((TaxiPoint)_EnteredMarker.Tag))
                        this.GMapSetContextMenuStrip(cmTaxiPt);

                }
                else if (_EnteredMarker.Tag is Gate && SelectedGate != null)
                {
                    if (SelectedGate.Equals((Gate)_EnteredMarker.Tag))
                        this.GMapSetContextMenuStrip(cmGate);
                }
            }
        }   //  _OnMarkerEnter

        /// <summary>
        /// Ignored while a marker is being dragged, since a marker moving with the cursor can raise
        /// leave events; otherwise the marker is forgotten and the map menu restored.
        /// </summary>
        void _OnMarkerLeave(GMapMarker item)
        {
            if (!_MarkerMoving)
            {
                _EnteredMarker = null;
                this.GMapSetContextMenuStrip(cmMap);
            }
        }

        void _OnMarkerClick(GMapMarker item, MouseEventArgs e)
        {
            // We need the meet and greet for selected markers.  The context menu strip for markers
            // includes menu items that act on the currently selected marker

            _EnteredMarker = item;
            // Clicking the selected taxi point again changes nothing; clicking another first
            // restores the old point's colour, then makes the new one yellow.
            if (item.Tag is TaxiPoint)
            {
                if (SelectedTaxiPt == null || !SelectedTaxiPt.Matches((TaxiPoint)item.Tag))
                {
                    if (SelectedTaxiPt != null)
                        ClearTaxiPtSelect(SelectedTaxiPt);
                    SelectTaxiPt((TaxiPoint)item.Tag);
                }
            }
            else if (item.Tag is Gate)
            {
                // Within the gate branch the previous selection is redrawn first, even when it is
                // the same gate, and then the clicked gate is marked blue.
                if (SelectedGate != null)
                    ClearGateSelect(SelectedGate);
                // Gate markers come from DisplayGate as GMarkerGoogle, which is what the cast
                // needs.
                SelectGateMarker((GMarkerGoogle)item);
            }
            else if (item.Tag is ATCController)
            {
                // Airspace labels are GMapTextRectangle markers whose Tag is a controller.
                SelectedCtlrMarker = (GMapTextRectangle)item;
                SetSelectedCtlr((ATCController)item.Tag);
            }
        }   //  _OnMarkerClick

        void _OnRouteEnter(GMapRoute item)
        {
            _EnteredRoute = item;
            Point aPoint = this.PointToClient(Control.MousePosition);   // Current mouse position
            // The tip sits below and left of the cursor, allowing 12 px per character: a 4-letter
            // name with the cursor at (300, 200) gives x = 300 - 24 - 12 = 264 and y = 215.
            PointLatLng tPt = new PointLatLng(this.GMapFromLocalXYToPtLatLng((int)Math.Round(aPoint.X - item.Name.Length * 12 / 2.0 - 12), aPoint.Y + 15).Lat,
                              this.GMapFromLocalXYToPtLatLng((int)Math.Round(aPoint.X - item.Name.Length * 12 / 2.0 - 12), aPoint.Y + 15).Lng);
            _RouteNameTip = new GMapMarkerText(tPt, item.Name, new Font("Arial", 12, FontStyle.Bold), Brushes.Black, true, Color.White);
            this.GMapAddMarkerToOverlay(mTaxiTipOverlay, _RouteNameTip);
            // Repaints at once so the tip shows while the cursor is still over the route.
            this.Refresh();


            // make context menu visible
            this.GMapSetContextMenuStrip(cmTaxiPath);

        }

        /// <summary>
        /// Forgets the route, removes every name tip and puts back the map menu.
        /// </summary>
        void _OnRouteLeave(GMapRoute item)
        {
            _EnteredRoute = null;
            this.GMapClearOverlayMarkers(mTaxiTipOverlay);
            // restore main context menu
            this.GMapSetContextMenuStrip(cmMap);
        }

        /// <summary>
        /// When ApplyToTaxiway is set, selection covers the whole taxiway: old highlights are
        /// cleared before the old path is deselected, and the new taxiway is highlighted after
        /// SelectTaxiPath, because HighlightTaxiway reads SelectedTaxiPath.
        /// </summary>
        void _OnRouteClick(GMapRoute item, MouseEventArgs e)
        {
            if (SelectedTaxiPath != null)
            {
                if (AppSettings.ApplyToTaxiway)
                {
                    ClearTaxiwayHighlight();
                }
                // ClearTaxiPathSelect restores red, green or blue depending on the path's type and
                // highlight state.
                ClearTaxiPathSelect(SelectedTaxiPath);
            }
            SelectTaxiPath((TaxiPath?)item.Tag);
            if (AppSettings.ApplyToTaxiway)
            {
                HighlightTaxiway();
            }
        }   //  _OnRouteClick

        #endregion
        #endregion

        #region Misc

        /// <summary>
        /// Rebuilds the taxiway overlay from bsTaxiPaths: runway-type paths in red with their end
        /// markers, then named two-point Taxi paths in green, then type-coloured markers for those
        /// paths' points. Other paths, such as Parking or unnamed ones, are not drawn. Returns
        /// false when there is no airport, no paths, or drawing throws.
        /// </summary>
        public bool ShowAllTaxiways()
        {
            var Apt = CurAirport;
            if (Apt != null && Apt._TaxiPaths != null && Apt._TaxiPaths.Count > 0)
            {
                try
                {
                    TaxiwaysVisible = true;
                    this.GMapClearOverlay(mTaxiwayOverlay);
                    var RunwayPaths = bsTaxiPaths.Cast<TaxiPath>().Where(tx => tx.PathType == P2AEnums.TaxiPathType.Runway).ToList();
                    // Pens.Red is a shared system pen that may not be modified, so a clone is made
                    // before its width is changed.
                    var RunwayPen = ((Pen)Pens.Red.Clone());
                    RunwayPen.Width = 3;
                    foreach (TaxiPath RwyPath in RunwayPaths)
                    {
                        DisplayRunwayPath(RwyPath, RunwayPen, false);
                    }
                    var TaxiPaths = bsTaxiPaths.Cast<TaxiPath>().Where(t => t.TaxiPoints.Count == 2 && !String.IsNullOrWhiteSpace(t.Name) && t.type == (int)P2AEnums.TaxiPathType.Taxi).ToList();
                    // A point shared by two drawn paths appears in the list once for each path.
                    var dTaxiPoints = TaxiPaths.Select(p => p.TaxiPoints).ToList();
                    var TaxiPoints = new List<TaxiPoint>();
                    foreach (var pts in dTaxiPoints)
                        TaxiPoints.AddRange(pts);
                    var TaxiPen = (Pen)Pens.Green.Clone();
                    TaxiPen.Width = 3;
                    foreach (var TxiPath in TaxiPaths)
                    {
                        DisplayTaxiPath(TxiPath, TaxiPen, false);
                    }
                    PaintTaxiPoints(TaxiPoints);
                    this.GMapRefresh();
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Draws the given paths the same way ShowAllTaxiways draws the bound list, without a
        /// try/catch or a result; the current airport must still have taxi paths for anything to be
        /// drawn.
        /// </summary>
        public void ShowTaxiPaths(List<TaxiPath> TaxiPaths)
        {
            var Apt = CurAirport;
            if (Apt != null && Apt._TaxiPaths != null && Apt._TaxiPaths.Count > 0)
            {
                {
                    TaxiwaysVisible = true;
                    this.GMapClearOverlay(mTaxiwayOverlay);
                    var RunwayPaths = TaxiPaths.Cast<TaxiPath>().Where(tx => tx.PathType == P2AEnums.TaxiPathType.Runway).ToList();
                    var RunwayPen = ((Pen)Pens.Red.Clone());
                    RunwayPen.Width = 3;
                    foreach (TaxiPath RwyPath in RunwayPaths)
                    {
                        DisplayRunwayPath(RwyPath, RunwayPen, false);
                    }
                    var TxiPaths = TaxiPaths.Cast<TaxiPath>().Where(t => t.TaxiPoints.Count == 2 && !String.IsNullOrWhiteSpace(t.Name) && t.type == (int)P2AEnums.TaxiPathType.Taxi).ToList();
                    var dTaxiPoints = TxiPaths.Select(p => p.TaxiPoints).ToList();
                    var TaxiPoints = new List<TaxiPoint>();
                    foreach (var pts in dTaxiPoints)
                        TaxiPoints.AddRange(pts);
                    var TaxiPen = (Pen)Pens.Green.Clone();
                    TaxiPen.Width = 3;
                    foreach (var TxiPath in TxiPaths)
                    {
                        DisplayTaxiPath(TxiPath, TaxiPen, false);
                    }
                    PaintTaxiPoints(TaxiPoints);
                    this.GMapRefresh();

                }
            }
        }

        /// <summary>
        /// Also clears the runway-label overlay, so runway names disappear together with the
        /// taxiways.
        /// </summary>
        public bool HideAllTaxiways()
        {
            try
            {
                TaxiwaysVisible = false;
                this.GMapClearOverlay(mTaxiwayOverlay);
                this.GMapClearOverlay(mRunwayOverlay);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void HideTaxiPaths(List<TaxiPath> paths, GMapOverlay overlay, bool ignoreTaxiPoints = false)
        {   // We want to be able to remove taxiway overlay TaxiPath routes and all
            // their associated taxiway points without affecting other TaxiPaths.
            if (!paths.Any() || overlay == null)
                return;

            // First remove any route that equals a path in our list of TaxiPaths
            foreach (GMapRoute route in overlay.Routes.Where(x => paths.Contains(x.Tag as TaxiPath)).ToList())
                overlay.Routes.Remove(route);

            if (!ignoreTaxiPoints)
            {     // Next remove all the markers that match any of the TaxiPoint IDs in our list of TaxiPaths
                // A point's marker is removed even if another path still on the overlay uses that
                // point.
                foreach (GMapMarker marker in overlay.Markers.Where(x => paths.Any(p => p.TaxiPoints.Contains(x.Tag as TaxiPoint))).ToList())
                    overlay.Markers.Remove(marker);
            }

        }

        /// <summary>
        /// Adds a purple pushpin per gate without clearing the overlay first, so callers pair it
        /// with HideAllGates, as AddGate and the delete handlers do. It then applies an empty gate
        /// filter and marks the remembered selected gate blue again.
        /// </summary>
        public void ShowAllGates()
        {
            if (CurAirport != null && CurAirport.GateList != null && CurAirport.GateList.Count > 0)
            {
                GatesVisible = true;
                foreach (Gate Gte in CurAirport.GateList)
                {
                    DisplayGate(Gte, GMarkerGoogleType.purple_pushpin);
                }
                ApplyGateFilter("", false, null);
                if (SelectedGate != null)
                    SelectGateMarker(SelectedGate);
                this.GMapRefresh();
            }
        }

        /// <summary>
        /// Drops filter highlights through ClearGateFilter, then removes every gate marker.
        /// </summary>
        public void HideAllGates()
        {
            GatesVisible = false;
            ClearGateFilter();
            this.GMapClearOverlay(mGateOverlay);
        }

        /// <summary>
        /// Draws a runway-type path as a marker at each end, yellow when highlighted and a red
        /// pushpin otherwise, tagged with its TaxiPoint, and a hit-testable route tagged with the
        /// path so hover and click reach the route handlers. Paths without exactly two points are
        /// skipped, so the loop runs once, from point 0 to point 1.
        /// </summary>
        public void DisplayRunwayPath(TaxiPath Path, Pen StrokePen, bool InstantRefresh)
        {
            if (Path.TaxiPoints.Count != 2)
                return;
            var tPt1 = Path.TaxiPoints[0].Position.GMapPos;
            GMarkerGoogle tGMarker;
            if (HighlightedTaxiPts.Contains(Path.TaxiPoints[0]))
                tGMarker = new GMarkerGoogle(tPt1, GMarkerGoogleType.yellow_dot);
            else
                tGMarker = new GMarkerGoogle(tPt1, GMarkerGoogleType.red_pushpin);
            this.GMapAddMarkerToOverlay(mTaxiwayOverlay, tGMarker);
            tGMarker.ToolTipText = Path.TaxiPoints[0].Id.ToString();
            tGMarker.Tag = Path.TaxiPoints[0];
            for (var i = 1; i <= Path.TaxiPoints.Count - 1; i++)
            {
                var tPt2 = Path.TaxiPoints[i].Position.GMapPos;
                GMarkerGoogle tGmarker2;
                if (HighlightedTaxiPts.Contains(Path.TaxiPoints[i]))
                    tGmarker2 = new GMarkerGoogle(tPt2, GMarkerGoogleType.yellow_dot);
                else
                    tGmarker2 = new GMarkerGoogle(tPt2, GMarkerGoogleType.red_pushpin);
                tGmarker2.ToolTipText = Path.TaxiPoints[1].Id.ToString();
                tGmarker2.Tag = Path.TaxiPoints[1];
                this.GMapAddMarkerToOverlay(mTaxiwayOverlay, tGmarker2);

                // The route carries the path name, which _OnRouteEnter shows as the tip.
                var SegmentRoute = new GMapRoute(new[] { tPt1, tPt2 }, Path.Name);
                SegmentRoute.IsHitTestVisible = true;
                SegmentRoute.Tag = Path;
                SegmentRoute.Stroke = StrokePen;

                this.GMapAddRouteToOverlay(mTaxiwayOverlay, SegmentRoute);
                tPt1 = tPt2;
            }
        }

        /// <summary>
        /// Highlighted points are yellow. Otherwise the colour follows the point type: Runway and
        /// Reverse light blue, Hold_Short orange, ILS_Hold_Short blue, Parking a purple pushpin,
        /// ILS_Cat_III_Hold_Short and FillerTaxiPoint pink, anything else a red pushpin. An
        /// exception stops painting silently, keeping the markers already added.
        /// </summary>
        private void PaintTaxiPoints(List<TaxiPoint> tPoints)
        {
            try
            {
                foreach (TaxiPoint Pt in tPoints)
                {
                    GMarkerGoogle tMarker;
                    if (HighlightedTaxiPts.Contains(Pt))
                        tMarker = new GMarkerGoogle(Pt.Position.GMapPos, GMarkerGoogleType.yellow_dot);
                    else
                    {
                        // A null type becomes -1 so the switch can run on a long value.
                        switch (Pt.type ?? -1L)
                        {
                            case (long)P2AEnums.TaxiPointType.Runway:
                            case (long)P2AEnums.TaxiPointType.Reverse:
                                tMarker = new GMarkerGoogle(Pt.Position.GMapPos, GMarkerGoogleType.lightblue_dot);
                                break;
                            case (long)P2AEnums.TaxiPointType.Hold_Short:
                                tMarker = new GMarkerGoogle(Pt.Position.GMapPos, GMarkerGoogleType.orange_dot);
                                break;
                            case (long)P2AEnums.TaxiPointType.ILS_Hold_Short:
                                tMarker = new GMarkerGoogle(Pt.Position.GMapPos, GMarkerGoogleType.blue_dot);
                                break;
                            case (long)P2AEnums.TaxiPointType.Normal:
                                {
                                    // A Normal point that lies on any runway-type path is drawn as
                                    // a red pushpin like the runway ends; otherwise it is green.
                                    if (Pt.TaxiPaths.Where(a => a.type == (int)P2AEnums.TaxiPathType.Runway).FirstOrDefault() == null)
                                        tMarker = new GMarkerGoogle(Pt.Position.GMapPos, GMarkerGoogleType.green_dot);
                                    else
                                        tMarker = new GMarkerGoogle(Pt.Position.GMapPos, GMarkerGoogleType.red_pushpin);
                                    break;
                                }
                            case (long)P2AEnums.TaxiPointType.Parking:
                                tMarker = new GMarkerGoogle(Pt.Position.GMapPos, GMarkerGoogleType.purple_pushpin);
                                break;
                            case (long)P2AEnums.TaxiPointType.ILS_Cat_III_Hold_Short:
                            case (long)P2AEnums.TaxiPointType.FillerTaxiPoint:
                                tMarker = new GMarkerGoogle(Pt.Position.GMapPos, GMarkerGoogleType.pink_dot);
                                break;
                            default:
                                tMarker = new GMarkerGoogle(Pt.Position.GMapPos, GMarkerGoogleType.red_pushpin);
                                break;
                        }
                    }
                    tMarker.ToolTipText = Pt.Id.ToString();
                    tMarker.Tag = Pt;
                    this.GMapAddMarkerToOverlay(mTaxiwayOverlay, tMarker);
                }
            }
            catch (Exception)
            {
            }
        }   // PaintTaxiPoints

        /// <summary>
        /// Adds one hit-testable route between a path's two points, tagged with the path. Unlike
        /// DisplayRunwayPath it adds no markers, because ShowAllTaxiways paints the points
        /// separately. Null paths, paths without exactly two points and drawing errors are ignored.
        /// </summary>
        public void DisplayTaxiPath(TaxiPath tPath, Pen StrokePen, bool InstantRefresh)
        {
            if (tPath == null || tPath.TaxiPoints == null || tPath.TaxiPoints.Count != 2)
                return;
            try
            {
                var tRoute = new GMapRoute(new[] { tPath.TaxiPoints[0].Position.GMapPos, tPath.TaxiPoints[1].Position.GMapPos }, tPath.Name);
                tRoute.IsHitTestVisible = true;
                tRoute.Tag = tPath;
                tRoute.Stroke = StrokePen;
                this.GMapAddRouteToOverlay(mTaxiwayOverlay, tRoute);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Restores purple pushpins for filter-highlighted gates except the selected gate, which
        /// keeps its blue marker, then empties the highlight list.
        /// </summary>
        private void ClearGateFilter()
        {
            foreach (Gate Gte in HighlightedGates)
            {
                if (!Gte.Equals(SelectedGate))
                    ClearGateHighlight(Gte);
            }
            HighlightedGates.Clear();
        }

        /// <summary>
        /// The event is raised only when the controller differs from the stored one.
        /// </summary>
        private void SetSelectedCtlr(ATCController Ctlr)
        {
            if (SelectedCtlr != Ctlr)
            {
                SelectedCtlr = Ctlr;
                OnSelectedARTCCCtlrChanged(SelectedCtlr);
            }
        }

        /// <summary>
        /// Replaces the point's marker with its unselected look and removes it from
        /// HighlightedTaxiPts. A point on a runway path becomes a red pushpin; otherwise Hold_Short
        /// is orange, ILS_Hold_Short blue and anything else green. Errors are written to the trace.
        /// </summary>
        public void ClearTaxiPtSelect(TaxiPoint TaxiPt)
        {
            try
            {
                GMarkerGoogle tMarker;

                if (TaxiPt.TaxiPaths.Where(a => a.type == (int)P2AEnums.TaxiPathType.Runway).FirstOrDefault() == null)
                    if (TaxiPt.type == (int)P2AEnums.TaxiPointType.Hold_Short)
                        tMarker = new GMarkerGoogle(TaxiPt.Position.GMapPos, GMarkerGoogleType.orange_dot) { ToolTipText = TaxiPt.Id.ToString() };
                    else if (TaxiPt.type == (int)P2AEnums.TaxiPointType.ILS_Hold_Short)
                        tMarker = new GMarkerGoogle(TaxiPt.Position.GMapPos, GMarkerGoogleType.blue_dot) { ToolTipText = TaxiPt.Id.ToString() };
                    else
                        tMarker = new GMarkerGoogle(TaxiPt.Position.GMapPos, GMarkerGoogleType.green_dot) { ToolTipText = TaxiPt.Id.ToString() };
                else
                    tMarker = new GMarkerGoogle(TaxiPt.Position.GMapPos, GMarkerGoogleType.red_pushpin) { ToolTipText = TaxiPt.Id.ToString() };
                tMarker.Tag = TaxiPt;
                if (HighlightedTaxiPts.Contains(TaxiPt))
                    HighlightedTaxiPts.Remove(TaxiPt);
                GMapMarker mrkr;

                {
                    var withBlock = this.mTaxiwayOverlay;
                    // The old marker is found by reference to the point object, so a marker tagged
                    // with a different but equal object is not replaced.
                    mrkr = withBlock.Markers.Where(m => ReferenceEquals(m.Tag, TaxiPt)).FirstOrDefault();
                }
                if (mrkr != null)
                    this.GMapRemoveMarkerFromOverlay(mTaxiwayOverlay, mrkr);
                // The new marker is added whether or not an old one was found.
                this.GMapAddMarkerToOverlay(mTaxiwayOverlay, tMarker);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("frmTaxiwayGateMnt ClearTaxiPtSelect Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Redraws a gate as unselected: pink while it is still in HighlightedGates from a filter,
        /// purple otherwise. A null gate is ignored.
        /// </summary>
        public void ClearGateSelect(Gate aGate)
        {
            if (aGate == null)
                return;
            GMarkerGoogle tMarker;
            if (!HighlightedGates.Contains(aGate))
                tMarker = new GMarkerGoogle(aGate.Position.GMapPos, GMarkerGoogleType.purple_pushpin) { ToolTipText = aGate.GateName };
            else
                tMarker = new GMarkerGoogle(aGate.Position.GMapPos, GMarkerGoogleType.pink_dot) { ToolTipText = aGate.GateName };
            tMarker.Tag = aGate;
            GMapMarker mrkr;
            {
                var withBlock = this.mGateOverlay;
                mrkr = withBlock.Markers.Where(m => ReferenceEquals(m.Tag, aGate)).FirstOrDefault();
            }
            if (mrkr != null)
                this.GMapRemoveMarkerFromOverlay(mGateOverlay, mrkr);
            this.GMapAddMarkerToOverlay(mGateOverlay, tMarker);
        }

        /// <summary>
        /// Recolours the path's route back from yellow: blue while it belongs to a highlighted
        /// taxiway, red for a runway-type path, green otherwise. Nothing happens if no route
        /// carries the path.
        /// </summary>
        public void ClearTaxiPathSelect(TaxiPath aTaxiPath)
        {
            GMapRoute RteMarker;
            {
                var withBlock = this.mTaxiwayOverlay;
                RteMarker = withBlock.Routes.Where(m1 => m1.Tag.Equals(aTaxiPath)).FirstOrDefault();
            }
            if (RteMarker != null)
            {
                if (HighlightedTaxiPaths.Contains(aTaxiPath))
                {
                    Pen tPen2 = ((Pen)Pens.Blue.Clone());
                    tPen2.Width = 3;
                    RteMarker.Stroke = tPen2;
                }
                else if (aTaxiPath.type == (int)P2AEnums.TaxiPathType.Runway)
                {
                    Pen tPen3 = ((Pen)Pens.Red.Clone());
                    tPen3.Width = 3;
                    RteMarker.Stroke = tPen3;
                }
                else
                {
                    Pen tPen4 = ((Pen)Pens.Green.Clone());
                    tPen4.Width = 3;
                    RteMarker.Stroke = tPen4;
                }
            }
        }   // ClearTaxiPathSelect

        /// <summary>
        /// Redraws a gate as a plain purple pushpin whatever its selection or filter state; a null
        /// gate is ignored.
        /// </summary>
        public void ClearGateHighlight(Gate aGate)
        {
            if (aGate == null)
                return;
            GMarkerGoogle tMarker = new GMarkerGoogle(aGate.Position.GMapPos, GMarkerGoogleType.purple_pushpin) { ToolTipText = aGate.GateName };
            tMarker.Tag = aGate;
            GMapMarker mrkr;
            {
                var withBlock = this.mGateOverlay;
                mrkr = withBlock.Markers.Where(m => ReferenceEquals(m.Tag, aGate)).FirstOrDefault();
            }
            if (mrkr != null)
                this.GMapRemoveMarkerFromOverlay(mGateOverlay, mrkr);
            this.GMapAddMarkerToOverlay(mGateOverlay, tMarker);
        }
        /// <summary>
        /// Gives the point the same colours as ClearTaxiPtSelect but leaves HighlightedTaxiPts as
        /// it is; the tooltip is the point's Name, except for ILS_Hold_Short, which shows its Id.
        /// </summary>
        public void ClearTaxiPointHighlight(TaxiPoint aTaxiPoint)
        {
            GMarkerGoogle tMarker;

            if (aTaxiPoint.TaxiPaths.Where(a => a.type == (int)P2AEnums.TaxiPathType.Runway).FirstOrDefault() == null)
                if (aTaxiPoint.type == (int)P2AEnums.TaxiPointType.Hold_Short)
                    tMarker = new GMarkerGoogle(aTaxiPoint.Position.GMapPos, GMarkerGoogleType.orange_dot) { ToolTipText = aTaxiPoint.Name };
                else if (aTaxiPoint.type == (int)P2AEnums.TaxiPointType.ILS_Hold_Short)
                    tMarker = new GMarkerGoogle(aTaxiPoint.Position.GMapPos, GMarkerGoogleType.blue_dot) { ToolTipText = aTaxiPoint.Id.ToString() };
                else
                    tMarker = new GMarkerGoogle(aTaxiPoint.Position.GMapPos, GMarkerGoogleType.green_dot) { ToolTipText = aTaxiPoint.Name };
            else
                tMarker = new GMarkerGoogle(aTaxiPoint.Position.GMapPos, GMarkerGoogleType.red_pushpin) { ToolTipText = aTaxiPoint.Name };
            tMarker.Tag = aTaxiPoint;
            GMapMarker mrkr;
            {
                var withBlock = this.mTaxiwayOverlay;
                mrkr = withBlock.Markers.Where(m => m.Tag.Equals(aTaxiPoint)).FirstOrDefault();
            }
            if (mrkr != null)
                this.GMapRemoveMarkerFromOverlay(mTaxiwayOverlay, mrkr);
            this.GMapAddMarkerToOverlay(mTaxiwayOverlay, tMarker);
        }

        /// <summary>
        /// Restores red for a runway-type path and green otherwise; nothing happens if no route
        /// carries the path.
        /// </summary>
        public void ClearTaxiPathHighlight(TaxiPath aTaxiPath)
        {
            GMapRoute RteMarker;
            {
                var withBlock = this.mTaxiwayOverlay;
                RteMarker = withBlock.Routes.Where(m1 => m1.Tag.Equals(aTaxiPath)).FirstOrDefault();
            }
            if (RteMarker != null && !ReferenceEquals(SelectedTaxiPath, RteMarker))
            {
                if (aTaxiPath.type == (int)P2AEnums.TaxiPathType.Runway)
                {
                    Pen tPen = ((Pen)Pens.Red.Clone());
                    tPen.Width = 3;
                    RteMarker.Stroke = tPen;
                }
                else
                {
                    Pen tPen2 = ((Pen)Pens.Green.Clone());
                    tPen2.Width = 3;
                    RteMarker.Stroke = tPen2;
                }
            }
        }

        /// <summary>
        /// Makes the point the selection: moves bsTaxiPoints to it, swaps its marker for a yellow
        /// dot, records it in HighlightedTaxiPts so redraws keep it yellow, then raises
        /// SelectedTaxiPointChanged. Selecting the point that is already selected does nothing.
        /// </summary>
        public void SelectTaxiPt(TaxiPoint aTaxiPoint)
        {
            if (SelectedTaxiPt != aTaxiPoint)
            {
                SelectedTaxiPt = aTaxiPoint;
                bsTaxiPoints.Position = bsTaxiPoints.IndexOf(aTaxiPoint);
                // Select marker
                GMarkerGoogle tMarker = new GMarkerGoogle(aTaxiPoint.Position.GMapPos, GMarkerGoogleType.yellow_dot) { ToolTipText = aTaxiPoint.Id.ToString() };
                tMarker.Tag = aTaxiPoint;
                GMapMarker mrkr;
                {
                    var withBlock = this.mTaxiwayOverlay;
                    mrkr = withBlock.Markers.Where(m => m.Tag.Equals(aTaxiPoint)).FirstOrDefault();
                }
                if (mrkr != null)
                    this.GMapRemoveMarkerFromOverlay(mTaxiwayOverlay, mrkr);
                if (!HighlightedTaxiPts.Contains(aTaxiPoint))
                    HighlightedTaxiPts.Add(aTaxiPoint);
                this.GMapAddMarkerToOverlay(mTaxiwayOverlay, tMarker);
                OnSelectedTaxiPointChanged(aTaxiPoint);
            }
        }

        /// <summary>
        /// Moves bsTaxiPaths to the path, which also points bsTaxiPoints at that path's points,
        /// strokes its route yellow and raises SelectedTaxiPathChanged. Selecting the path that is
        /// already selected does nothing.
        /// </summary>
        public void SelectTaxiPath(TaxiPath aTaxiPath)
        {
            if (SelectedTaxiPath != aTaxiPath)
            {
                SelectedTaxiPath = aTaxiPath;
                bsTaxiPaths.Position = bsTaxiPaths.IndexOf(aTaxiPath);
                // Select marker
                GMapRoute RteMarker;
                {
                    var withBlock = this.mTaxiwayOverlay;
                    RteMarker = withBlock.Routes.Where(r => r.Tag.Equals(aTaxiPath)).FirstOrDefault();
                }
                if (RteMarker != null)
                {
                    Pen tPen = ((Pen)Pens.Yellow.Clone());
                    tPen.Width = 3;
                    RteMarker.Stroke = tPen;
                }
                OnSelectedTaxiPathChanged(aTaxiPath);
            }
        }

        /// <summary>
        /// Adds the path to HighlightedTaxiPaths and strokes its route orange;
        /// ClearTaxiwayHighlight undoes both.
        /// </summary>
        public void HighlightTaxiPath(TaxiPath aTaxiPath)
        {
            HighlightedTaxiPaths.Add(aTaxiPath);
            GMapRoute RteMarker;
            {
                var withBlock = this.mTaxiwayOverlay;
                RteMarker = withBlock.Routes.Where(r => r.Tag.Equals(aTaxiPath)).FirstOrDefault();
            }
            if (RteMarker != null)
            {
                Pen tPen = ((Pen)Pens.Orange.Clone());
                tPen.Width = 3;
                RteMarker.Stroke = tPen;
            }
        }

        /// <summary>
        /// Highlights every other route whose path has the selected path's name; e.g. selecting one
        /// segment of taxiway B turns the other B segments orange while the selected one stays
        /// yellow. Each route Tag on the taxiway overlay is cast to TaxiPath, so only path-tagged
        /// routes may live there.
        /// </summary>
        public void HighlightTaxiway()
        {
            if (SelectedTaxiPath is not null)
            {
                var lstTaxiPaths = mTaxiwayOverlay.Routes.Where(r => ((TaxiPath)r.Tag).Name == SelectedTaxiPath.Name).Select(r => r.Tag).ToList();
                foreach (var aTaxiPath in lstTaxiPaths)
                {
                    if (!aTaxiPath.Equals(SelectedTaxiPath))
                    {
                        HighlightTaxiPath((TaxiPath)aTaxiPath);
                    }
                }
                this.GMapRefresh();
            }
        }
        /// <summary>
        /// Restores red or green for each highlighted route, forgets them all and repaints.
        /// </summary>
        public void ClearTaxiwayHighlight()
        {
            foreach (TaxiPath aTaxiPath in HighlightedTaxiPaths)
            {
                ClearTaxiPathHighlight(aTaxiPath);
            }
            HighlightedTaxiPaths.Clear();
            this.GMapRefresh();
        }

        /// <summary>
        /// Swaps the marker for a new yellow one with the same tooltip and Tag; the old instance
        /// leaves the overlay, so callers should keep the returned marker. HighlightedTaxiPts is
        /// not updated here.
        /// </summary>
        public GMarkerGoogle HighlightTaxiPointMarker(GMarkerGoogle item)
        {
            GMarkerGoogle NewMarker = new GMarkerGoogle(item.Position, GMarkerGoogleType.yellow_dot) { ToolTipText = item.ToolTipText };
            NewMarker.Tag = item.Tag;
            var aMarker = NewMarker;
            this.GMapRemoveMarkerFromOverlay(mTaxiwayOverlay, item);
            this.GMapAddMarkerToOverlay(mTaxiwayOverlay, aMarker);
            return aMarker;
        }

        /// <summary>
        /// Finds the point's marker with Tag.Equals and highlights it; returns null when none is on
        /// the overlay.
        /// </summary>
        public GMarkerGoogle HighlightTaxiPointMarker(TaxiPoint aTaxiPoint)
        {
            GMapMarker TxMarker;
            {
                var withBlock = this.mTaxiwayOverlay;
                TxMarker = withBlock.Markers.Where(m => m.Tag.Equals(aTaxiPoint)).FirstOrDefault();
            }
            if (TxMarker != null)
                return HighlightTaxiPointMarker((GMarkerGoogle)TxMarker);
            return null;
        }

        /// <summary>
        /// Swaps a gate marker for a pink copy with the same tooltip and Tag and returns the new
        /// one.
        /// </summary>
        public GMarkerGoogle HighlightGateMarker(GMarkerGoogle item)
        {
            GMarkerGoogle aMarker = new GMarkerGoogle(item.Position, GMarkerGoogleType.pink_dot) { ToolTipText = item.ToolTipText };
            aMarker.Tag = item.Tag;
            this.GMapRemoveMarkerFromOverlay(mGateOverlay, item);
            this.GMapAddMarkerToOverlay(mGateOverlay, aMarker);
            return aMarker;
        }

        /// <summary>
        /// Finds the gate's marker by reference and highlights it; returns null when none is found.
        /// </summary>
        public GMarkerGoogle HighlightGateMarker(Gate aGate)
        {
            GMapMarker TxMarker;
            {
                var withBlock = this.mGateOverlay;
                TxMarker = withBlock.Markers.Where(m => ReferenceEquals(m.Tag, aGate)).FirstOrDefault();
            }
            if (TxMarker != null)
                return HighlightGateMarker((GMarkerGoogle)TxMarker);
            return null;
        }

        /// <summary>
        /// Moves bsGates to the marker's gate first and continues only when the source then has a
        /// current position. The marker is replaced by a blue copy, the gate becomes SelectedGate
        /// and SelectedGateChanged is raised; otherwise null is returned.
        /// </summary>
        public GMarkerGoogle SelectGateMarker(GMarkerGoogle item)
        {
            this.bsGates.Position = this.bsGates.IndexOf(item.Tag);
            if (bsGates.Position > -1)
            {
                GMarkerGoogle aMarker = new GMarkerGoogle(item.Position, GMarkerGoogleType.blue_dot) { ToolTipText = item.ToolTipText };
                aMarker.Tag = item.Tag;
                this.GMapRemoveMarkerFromOverlay(mGateOverlay, item);
                this.GMapAddMarkerToOverlay(mGateOverlay, aMarker);
                this.SelectedGate = (Gate)item.Tag;
                OnSelectedGateChanged(SelectedGate);
                return aMarker;
            }
            else
                return null;
        }

        /// <summary>
        /// Finds the gate's marker by reference and selects it, or returns null.
        /// </summary>
        public GMarkerGoogle SelectGateMarker(Gate aGate)
        {
            GMapMarker TxMarker;
            {
                var withBlock = this.mGateOverlay;
                TxMarker = withBlock.Markers.Where(m => ReferenceEquals(m.Tag, aGate)).FirstOrDefault();
            }
            if (TxMarker != null)
                return SelectGateMarker((GMarkerGoogle)TxMarker);
            return null;
        }

        /// <summary>
        /// Adds one gate marker of the given type, tagged with the gate so clicks and lookups find
        /// it.
        /// </summary>
        public GMarkerGoogle DisplayGate(Gate Gte, GMarkerGoogleType MarkerType)
        {
            GMarkerGoogle mrkr = new GMarkerGoogle(Gte.Position.GMapPos, MarkerType);
            mrkr.ToolTipText = Gte.GateName;
            mrkr.Tag = Gte;
            this.GMapAddMarkerToOverlay(mGateOverlay, mrkr);
            return mrkr;
        }

        /// <summary>
        /// AddGate redraws all gates, so the new gate's marker already exists when SelectGateMarker
        /// looks it up by reference.
        /// </summary>
        private void tsmiAddGate_Click(object sender, EventArgs e)
        {
            GeoPoint NewPtPos = new GeoPoint() { GMapPos = this._MousePosition };
            var aGate = AddGate(NewPtPos);
            this.bsGates.Position = this.bsGates.IndexOf(aGate);
            SelectGateMarker(aGate);
        }

        /// <summary>
        /// New gates start as "NewGate" of type Ramp_GA at the given position, and are added to the
        /// bound list, the airport and the map.
        /// </summary>
        private Gate AddGate(GeoPoint NewPtPos)
        {
            Gate aGate = new Gate() { GateName = "NewGate", Position = NewPtPos, Type = P2ADataLinq.P2AEnums.ParkingAreaType.Ramp_GA };

            bsGates.Add(aGate);

            aGate.AirportId = CurAirport.Id;
            if (!CurAirport._Gates.Contains(aGate))   // bsGates may hold this very list
                CurAirport._Gates.Add(aGate);

            // Commits any pending edit on the gate source before the redraw.
            this.bsGates.EndEdit();

            // Hide then Show redraws every gate so the new marker appears without duplicating the
            // old ones.
            this.HideAllGates();
            this.ShowAllGates();
            
            return aGate;
        }
        /// <summary>
        /// Removes the hovered gate from the bound list and from the airport's gates collection and
        /// redraws; nothing is deleted from the database. A Tag that is not a Gate makes the cast
        /// throw, and the error is traced.
        /// </summary>
        private void DeleteGateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_EnteredMarker != null)
            {
                Gate? entGate;
                try
                {
                    entGate = (Gate?)_EnteredMarker.Tag;
                    if (entGate != null)
                    {
                        this.bsGates.Remove(entGate);
                        CurAirport.gates.Remove(entGate);
                    }
                    this.bsGates.EndEdit();

                    HideAllGates();
                    ShowAllGates();
                }

                catch (Exception ex)
                {
                    Trace.WriteLine("Error in DeleteGateToolStripMenuItem: " + ex.ToString());
                    Trace.WriteLine(ex.ToString());
                }
            }
        }

        private void btnAddTaxiway_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Searches on CurAirport from CurAcftPosition to the runway and draws the result. Returns
        /// false silently without a start position, shows a topmost message and returns false
        /// without a runway, and returns false when no route is found.
        /// </summary>
        public bool FindAndDisplayRoute(P2ADataLinq.DataModel.Airport Apt, P2ADataLinq.DataModel.Runway Rwy, bool allowRunwayUsage)
        {
            // See if we have a valid starting position.  Current position can be manually set or dynamically
            // set in an autono-taxi.
            if (CurAcftPosition is null || CurAcftPosition.IsEmpty)
                return false;


            if (Rwy == null)
            {
                Interaction.MsgBox("You must specify a Runway to taxi to by setting the Active Runway.", MsgBoxStyle.MsgBoxSetForeground | MsgBoxTopMost, "Route Error");
                return false;
            }

            List<TaxiPath> Route;

            Route = CurAirport.FindTaxiRoute(Rwy, CurAcftPosition, allowRunwayUsage);

            if(Route != null)
            {
                DisplayTaxiRoute(Route);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Searches first without runway paths and then again allowing them, so a route that uses
        /// taxi paths alone wins whenever one exists. Missing or empty start or end positions
        /// return false without searching.
        /// </summary>
        public bool FindAndDisplayRoute(P2ADataLinq.DataModel.Airport Apt, GeoPoint toPosition, bool allowRunwayUsage)
        {
            // See if we have a valid starting position.  Current position can be manually set or dynamically
            // set in an autono-taxi.
            if (CurAcftPosition is null || CurAcftPosition.IsEmpty || toPosition == null || toPosition.IsEmpty)
                return false;

            List<TaxiPath> Route;

            Route = CurAirport.FindTaxiRoute(toPosition, CurAcftPosition, false);

            // If we can't find a route using the taxi paths alone, try again allowing runway paths

            if (Route == null)
                Route = CurAirport.FindTaxiRoute(toPosition, CurAcftPosition, true);
            if (Route != null)
            {
                DisplayTaxiRoute(Route);
                return true;
            }
            return false;
        }
       
        #endregion

        #region designer

        /// <summary>
        /// Builds the four context menus in designer style. Layout is suspended on each menu and on
        /// the control while items are added and resumed at the end. Items whose text is only
        /// dashes act as visual separators and have no handlers.
        /// </summary>
        private void InitComponent()
        {
            components = new System.ComponentModel.Container();
            cmTaxiPt = new ContextMenuStrip(components);
            tsmiDeleteTaxiPoint = new ToolStripMenuItem();
            SetTypeToolStripMenuItem = new ToolStripMenuItem();
            tsmiHoldShortPtType = new ToolStripMenuItem();
            tsmiILSHoldShortPtType = new ToolStripMenuItem();
            tsmiNormalPtType = new ToolStripMenuItem();
            tsmiParkingPtType = new ToolStripMenuItem();
            ToolStripMenuItem3 = new ToolStripMenuItem();
            AddTaxiPathToolStripMenuItem1 = new ToolStripMenuItem();
            tsmiAddPathFirstTaxiPt = new ToolStripMenuItem();
            tsmiAddTaxiPathSecondTaxiPt = new ToolStripMenuItem();
            cmTaxiPath = new ContextMenuStrip(components);
            tsmiDeleteTaxiPath = new ToolStripMenuItem();
            ToolStripMenuItem6 = new ToolStripMenuItem();
            tsmiAddNewTaxiPoint = new ToolStripMenuItem();
            tsmiRenamePath = new ToolStripMenuItem();
            tsmiSetTaxiPathTypeToParking = new ToolStripMenuItem();
            tsmiSetPathTypeToTaxi = new ToolStripMenuItem();
            tsmiSetPathTypeToRunway = new ToolStripMenuItem();
            ParkingToolStripMenuItem = new ToolStripMenuItem();
            cmMap = new ContextMenuStrip(components);
            MoveAircraftToHereToolStripMenuItem = new ToolStripMenuItem();
            SetActiveRunwayToolStripMenuItem = new ToolStripMenuItem();
            SetTaxiToPosition_ToolStripMenuItem = new ToolStripMenuItem();
            ToolStripMenuItem2 = new ToolStripMenuItem();
            AddTaxiPathToolStripMenuItem = new ToolStripMenuItem();
            AddTaxiPath_SelectFirstPoint = new ToolStripMenuItem();
            AddTaxiPath_SelectSecondPoint = new ToolStripMenuItem();
            ToolStripMenuItem4 = new ToolStripMenuItem();
            tsmiAddGate = new ToolStripMenuItem();
            ToolStripMenuItem7 = new ToolStripMenuItem();
            tsmiRouteToRwyPosition = new ToolStripMenuItem();
            tsmiRouteToGate = new ToolStripMenuItem();
            cmGate = new ContextMenuStrip(components);
            tsmiDeleteGate = new ToolStripMenuItem();
            cmTaxiPt.SuspendLayout();
            cmTaxiPath.SuspendLayout();
            cmMap.SuspendLayout();
            cmGate.SuspendLayout();
            SuspendLayout();

            // cmTaxiPt
            cmTaxiPt.BackColor = Color.CadetBlue;
            // Taxi point menu: Delete, a Set Type submenu with four point types, a separator item,
            // and Add Taxi Path with first and second point entries.
            cmTaxiPt.Items.AddRange(new ToolStripItem[] { tsmiDeleteTaxiPoint, SetTypeToolStripMenuItem, ToolStripMenuItem3, AddTaxiPathToolStripMenuItem1 });
            cmTaxiPt.Name = "cmTaxiPt";
            cmTaxiPt.Size = new Size(147, 114);

            // tsmiDeleteTaxiPoint
            tsmiDeleteTaxiPoint.Name = "tsmiDeleteTaxiPoint";
            tsmiDeleteTaxiPoint.Size = new Size(180, 22);
            tsmiDeleteTaxiPoint.Text = "Delete";

            // SetTypeToolStripMenuItem
            SetTypeToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { tsmiHoldShortPtType, tsmiILSHoldShortPtType, tsmiNormalPtType, tsmiParkingPtType });
            SetTypeToolStripMenuItem.Name = "SetTypeToolStripMenuItem";
            SetTypeToolStripMenuItem.Size = new Size(180, 22);
            SetTypeToolStripMenuItem.Text = "Set Type";

            // tsmiHoldShortPtType
            tsmiHoldShortPtType.Name = "tsmiHoldShortPtType";
            tsmiHoldShortPtType.Size = new Size(153, 22);
            tsmiHoldShortPtType.Text = "Hold_Short";

            // tsmiILSHoldShortPtType
            tsmiILSHoldShortPtType.Name = "tsmiILSHoldShortPtType";
            tsmiILSHoldShortPtType.Size = new Size(153, 22);
            tsmiILSHoldShortPtType.Text = "ILS_Hold_Short";

            // tsmiNormalPtType
            tsmiNormalPtType.Name = "tsmiNormalPtType";
            tsmiNormalPtType.Size = new Size(153, 22);
            tsmiNormalPtType.Text = "Normal";

            // tsmiParkingPtType
            tsmiParkingPtType.Name = "tsmiParkingPtType";
            tsmiParkingPtType.Size = new Size(153, 22);
            tsmiParkingPtType.Text = "Parking";

            // ToolStripMenuItem3
            ToolStripMenuItem3.Name = "ToolStripMenuItem3";
            ToolStripMenuItem3.Size = new Size(180, 22);
            ToolStripMenuItem3.Text = "------";

            // AddTaxiPathToolStripMenuItem1
            AddTaxiPathToolStripMenuItem1.DropDownItems.AddRange(new ToolStripItem[] { tsmiAddPathFirstTaxiPt, tsmiAddTaxiPathSecondTaxiPt });
            AddTaxiPathToolStripMenuItem1.Name = "AddTaxiPathToolStripMenuItem1";
            AddTaxiPathToolStripMenuItem1.Size = new Size(180, 22);
            AddTaxiPathToolStripMenuItem1.Text = "Add Taxi Path";


            // tsmiAddPathFirstTaxiPt
            tsmiAddPathFirstTaxiPt.Name = "tsmiAddPathFirstTaxiPt";
            tsmiAddPathFirstTaxiPt.Size = new Size(150, 22);
            tsmiAddPathFirstTaxiPt.Text = "First Taxi Pt";

            // tsmiAddTaxiPathSecondTaxiPt
            tsmiAddTaxiPathSecondTaxiPt.Name = "tsmiAddTaxiPathSecondTaxiPt";
            tsmiAddTaxiPathSecondTaxiPt.Size = new Size(150, 22);
            tsmiAddTaxiPathSecondTaxiPt.Text = "Second Taxi Pt";

            // cmTaxiPath
            cmTaxiPath.BackColor = Color.FromArgb(192, 255, 192);
            // Taxi path menu: Delete, a separator, Add New Taxi Point, Rename Path and a Set Type
            // submenu with Taxi, Runway and Parking. The submenu's parent item also has a Click
            // handler, which sets the type to Parking.
            cmTaxiPath.Items.AddRange(new ToolStripItem[] { tsmiDeleteTaxiPath, ToolStripMenuItem6, tsmiAddNewTaxiPoint, tsmiRenamePath, tsmiSetTaxiPathTypeToParking });
            cmTaxiPath.Name = "cmTaxiPath";
            cmTaxiPath.Size = new Size(178, 114);

            // tsmiDeleteTaxiPath
            tsmiDeleteTaxiPath.Name = "tsmiDeleteTaxiPath";
            tsmiDeleteTaxiPath.Size = new Size(180, 22);
            tsmiDeleteTaxiPath.Text = "Delete";

            // ToolStripMenuItem6
            ToolStripMenuItem6.Name = "ToolStripMenuItem6";
            ToolStripMenuItem6.Size = new Size(180, 22);
            ToolStripMenuItem6.Text = "--------";

            // tsmiAddNewTaxiPoint
            tsmiAddNewTaxiPoint.Name = "tsmiAddNewTaxiPoint";
            tsmiAddNewTaxiPoint.Size = new Size(180, 22);
            tsmiAddNewTaxiPoint.Text = "Add New Taxi Point";

            // tsmiRenamePath
            tsmiRenamePath.Name = "tsmiRenamePath";
            tsmiRenamePath.Size = new Size(180, 22);
            tsmiRenamePath.Text = "Rename Path";

            // tsmiSetTaxiPathTypeToParking
            tsmiSetTaxiPathTypeToParking.DropDownItems.AddRange(new ToolStripItem[] { tsmiSetPathTypeToTaxi, tsmiSetPathTypeToRunway, ParkingToolStripMenuItem });
            tsmiSetTaxiPathTypeToParking.Name = "tsmiSetTaxiPathTypeToParking";
            tsmiSetTaxiPathTypeToParking.Size = new Size(180, 22);
            tsmiSetTaxiPathTypeToParking.Text = "Set Type";

            // tsmiSetPathTypeToTaxi
            tsmiSetPathTypeToTaxi.Name = "tsmiSetPathTypeToTaxi";
            tsmiSetPathTypeToTaxi.Size = new Size(116, 22);
            tsmiSetPathTypeToTaxi.Text = "Taxi";

            // tsmiSetPathTypeToRunway
            tsmiSetPathTypeToRunway.Name = "tsmiSetPathTypeToRunway";
            tsmiSetPathTypeToRunway.Size = new Size(116, 22);
            tsmiSetPathTypeToRunway.Text = "Runway";

            // ParkingToolStripMenuItem
            ParkingToolStripMenuItem.Name = "ParkingToolStripMenuItem";
            ParkingToolStripMenuItem.Size = new Size(116, 22);
            ParkingToolStripMenuItem.Text = "Parking";

            // cmMap
            cmMap.ImageScalingSize = new Size(20, 20);
            // Map menu: aircraft move, active runway, taxi-to position, path creation, gate
            // creation and the two route searches, split by separator items.
            cmMap.Items.AddRange(new ToolStripItem[] { MoveAircraftToHereToolStripMenuItem, SetActiveRunwayToolStripMenuItem, SetTaxiToPosition_ToolStripMenuItem, ToolStripMenuItem2, AddTaxiPathToolStripMenuItem, ToolStripMenuItem4, tsmiAddGate, ToolStripMenuItem7, tsmiRouteToRwyPosition, tsmiRouteToGate });
            cmMap.Name = "cmMap";
            cmMap.Size = new Size(193, 246);

            // MoveAircraftToHereToolStripMenuItem
            MoveAircraftToHereToolStripMenuItem.Name = "MoveAircraftToHereToolStripMenuItem";
            MoveAircraftToHereToolStripMenuItem.Size = new Size(192, 22);
            MoveAircraftToHereToolStripMenuItem.Text = "Move Aircraft to Here";

            // SetActiveRunwayToolStripMenuItem
            SetActiveRunwayToolStripMenuItem.Name = "SetActiveRunwayToolStripMenuItem";
            SetActiveRunwayToolStripMenuItem.Size = new Size(192, 22);
            SetActiveRunwayToolStripMenuItem.Text = "Set Active Runway";

            // SetTaxiToPosition_ToolStripMenuItem
            SetTaxiToPosition_ToolStripMenuItem.Name = "SetTaxiToPosition_ToolStripMenuItem";
            SetTaxiToPosition_ToolStripMenuItem.Size = new Size(192, 22);
            SetTaxiToPosition_ToolStripMenuItem.Text = "Set TaxiTo Position";

            // ToolStripMenuItem2
            ToolStripMenuItem2.Name = "ToolStripMenuItem2";
            ToolStripMenuItem2.Size = new Size(192, 22);
            ToolStripMenuItem2.Text = "--";

            // AddTaxiPathToolStripMenuItem
            AddTaxiPathToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { AddTaxiPath_SelectFirstPoint, AddTaxiPath_SelectSecondPoint });
            AddTaxiPathToolStripMenuItem.Name = "AddTaxiPathToolStripMenuItem";
            AddTaxiPathToolStripMenuItem.Size = new Size(192, 22);
            AddTaxiPathToolStripMenuItem.Text = "Add Taxi Path";

            // AddTaxiPath_SelectFirstPoint
            AddTaxiPath_SelectFirstPoint.Name = "AddTaxiPath_SelectFirstPoint";
            AddTaxiPath_SelectFirstPoint.Size = new Size(167, 22);
            AddTaxiPath_SelectFirstPoint.Text = "First Taxi Point";

            // AddTaxiPath_SelectSecondPoint
            AddTaxiPath_SelectSecondPoint.Name = "AddTaxiPath_SelectSecondPoint";
            AddTaxiPath_SelectSecondPoint.Size = new Size(167, 22);
            AddTaxiPath_SelectSecondPoint.Text = "Second Taxi Point";

            // ToolStripMenuItem4
            ToolStripMenuItem4.Name = "ToolStripMenuItem4";
            ToolStripMenuItem4.Size = new Size(192, 22);
            ToolStripMenuItem4.Text = "---";

            // AddGateToolStripMenuItem
            tsmiAddGate.Name = "AddGateToolStripMenuItem";
            tsmiAddGate.Size = new Size(192, 22);
            tsmiAddGate.Text = "Add Gate";

            // ToolStripMenuItem7
            ToolStripMenuItem7.Name = "ToolStripMenuItem7";
            ToolStripMenuItem7.Size = new Size(192, 22);
            ToolStripMenuItem7.Text = "---";

            // tsmiRouteToRwyPosition
            tsmiRouteToRwyPosition.Name = "tsmiRouteToRwyPosition";
            tsmiRouteToRwyPosition.Size = new Size(192, 22);
            tsmiRouteToRwyPosition.Text = "Route to Rwy/Position";

            // tsmiRouteToGate
            tsmiRouteToGate.Name = "tsmiRouteToGate";
            tsmiRouteToGate.Size = new Size(192, 22);
            tsmiRouteToGate.Text = "Route to Gate";

            // cmGate
            cmGate.Items.AddRange(new ToolStripItem[] { tsmiDeleteGate });
            cmGate.Name = "cmGate";
            cmGate.Size = new Size(135, 26);

            // tsmiDeleteGate
            tsmiDeleteGate.Name = "tsmiDeleteGate";
            tsmiDeleteGate.Size = new Size(180, 22);
            tsmiDeleteGate.Text = "Delete Gate";

            // MapControl
            Name = "MapControl";
            cmTaxiPt.ResumeLayout(false);
            cmTaxiPath.ResumeLayout(false);
            cmMap.ResumeLayout(false);
            cmGate.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion

        #region Click event Handlers

        /// <summary>
        /// Runs the runway route search; the handler needs an active runway to have been set.
        /// </summary>
        private void tsmiRouteToRwyPosition_Click(object sender, EventArgs e)
        {
            DisplayRouteToRunway();
        }

        /// <summary>
        /// Runs the gate route search; the handler needs a gate to have been selected.
        /// </summary>
        private void tsmiRouteToGate_Click(object sender, EventArgs e)
        {
            DisplayRouteToGate();
        }

        /// <summary>
        /// Removes the hovered gate from the bound list, the airport and the base database, then
        /// redraws all gates. A Tag that is not a Gate makes the cast throw before anything is
        /// removed, and the error is traced.
        /// </summary>
        private void tsmiDeleteGate_Click(object sender, EventArgs e)
        {
            if (_EnteredMarker != null)
            {
                Gate? entGate;
                try
                {
                    entGate = (Gate?)_EnteredMarker.Tag;
                    if (entGate != null)
                    {
                        this.bsGates.Remove(entGate);
                        CurAirport._Gates.Remove(entGate);
                        DataMgr.DeleteGateFromBaseDB(entGate);
                    }
                    this.bsGates.EndEdit();

                    HideAllGates();
                    ShowAllGates();
                }

                catch (Exception ex)
                {
                    Trace.WriteLine("Error in DeleteGate: " + ex.ToString());
                    Trace.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Deletes the hovered point and each path that touches it: paths are removed from
        /// bsTaxiPaths, the point from bsTaxiPoints and the airport, then the point is deleted from
        /// the database and the taxiways redrawn. Errors are traced.
        /// </summary>
        private void tsmiDeleteTaxiPoint_Click(object sender, EventArgs e)
        {
            if (_EnteredMarker != null)
            {
                TaxiPoint? tPt;
                try
                {
                    tPt = (TaxiPoint?)_EnteredMarker.Tag;
                    if (tPt == null)
                        return;
                    // Null entries are pruned first so the Id comparisons below never read through
                    // a null path.
                    tPt.TaxiPaths.RemoveAll(x => x == null);
                    foreach (var pth in tPt.TaxiPaths)
                        bsTaxiPaths.RemoveItem<TaxiPath>(x => x.Id == pth.Id);
                    bsTaxiPoints.RemoveItem<TaxiPoint>(x => x.Id == tPt.Id);
                    CurAirport.TaxiPts.RemoveAll(x => x.Id == tPt.Id);
                    // The selection is compared by Id, so a deleted point that was selected does
                    // not stay selected.
                    if (SelectedTaxiPt != null && ((tPt.Id == SelectedTaxiPt.Id)))
                        SelectedTaxiPt = null;

                    bsTaxiPoints.EndEdit();
                    bsTaxiPaths.EndEdit();
                    DataMgr.DeleteTaxiPointFromDB(tPt);

                    // Drag and hover state is reset so a following drag or menu action cannot
                    // target the deleted point's marker.
                    _EnteredMarker = null;
                    _MarkerSelected = false;
                    _MarkerMoving = false;

                    // Shows the wait cursor while the whole taxiway layer is rebuilt.
                    Cursor = Cursors.WaitCursor;
                    HideAllTaxiways();
                    ShowAllTaxiways();
                    Cursor = Cursors.Default;
                }

                catch (Exception ex)
                {
                    Trace.WriteLine("Error in DeleteTaxiPointToolStripMenuItem: " + ex.ToString());
                    Trace.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Commits pending point edits, makes the hovered point the selection and reports
        /// Hold_Short as SelectedTaxiPointType. The point's type is not set here, and the
        /// assignment to SelectedTaxiPt bypasses SelectTaxiPt, so no marker change or selection
        /// event happens.
        /// </summary>
        private void tsmiHoldShortPtType_Click(object sender, EventArgs e)
        {
            if (_EnteredMarker != null && _EnteredMarker.Tag is TaxiPoint)
            {
                bsTaxiPoints.EndEdit();
                SelectedTaxiPt = (TaxiPoint?)_EnteredMarker.Tag;
                if (SelectedTaxiPt != null)
                {
                    RaisePropertyChanged("SelectedTaxiPointType", P2AEnums.TaxiPointType.Hold_Short);
                    this.GMapRefresh();
                }
            }
        }

        /// <summary>
        /// As the Hold_Short item, reporting ILS_Hold_Short.
        /// </summary>
        private void tsmiILSHoldShortPtType_Click(object sender, EventArgs e)
        {
            if (_EnteredMarker != null && _EnteredMarker.Tag is TaxiPoint)
            {
                bsTaxiPoints.EndEdit();
                SelectedTaxiPt = (TaxiPoint?)_EnteredMarker.Tag;
                if (SelectedTaxiPt != null)
                {
                    RaisePropertyChanged("SelectedTaxiPointType", P2AEnums.TaxiPointType.ILS_Hold_Short);
                    this.GMapRefresh();
                }
            }
        }

        /// <summary>
        /// As the Hold_Short item, reporting Normal.
        /// </summary>
        private void tsmiNormalPtType_Click(object sender, EventArgs e)
        {
            if (_EnteredMarker != null && _EnteredMarker.Tag is TaxiPoint)
            {
                bsTaxiPoints.EndEdit();
                SelectedTaxiPt = (TaxiPoint?)_EnteredMarker.Tag;
                if (SelectedTaxiPt != null)
                {
                    RaisePropertyChanged("SelectedTaxiPointType", P2AEnums.TaxiPointType.Normal);
                    this.GMapRefresh();
                }
            }
        }

        /// <summary>
        /// As the Hold_Short item, reporting Parking.
        /// </summary>
        private void tsmiParkingPtType_Click(object sender, EventArgs e)
        {
            if (_EnteredMarker != null && _EnteredMarker.Tag is TaxiPoint)
            {
                bsTaxiPoints.EndEdit();
                SelectedTaxiPt = (TaxiPoint?)_EnteredMarker.Tag;
                if (SelectedTaxiPt != null)
                {
                    RaisePropertyChanged("SelectedTaxiPointType", P2AEnums.TaxiPointType.Parking);
                    this.GMapRefresh();
                }
            }
        }

        /// <summary>
        /// First step of building a path from the taxi point menu. _NewTaxiPath is started with
        /// bsTaxiPaths.AddNew, takes name, surface, type, weight limit and width from one of the
        /// point's paths, and is linked with the point in both directions.
        /// </summary>
        private void tsmiAddPathFirstTaxiPt_Click(object sender, EventArgs e)
        {
            _MarkerSelected = false;
            if (_EnteredMarker != null && _EnteredMarker.Tag is TaxiPoint)
            {
                TaxiPoint Pt = (TaxiPoint?)_EnteredMarker.Tag;
                // A path with a non-empty name is preferred, so the new segment inherits a taxiway
                // name when one exists.
                TaxiPath Pth = (Pt.TaxiPaths.Where(p => p.Name.Length > 0).FirstOrDefault() ?? Pt.TaxiPaths[0]);
                SelectedTaxiPath = Pth;
                bsTaxiPaths.Position = bsTaxiPaths.IndexOf(Pth);
                _NewTaxiPath = (TaxiPath?)bsTaxiPaths.AddNew();
                _NewTaxiPath.AirportId = CurAirport.Id;
                if (Pth is not null)
                {
                    _NewTaxiPath.Name = Pth.Name;
                    _NewTaxiPath.SurfaceTyp = Pth.SurfaceTyp;
                    _NewTaxiPath.PathType = Pth.PathType;
                    _NewTaxiPath.WeightLimit = Pth.WeightLimit;
                    _NewTaxiPath.Width = Pth.Width;
                }
                _NewTaxiPath.TaxiPoints.Add(Pt);
                Pt.TaxiPaths.Add(_NewTaxiPath);
                _EnteredMarker = null;
            }
            // Both menus switch so that only the second-point items are enabled.
            tsmiAddPathFirstTaxiPt.Enabled = false;
            tsmiAddTaxiPathSecondTaxiPt.Enabled = true;
            AddTaxiPath_SelectFirstPoint.Enabled = false;
            AddTaxiPath_SelectSecondPoint.Enabled = true;
        }

        /// <summary>
        /// Completes _NewTaxiPath with the hovered point as its second end, adds it to the airport,
        /// redraws, commits the edits and makes it current. The menu items reset only when a taxi
        /// point was hovered, so otherwise the second-point step stays armed.
        /// </summary>
        private void tsmiAddTaxiPathSecondTaxiPt_Click(object sender, EventArgs e)
        {
            _MarkerSelected = false;
            if (_EnteredMarker != null && _EnteredMarker.Tag is TaxiPoint)
            {
                TaxiPoint Pt = (TaxiPoint?)_EnteredMarker.Tag;
                _NewTaxiPath.TaxiPoints.Add(Pt);
                Pt.TaxiPaths.Add(_NewTaxiPath);
                tsmiAddPathFirstTaxiPt.Enabled = true;
                tsmiAddTaxiPathSecondTaxiPt.Enabled = false;
                AddTaxiPath_SelectFirstPoint.Enabled = true;
                AddTaxiPath_SelectSecondPoint.Enabled = false;
                CurAirport._TaxiPaths.Add(_NewTaxiPath);
                // AddNew has already put the path into bsTaxiPaths, so the redraw reads it even
                // before EndEdit commits it.
                HideAllTaxiways();
                ShowAllTaxiways();
                this.bsTaxiPaths.EndEdit();
                this.bsTaxiPoints.EndEdit();
                // Makes bound controls reread item values; false means the list's shape is
                // unchanged.
                this.bsTaxiPaths.ResetBindings(false);
                this.bsTaxiPaths.Position = this.bsTaxiPaths.IndexOf(_NewTaxiPath);
            }
        }

        /// <summary>
        /// Deletes the hovered path. Points belonging to fewer than two paths, meaning only this
        /// one, are removed from the bound list and the airport; points shared with other paths
        /// just lose their link to it. e.g. for path A to B where A also starts another path, B is
        /// deleted and A stays.
        /// </summary>
        private void tsmiDeleteTaxiPath_Click(object sender, EventArgs e)
        {
            if (_EnteredRoute != null)
            {
                TaxiPath? pth;
                try
                {
                    // Remove Path and all the connecting points
                    pth = (TaxiPath?)_EnteredRoute.Tag;
                    if (pth == null)
                        return;
                    for (var idx = pth.TaxiPoints.Count - 1; idx >= 0; idx--)
                    {
                        TaxiPoint Pt = pth.TaxiPoints[idx];
                        if (Pt.TaxiPaths.Count < 2)
                        {
                            bsTaxiPoints.Remove(Pt);
                            CurAirport.TaxiPts.Remove(Pt);
                        }
                        else
                            Pt.TaxiPaths.Remove(pth);
                    }
                    bsTaxiPaths.Remove(pth);
                    CurAirport._TaxiPaths.Remove(pth);
                    // The database delete follows the in-memory removal, and the edits are
                    // committed before the redraw.
                    DataMgr.DeleteTaxiPathFromDB(pth);
                    bsTaxiPoints.EndEdit();
                    bsTaxiPaths.EndEdit();
                    _EnteredRoute = null;
                    HideAllTaxiways();
                    ShowAllTaxiways();
                }

                catch (Exception ex)
                {
                    Trace.WriteLine("Error in DeletePathToolStripMenuItem: " + ex.ToString());
                    Trace.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Makes the hovered path selected and current, then splits it at the press position with a
        /// new Normal point.
        /// </summary>
        private void tsmiAddNewTaxiPoint_Click(object sender, EventArgs e)
        {
            if (_EnteredRoute != null)
            {
                SelectedTaxiPath = (TaxiPath?)_EnteredRoute.Tag;
                this.bsTaxiPaths.Position = this.bsTaxiPaths.IndexOf(this.SelectedTaxiPath);
                GeoPoint NewPtPos = new GeoPoint() { GMapPos = this._MousePosition };
                InsertPointIntoPath((TaxiPath?)_EnteredRoute.Tag, NewPtPos, P2AEnums.TaxiPointType.Normal);
            }
        }

        /// <summary>
        /// Asks for a new name; an empty answer, which is also what InputBox returns on Cancel,
        /// changes nothing. The name is upper-cased and written to the route too, so the hover tip
        /// shows it. Errors are swallowed.
        /// </summary>
        private void tsmiRenamePath_Click(object sender, EventArgs e)
        {
            if (_EnteredRoute != null)
            {
                try
                {
                    TaxiPath? pth = (TaxiPath?)_EnteredRoute.Tag;
                    if (pth == null)
                        return;
                    string NewName = Interaction.InputBox("Enter New Name", "Taxi Path Name");
                    if (NewName.Length > 0)
                    {
                        pth.Name = NewName.ToUpper();
                        _EnteredRoute.Name = pth.Name;

                        int mIndex = bsTaxiPaths.IndexOf(pth);
                        if (mIndex > -1)
                            bsTaxiPaths.Position = mIndex;
                        bsTaxiPaths.EndEdit();
                        bsTaxiPaths.ResetBindings(false);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Commits pending path edits, then writes Parking straight onto the hovered path; nothing
        /// is redrawn here, so the colour changes on the next taxiway redraw.
        /// </summary>
        private void tsmiSetTaxiPathTypeToParking_Click(object sender, EventArgs e)
        {
            if (_EnteredRoute != null)
            {
                if (_EnteredRoute.Tag is TaxiPath)
                {
                    this.bsTaxiPaths.EndEdit();
                    ((TaxiPath?)_EnteredRoute.Tag).type = (int)P2AEnums.TaxiPathType.Parking;
                }
            }
        }

        /// <summary>
        /// As the Parking item, writing the Taxi type.
        /// </summary>
        private void tsmiSetPathTypeToTaxi_Click(object sender, EventArgs e)
        {
            if (_EnteredRoute != null)
            {
                if (_EnteredRoute.Tag is TaxiPath)
                {
                    this.bsTaxiPaths.EndEdit();
                    ((TaxiPath?)_EnteredRoute.Tag).type = (int)P2AEnums.TaxiPathType.Taxi;
                }
            }
        }

        /// <summary>
        /// As the Parking item, writing the Runway type.
        /// </summary>
        private void tsmiSetPathTypeToRunway_Click(object sender, EventArgs e)
        {
            if (_EnteredRoute != null)
            {
                if (_EnteredRoute.Tag is TaxiPath)
                {
                    this.bsTaxiPaths.EndEdit();
                    ((TaxiPath?)_EnteredRoute.Tag).type = (int)P2AEnums.TaxiPathType.Runway;
                }
            }
        }
        /// <summary>
        /// As the submenu parent's handler, setting the Parking type.
        /// </summary>
        private void ParkingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_EnteredRoute != null)
            {
                if (_EnteredRoute.Tag is TaxiPath)
                {
                    this.bsTaxiPaths.EndEdit();
                    ((TaxiPath?)_EnteredRoute.Tag).type = (int)P2AEnums.TaxiPathType.Parking;
                }
            }
        }

        /// <summary>
        /// Removes everything on the found-route overlay and marks the route hidden.
        /// </summary>
        public void ClearTaxiRoute()
        {
            mTaxiRouteOverlay.Clear();
            TaxiRouteVisible = false;
        }
        /// <summary>
        /// Moves the aircraft to the press location with a random heading from 0 to 358, since the
        /// upper bound of Random.Next is excluded.
        /// </summary>
        private void MoveAircraftToHereToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CurAcftPosition.GMapPos = _MousePosition;
            mCurAcftHdg = mRandom.Next(0, 359);
            SetAcftPosition();
        }

        /// <summary>
        /// The first call builds the marker from mAirplane at the current position and heading and
        /// adds it; later calls move and rotate the same marker. The pixel position is recomputed
        /// in both cases so the marker draws at once in the right place.
        /// </summary>
        void SetAcftPosition()
        {
            if (mAirplaneMarker is null)
            {
                mAirplaneMarker = new GMapMarkerX(CurAcftPosition.GMapPos, mAirplane, 18, mCurAcftHdg);
                this.GMapAddMarkerToOverlay(mAirplaneOverlay, mAirplaneMarker);
                this.GMapAddOverlay(mAirplaneOverlay);
            }
            else
            {
                mAirplaneMarker.Position = CurAcftPosition.GMapPos;
                mAirplaneMarker.Bearing = mCurAcftHdg;
            }
            this.GMapUpdateMarkerLocalPosition(mAirplaneMarker);
        }

        /// <summary>
        /// Stores the press location as the destination; nothing is drawn until a route is
        /// requested.
        /// </summary>
        private void SetTaxiToPosition_ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GeoPoint NewPtPos = new GeoPoint(_MousePosition);
            tTaxiToPosition = NewPtPos;
        }

        /// <summary>
        /// Picks the runway nearest the click and drops any taxi-to position and drawn route, so
        /// the next search targets that runway.
        /// </summary>
        private void SetActiveRunwayToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GeoPoint NewPtPos = new GeoPoint(_MousePosition);
            ActiveRunway = CurAirport.GetNearestRunway(NewPtPos);
            tTaxiToPosition = null;
            ClearTaxiRoute();
        }

        private void AddPath_FirstTaxiPtToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _MarkerSelected = false;

            // We are adding a Taxipath. Three possibilities:
            // 1) The First TaxiPt is on an existing TaxiPoint marker.  In
            //    this case, get the existing marker position.
            // 2) The First TaxiPt is on an existing TaxiWay. In this case, we
            //    need to break the existing TaxiWay into two TaxiWays separated
            //    by a new TaxiPt.
            // 3) The First Taxipt isn't on any existing TaxiWay, so we need to make
            //    up a new position for it.

            TaxiPoint Pt;
            // The hovered marker's Tag is taken as a TaxiPoint, and the new path inherits
            // attributes from one of its paths as in the taxi point menu.
            if (_EnteredMarker != null)       // 1)
            {
                Pt = (TaxiPoint?)_EnteredMarker.Tag;
                TaxiPath Pth = (Pt.TaxiPaths.Where(p => p.Name.Length > 0).FirstOrDefault() ?? Pt.TaxiPaths[0]);
                _NewTaxiPath = (TaxiPath)bsTaxiPaths.AddNew();
                _NewTaxiPath.AirportId = CurAirport.Id;
                if (Pth is not null)
                {
                    _NewTaxiPath.Name = Pth.Name;
                    _NewTaxiPath.SurfaceTyp = Pth.SurfaceTyp;
                    _NewTaxiPath.PathType = Pth.PathType;
                    _NewTaxiPath.WeightLimit = Pth.WeightLimit;
                    _NewTaxiPath.Width = Pth.Width;
                }
                _NewTaxiPath.TaxiPoints.Add(Pt);
                Pt.TaxiPaths.Add(_NewTaxiPath);
                _EnteredMarker = null;
            }
            else if (_EnteredRoute != null)         // 2)
            {
                // Splits the hovered path at the click, so the new path starts at a point both
                // halves already share.
                GeoPoint NewPtPos = new GeoPoint() { GMapPos = this._MousePosition };
                // InsertPointIntoPath has already added the split point to the airport.
                Pt = InsertPointIntoPath((TaxiPath?)_EnteredRoute.Tag, NewPtPos, P2AEnums.TaxiPointType.Normal);
                Pt.AirportId = CurAirport.Id;
                TaxiPath RtePth = (TaxiPath?)_EnteredRoute.Tag;
                _NewTaxiPath = (TaxiPath)bsTaxiPaths.AddNew();
                _NewTaxiPath.Name = RtePth.Name;
                _NewTaxiPath.SurfaceTyp = RtePth.SurfaceTyp;
                _NewTaxiPath.PathType = RtePth.PathType;
                _NewTaxiPath.AirportId = CurAirport.Id;
                _NewTaxiPath.WeightLimit = RtePth.WeightLimit;
                _NewTaxiPath.Width = RtePth.Width;
                _NewTaxiPath.TaxiPoints.Add(Pt);
                Pt.TaxiPaths.Add(_NewTaxiPath);
                _EnteredRoute = null;
            }
            else              // 3) add a new start point
            {
                // Case 3 creates a standalone Normal point at the click and a path with defaults:
                // name "New Taxi Path", weight limit 500000, width 25, asphalt surface, Taxi type.
                Pt = (TaxiPoint)bsTaxiPoints.AddNew();
                Pt.AirportId = CurAirport.Id;
                Pt.Position = new GeoPoint(this._MousePosition.Lat, this._MousePosition.Lng);
                Pt.Reverse = false;
                Pt.PtType = P2AEnums.TaxiPointType.Normal;
                // Add the pt to the airport
                CurAirport.TaxiPts.Add(Pt);
                _NewTaxiPath = (TaxiPath)bsTaxiPaths.AddNew();
                _NewTaxiPath.Name = "New Taxi Path";
                _NewTaxiPath.WeightLimit = 500000;
                _NewTaxiPath.Width = 25;
                _NewTaxiPath.AirportId = CurAirport.Id;
                _NewTaxiPath.SurfaceTyp = P2AEnums.surfaceType.Asphalt;
                _NewTaxiPath.PathType = P2AEnums.TaxiPathType.Taxi;
                _NewTaxiPath.TaxiPoints.Add(Pt);
                Pt.TaxiPaths.Add(_NewTaxiPath);
            }
            // The menus now expect the second point.
            tsmiAddPathFirstTaxiPt.Enabled = false;
            tsmiAddTaxiPathSecondTaxiPt.Enabled = true;
            AddTaxiPath_SelectFirstPoint.Enabled = false;
            AddTaxiPath_SelectSecondPoint.Enabled = true;
        }

        /// <summary>
        /// Finishes the path started by the first-point step and returns at once when none is
        /// pending. The end point is the hovered marker, a split of the hovered route, or a new
        /// Normal point at the press location. The menus are then reset, the path attached to the
        /// airport, edits committed, taxiways redrawn and the path made current.
        /// </summary>
        private void AddPath_SecondTaxiPtToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _MarkerSelected = false;

            if (_NewTaxiPath == null)
                return;

            TaxiPoint Pt;

            if (_EnteredMarker != null)
            {
                Pt = (TaxiPoint?)_EnteredMarker.Tag;
                _NewTaxiPath.TaxiPoints.Add(Pt);
                Pt.TaxiPaths.Add(_NewTaxiPath);
            }
            else if (_EnteredRoute != null)
            {
                GeoPoint NewPtPos = new GeoPoint(_MousePosition.Lat, _MousePosition.Lng);
                // InsertPointIntoPath has already added the split point to the airport.
                Pt = InsertPointIntoPath((TaxiPath?)_EnteredRoute.Tag, NewPtPos, P2AEnums.TaxiPointType.Normal);
                Pt.AirportId = CurAirport.Id;
                _NewTaxiPath.TaxiPoints.Add(Pt);
                Pt.TaxiPaths.Add(_NewTaxiPath);
            }
            else
            { // 3)  make up some geo coordinates
                Pt = new TaxiPoint() { Position = new GeoPoint(this._MousePosition.Lat, this._MousePosition.Lng) };
                Pt.AirportId = CurAirport.Id;
                Pt.PtType = P2AEnums.TaxiPointType.Normal;
                bsTaxiPoints.Add(Pt);

                // Add the pt to the airport
                CurAirport.TaxiPts.Add(Pt);
                _NewTaxiPath.TaxiPoints.Add(Pt);
                Pt.TaxiPaths.Add(_NewTaxiPath);
            }
            tsmiAddPathFirstTaxiPt.Enabled = true;
            tsmiAddTaxiPathSecondTaxiPt.Enabled = false;
            AddTaxiPath_SelectFirstPoint.Enabled = true;
            AddTaxiPath_SelectSecondPoint.Enabled = false;
            _NewTaxiPath.AirportId = CurAirport.Id;
            CurAirport._TaxiPaths.Add(_NewTaxiPath);
            this.bsTaxiPaths.EndEdit();
            this.bsTaxiPoints.EndEdit();
            HideAllTaxiways();
            ShowAllTaxiways();

            this.bsTaxiPaths.ResetBindings(false);
            this.bsTaxiPaths.Position = this.bsTaxiPaths.IndexOf(_NewTaxiPath);

        }

        /// <summary>
        /// Splits the hovered path at the press position with a new Normal point.
        /// </summary>
        private void AddNewTaxiPointToPathToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_EnteredRoute != null)
            {
                GeoPoint NewPtPos = new GeoPoint() { GMapPos = this._MousePosition };
                InsertPointIntoPath((TaxiPath?)_EnteredRoute.Tag, NewPtPos, P2AEnums.TaxiPointType.Normal);
            }
        }

        /// <summary>
        /// e.g. path A to B split at P becomes A to P, plus a new path P to B that copies name,
        /// surface, type, weight limit and width; P is added to the bound list and the airport, the
        /// taxiways are redrawn and P is returned.
        /// </summary>
        private TaxiPoint InsertPointIntoPath(TaxiPath Path, GeoPoint NewPtPos, P2AEnums.TaxiPointType PointType)
        {

            // To insert a taxi point at the mouse position, end the path
            // at the new point and add a new path from the new point to
            // the original path's second point.

            TaxiPoint Pt = new TaxiPoint();
            Pt.AirportId = CurAirport.Id;
            Pt.type = (int)P2AEnums.TaxiPathType.Taxi;
            Pt.Position = NewPtPos;
            Pt.Reverse = false;
            bsTaxiPoints.Add(Pt);
            CurAirport.TaxiPts.Add(Pt);

            // The path's last point is the far end, so for a two-point path B moves from the old
            // path to the new one.
            TaxiPoint Pt2 = Path.TaxiPoints.Last();
            Pt2.TaxiPaths.Remove(Path);
            Path.TaxiPoints.Remove(Pt2);
            Path.TaxiPoints.Add(Pt);
            Pt.TaxiPaths.Add(Path);

            object newItem = bsTaxiPaths.AddNew();
            bsTaxiPaths.Position = bsTaxiPaths.IndexOf(newItem);
            // Properties are set through dynamic, so their names are resolved at run time rather
            // than checked by the compiler.
            dynamic tPath = newItem;

            tPath.OwnerAirport = CurAirport;
            tPath.Name = Path.Name;
            tPath.SurfaceType = Path.SurfaceType;
            tPath.Type = Path.type;
            tPath.WeightLimit = Path.WeightLimit;
            tPath.Width = Path.Width;
            tPath.TaxiPoints.Add(Pt);
            tPath.TaxiPoints.Add(Pt2);
            tPath.AirportId = CurAirport.Id;
            CurAirport._TaxiPaths.Add((TaxiPath)newItem);
            Pt.TaxiPaths.Add((TaxiPath)newItem);
            Pt2.TaxiPaths.Add((TaxiPath)newItem);

            // Edits are committed and bsTaxiPoints moved to the new point before the full redraw.
            this.bsTaxiPaths.EndEdit();
            this.bsTaxiPoints.EndEdit();
            this.bsTaxiPoints.Position = this.bsTaxiPoints.IndexOf(Pt);
            HideAllTaxiways();
            ShowAllTaxiways();
            return Pt;
        }

        /// <summary>
        /// Adds a gold on dark blue label at each runway's position for runways marked for takeoff
        /// or landing; does nothing without an airport or runways.
        /// </summary>
        public void DisplayRunwayNames()
        {
            var Apt = CurAirport;
            if (Apt != null && Apt.RunwayList.Count > 0)
            {
                RwyNamesVisible = true;
                Font aFont = new Font("Arial", 12, FontStyle.Bold);

                foreach (Runway rwy in Apt.RunwayList)
                {
                    if (rwy.Takeoff || rwy.Landing)
                    {
                        string rwyName = rwy.Name;
                        {
                            GMapMarkerText aMarker = new GMapMarkerText(rwy.Position.GMapPos, rwyName, aFont, Brushes.Gold, true, Color.DarkBlue);
                            this.GMapAddMarkerToOverlay(mRunwayOverlay, aMarker);
                        }
                    }
                }
                this.GMapRefresh();
            }
        }

        /// <summary>
        /// Removes all runway labels and marks them hidden.
        /// </summary>
        public void HideRunwayNames()
        {
            this.GMapClearOverlay(mRunwayOverlay);
            RwyNamesVisible = false;
        }

        /// <summary>
        /// Brush for airspace labels, chosen by SetMapProvider to contrast with the tiles;
        /// ARTCCPriorTxtColor holds the previous brush for comparison.
        /// </summary>
        Brush ARTCCTxtColor;
        Brush ARTCCPriorTxtColor;

        /// <summary>
        /// Set by ShowVisibleARTCCAirspace and HideARTCCCtlrs; SetMapProvider redraws labels only
        /// while it is true.
        /// </summary>
        bool ARTCCControllersVisible;
        public void HideARTCCCtlrs()
        {
            ARTCCControllersVisible = false;
            this.GMapClearOverlay(mAirspaceOverlay);
        }

        /// <summary>
        /// Rebuilds the airspace overlay for ARTCC airspaces near the current view. Each one with
        /// controllers and a polygon of at least two points gets its boundary drawn and a label at
        /// its centre whose Tag is the first controller, so clicking the label selects it. Returns
        /// the airspaces found, or an empty list if anything throws; the cursor is restored in
        /// every case.
        /// </summary>
        public List<Airspace> ShowVisibleARTCCAirspace()
        {
            ARTCCControllersVisible = true;
            var viewPort = this.GMapViewArea();

            try
            {

                Cursor = Cursors.WaitCursor;

                this.GMapClearOverlay(mAirspaceOverlay);

                // The search range is the larger view span in degrees times 30; e.g. a view 0.5
                // wide and 0.3 tall gives 15, compared against DistanceTo from the view's centre.
                var tRange = Math.Max(viewPort.WidthLng, viewPort.HeightLat) * 30;
                P2ADataLinq.Data.GeoPoint tPos = new P2ADataLinq.Data.GeoPoint(viewPort.LocationMiddle.Lat, viewPort.LocationMiddle.Lng);
                
                // Need to split out the distinct items, otherwwise, spaces with multiple counties and multiple airspaces show up multiple times

                List<Airspace> Airspaces = DataMgr.ARTCCAirspaces.Where(a => a.BoundingPoints.Any(x => x.Position.DistanceTo(tPos) <= tRange)).Distinct().ToList();

                PointF MapPos = new PointF((float)Position.Lat, (float)Position.Lng);
                List<P2ADataLinq.Data.GeoPoint> labelRects = new List<P2ADataLinq.Data.GeoPoint>();
                if (Airspaces.Count > 0)
                {
                    foreach (var AS in Airspaces)
                    {
                        if (AS != null && AS.Controllers != null && AS.Controllers.Count > 0 && AS.Polygon.Count > 1)
                        {
                            var spaceCtrs = AS.Controllers;                           
                            DisplayPtBoundary(AS.BoundingPoints.ToList(), mAirspaceOverlay);

                            System.Drawing.Drawing2D.GraphicsPath asPath = new System.Drawing.Drawing2D.GraphicsPath();
                            asPath.AddPolygon(AS.Polygon.ToArray());
                            GMapTextRectangle cMarker;
                            if (spaceCtrs.Count > 0)
                            {
                                var cNames = new StringBuilder();
                                cNames.AppendLine(spaceCtrs[0].Name);
                                // The label lists the first controller's name, then one frequency
                                // per controller; two controllers give a three-line label.
                                foreach (var ctlr in spaceCtrs)
                                {
                                    cNames.AppendLine(ctlr.FrequencyStr);
                                }

                                cMarker = new GMapTextRectangle(AS.CenterPoint.GMapPos, cNames.ToString(), SystemFonts.DialogFont, ARTCCTxtColor) { Tag = spaceCtrs[0] };
                                
                                if (!labelRects.Any(c => c.Matches(AS.CenterPoint)))
                                {
                                    labelRects.Add(AS.CenterPoint);
                                }
                            }
                            else
                            {   // There isn't a County controller, but we want to put something on the display, so make
                                // one up - as this isn't represented in the DB.
                                var aCtrl = new ATCController() { Name = "No Ctlr", Frequency = 0, Id = 0};
                                aCtrl.type = (int)P2AEnums.ATCCtlrType.Center;
                                bsARTCCCtlrs.Add(aCtrl);
                                cMarker = new GMapTextRectangle(AS.CenterPoint.GMapPos, aCtrl.Name + "\r\n" + aCtrl.Frequency, SystemFonts.DialogFont, ARTCCTxtColor) { Tag = aCtrl  };

                            }

                            // Added straight to the overlay's Markers collection rather than
                            // through the extension helpers.
                            mAirspaceOverlay.Markers.Add(cMarker);

                        }
                    }
                }
                Cursor = Cursors.Default;

                return Airspaces;
            }

            catch (Exception ex)
            {
                // The exception is discarded and an empty list returned; finally restores the
                // cursor.
                ex.ToString();
                return new List<Airspace>();
            }

            finally
            {
                Cursor = Cursors.Default;
            }
        }


        /// <summary>
        /// Draws a boundary as one 2 px blue polyline through its points, not closed back to the
        /// start. ShowVisibleARTCCAirspace passes a ToList copy, so pruning bad points here leaves
        /// the airspace's own list as it was.
        /// </summary>
        private void DisplayPtBoundary(List<BoundaryPoint> Pts, GMapOverlay Overlay)
        {
            // Display Airspace/boundaries for Class B, C and D Airspaces and other Taxi course connectors

            if (Pts is null || Pts.Count < 2)
                return;      // There isn't anything to draw

            // Remove any bad Locations
            Pts.RemoveAll(w => w.Position is null || w.Position.IsEmpty);

            List<PointLatLng> GPts = new List<PointLatLng>();

            foreach (BoundaryPoint pt in Pts)
            {
                GPts.Add(pt.Position.GMapPos);
            }

            GMapRoute rt = null;
            // With fewer than two valid points left, the whole overlay is cleared instead,
            // removing anything already drawn on it.
            if (GPts.Count > 1)
            {
                Pen SegPen = new Pen(Color.Blue, 2);
                rt = new GMapRoute(GPts, "");
                rt.Stroke = SegPen;
                this.GMapAddRouteToOverlay(Overlay, rt);
            }
            else
                this.GMapClearOverlay(Overlay);

        }

        /// <summary>
        /// Reloads the current airport by ICAO code from DataMgr and draws each airspace whose
        /// AirportId matches it, after clearing the airspace overlay.
        /// </summary>
        public void btnShowAirportAirspace_Click(object sender, EventArgs e)
        {
            if (CurAirport == null)
                return;
            this.GMapClearOverlay(mAirspaceOverlay);

            Airport tApt = DataMgr.GetAirport(CurAirport.IcaoCode);
            foreach (Airspace AS in DataMgr.Airspaces.Where(a => a.AirportId == tApt.Id).ToList())
            {
                DisplayBoundary(AS, mAirspaceOverlay);
            }

        }

        /// <summary>
        /// Boundary points are turned into one polyline. Direct and plain points are added as they
        /// are. Arcs and circles are expanded into short steps through GetDMEArcRoute. A circle is
        /// drawn from radial 360 round to 359, turning right. A point with a null or unknown kind
        /// adds nothing.
        /// </summary>
        void DisplayBoundary(Airspace AirSpc, GMapOverlay Overlay)
        {
            // Display Airspace/boundaries for Class B, C and D Airspaces 

            List<BoundaryPoint> Pts = AirSpc.BoundingPoints;
            if (Pts == null)
                return;
            List<PointLatLng> GPts = new List<PointLatLng>();
            foreach (BoundaryPoint pt in Pts)
            {
                // A null BoundaryVia becomes -1 so the switch can run on a long value.
                switch (pt.BoundaryVia ?? -1)
                {
                    case (long)P2AEnums.AirspaceBoundaryVia.DirectPost:
                        GPts.Add(pt.Position.GMapPos);
                        break;
                    case (long)P2AEnums.AirspaceBoundaryVia.ClockwiseArc:
                        var tPosC = new P2ADataLinq.Data.GeoPoint((double)pt.CenterPositionLatitude, (double)pt.CenterPositionLongitude);
                        // An arc ends at the next boundary point, wrapping after the last one;
                        // with four points, an arc at index 3 ends at index 0.
                        var lstPosC = (Pts.IndexOf(pt) + 1) % Pts.Count;
                        var lPosC = Pts[lstPosC].Position;
                        List<P2ADataLinq.Data.GeoPoint> lstArcC = P2ADataLinq.Data.Geo.GetDMEArcRoute(tPosC, pt.Position, lPosC, (double)pt.ArcDistance, P2AEnums.TurnDirection.Right, 5);
                        foreach (var arcPosC in lstArcC)
                            GPts.Add(arcPosC.GMapPos);
                        break;
                    case (long)P2AEnums.AirspaceBoundaryVia.CcwArc:
                        var tPosCC = new P2ADataLinq.Data.GeoPoint((double)pt.CenterPositionLatitude, (double)pt.CenterPositionLongitude);
                        var lstPosCC = (Pts.IndexOf(pt) + 1) % Pts.Count;
                        var lPosCC = Pts[lstPosCC].Position;
                        List<P2ADataLinq.Data.GeoPoint> lstArcCC = P2ADataLinq.Data.Geo.GetDMEArcRoute(tPosCC, pt.Position, lPosCC, (double)pt.ArcDistance, P2AEnums.TurnDirection.Left, 5);
                        foreach (var arcPosCC in lstArcCC)
                            GPts.Add(arcPosCC.GMapPos);
                        break;
                    case (long)P2AEnums.AirspaceBoundaryVia.Circle:
                        var tPosCircle = new P2ADataLinq.Data.GeoPoint((double)pt.CenterPositionLatitude, (double)pt.CenterPositionLongitude);
                        var aPosCircle = P2ADataLinq.Data.Geo.GetLatLonOfRadialDistanceNM(tPosCircle, 360, (double)pt.ArcDistance);
                        var lPosCircle = P2ADataLinq.Data.Geo.GetLatLonOfRadialDistanceNM(tPosCircle, 359, (double)pt.ArcDistance);
                        List<P2ADataLinq.Data.GeoPoint> lstArcCircle = P2ADataLinq.Data.Geo.GetDMEArcRoute(tPosCircle, aPosCircle, lPosCircle, (double)pt.ArcDistance, P2AEnums.TurnDirection.Right, 5);
                        foreach (var arcPosCircle in lstArcCircle)
                            GPts.Add(arcPosCircle.GMapPos);
                        break;
                    case (long)P2AEnums.AirspaceBoundaryVia.Point:
                        GPts.Add(pt.Position.GMapPos);
                        break;
                    case (long)P2AEnums.AirspaceBoundaryVia.CourseFromPoint:
                        var tPosCrse = new P2ADataLinq.Data.GeoPoint((double)pt.CenterPositionLatitude, (double)pt.CenterPositionLongitude);
                        // Course legs end at the first boundary point, turning right for
                        // CourseFromPoint and left for CourseToPoint.
                        var lPosCrse = Pts[0].Position;
                        List<P2ADataLinq.Data.GeoPoint> lstArcCrse = P2ADataLinq.Data.Geo.GetDMEArcRoute(tPosCrse, pt.Position, lPosCrse, (double)pt.ArcDistance, P2AEnums.TurnDirection.Right, 5);
                        foreach (var arcPosCrse in lstArcCrse)
                            GPts.Add(arcPosCrse.GMapPos);
                        break;
                    case (long)P2AEnums.AirspaceBoundaryVia.CourseToPoint:
                        var tPosCrseTo = new P2ADataLinq.Data.GeoPoint((double)pt.CenterPositionLatitude, (double)pt.CenterPositionLongitude);
                        var lPosCrseTo = Pts[0].Position;
                        List<P2ADataLinq.Data.GeoPoint> lstArcCrseTo = P2ADataLinq.Data.Geo.GetDMEArcRoute(tPosCrseTo, pt.Position, lPosCrseTo, (double)pt.ArcDistance, P2AEnums.TurnDirection.Left, 5);
                        foreach (var arcPosCrseTo in lstArcCrseTo)
                            GPts.Add(arcPosCrseTo.GMapPos);
                        break;
                }
            }
            GMapRoute rt = null;
            // A polyline is drawn only when at least two points were produced, with a 5 px blue
            // pen.
            if (GPts.Count > 1)
            {
                Pen SegPen = new Pen(Color.Blue, 5);
                rt = new GMapRoute(GPts, "");
                rt.Stroke = SegPen;
                this.GMapAddRouteToOverlay(Overlay, rt);
            }
        }

        /// <summary>
        /// Clears the previous route and uses the current item of bsGates as the destination, which
        /// SelectGateMarker moved to the selected gate. The gate position replaces any taxi-to
        /// position set earlier. Without a selected gate a warning is shown.
        /// </summary>
        public void DisplayRouteToGate()
        {
            this.GMapClearOverlay(mTaxiRouteOverlay);
            if (SelectedGate != null)
            {
                // Position is read through dynamic from the binding source's current item.
                this.tTaxiToPosition = (GeoPoint)((dynamic)bsGates.Current).Position;
                if (!FindAndDisplayRoute(CurAirport, this.tTaxiToPosition, false))
                    FindAndDisplayRoute(CurAirport, this.tTaxiToPosition, true);
            }
            else
                System.Windows.Forms.MessageBox.Show("No Gate selected.  Display the gates and click on the one you want to Select.", "Gate Not Selected",
                  System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Searches without runway use first and then with it, and reports when neither finds a
        /// route. Exceptions are swallowed and the cursor is restored in finally.
        /// </summary>
        public void DisplayRouteToPosition()
        {
            this.GMapClearOverlay(mTaxiRouteOverlay);
            Cursor = Cursors.WaitCursor;
            try
            {
                if (tTaxiToPosition != null)
                {
                    if (!FindAndDisplayRoute(CurAirport, tTaxiToPosition, false))
                        if (!FindAndDisplayRoute(CurAirport, tTaxiToPosition, true))
                            Interaction.MsgBox("No valid taxi route found.", MsgBoxTopMost, "No Taxi Route");
                }
                else
                    System.Windows.Forms.MessageBox.Show("No Taxi To Position set.  Right-click where you want to taxi to and set the Taxi To Position.", "Taxi To Position Not Set",
                      System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
            catch
            {
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Without an active runway a warning is shown and the early return still passes through
        /// finally, so the wait cursor is restored. Exceptions are swallowed.
        /// </summary>
        public void DisplayRouteToRunway()
        {
            this.GMapClearOverlay(mTaxiRouteOverlay);
            Cursor = Cursors.WaitCursor;
            try
            {
                if (this.ActiveRunway == null)
                {
                    System.Windows.Forms.MessageBox.Show("No active runway set.  Right-click near the end of a runway and set it as the Active Runway.", "Active Runway Not Set",
                      System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return;
                }
                if (!FindAndDisplayRoute(CurAirport, this.ActiveRunway, false))
                    if (!FindAndDisplayRoute(CurAirport, this.ActiveRunway, true))
                        Interaction.MsgBox("No valid taxi route found.", MsgBoxStyle.MsgBoxSetForeground | MsgBoxTopMost, "No Taxi Route");
                return;
            }
            catch (Exception ex)
            {
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
        #endregion
        #endregion
    }
}

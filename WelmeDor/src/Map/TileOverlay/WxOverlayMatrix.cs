/*
 * Keeps one weather tile overlay per map zoom level and switches between them as the GMap control
 * zooms, so that only the overlay for the current zoom is shown. The constructor subscribes to the
 * map's zoom, drag and mouse-up events, builds the per-zoom dictionary and points currentOverlay
 * at the entry for the map's zoom. Show and Hide set the IsStarted flag. The event handlers read
 * IsStarted and IsWxInMotion to choose between loading the past tile sequence and the nowcast
 * tiles for the current overlay. After a load they set that overlay's loaded flag, so later events
 * skip it. A bounds change on any overlay queues a layout pass on the UI dispatcher.
 */
using GMap.NET;
using GMap.NET.WindowsPresentation;
using P2ADataLinq;
using P2AEnums = P2ADataLinq.P2AEnums;
using System.Collections.Generic;
using System.Windows;
using NLog;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace WelmeDor.Map.TileOverlay
{
    class WxOverlayMatrix
    {
        /// <summary>
        /// Keyed by zoom level as a double: the int loop index and map.Zoom both convert to double,
        /// so each whole zoom from MinZoom to MaxZoom has one entry, and lookups assume map.Zoom is
        /// such a whole number.
        /// </summary>
        private Dictionary<double, WxTileOverlay> Overlays;
        private GMapControl map;
        internal volatile bool IsStarted = false;
        private P2AEnums.WxDisplaySource wxSource;
        internal volatile bool IsWxInMotion = false;
        public WxTileOverlay currentOverlay;
        private bool MapIsDragging;
        /// <summary>
        /// Stays Empty until the first position change, so OnMapPositionChanged loads tiles on that
        /// first call only.
        /// </summary>
        PointLatLng initialPos = PointLatLng.Empty;
        public string Name { get; set; }
        public int maxZoomLevel { get; private set; }

        public WxOverlayMatrix(GMapControl map, string name, P2AEnums.WxDisplaySource wxSource)
        {
            this.map = map;
            Name = name;
            this.map.OnMapZoomChanged += OnMapZoomChanged;
            this.map.OnMapDrag += OnDrag;
            this.map.MouseUp += OnMapMouseUp;
            this.wxSource = wxSource;
            InitOverlayMatrix();
        }

        private void InitOverlayMatrix()
        {
            // Capacity equals the number of zoom levels. For example, MinZoom 2 and MaxZoom 18
            // give 18 - 2 + 1 = 17 overlays, named Name_2 through Name_18.
            Overlays = new Dictionary<double, WxTileOverlay>(map.MaxZoom-map.MinZoom+1);
            for (int i = map.MinZoom; i <= map.MaxZoom; i++)
            {
                var overlay = new WxTileOverlay(map, Name + "_" + i, i, wxSource);
                overlay.BoundsUpdated += OnOverlayBoundsUpdated;
                Overlays.Add(i, overlay);
            }
            // The map's zoom must already be one of the created levels, or this lookup throws.
            currentOverlay = Overlays[map.Zoom];  
        }

        private void OnOverlayBoundsUpdated(WxTileOverlay overlay)
        {
            // BeginInvoke queues the layout update on the UI dispatcher and returns at once, so
            // the raising overlay never waits for layout.
            Application.Current.Dispatcher.BeginInvoke((Action)(() => { map.UpdateLayout(); }));
           
        }

        private async void LoadOverlayMatrix()
        {
            // NOWRAD loads past tiles while in motion, nowcast tiles while started, and nothing
            // otherwise. Every other source loads the satellite matrix whatever the flags are.
            if (wxSource == P2AEnums.WxDisplaySource.NOWRAD)
            {
                if (IsWxInMotion)
                    await currentOverlay.LoadOverlayPastTileMatrix();
                else if (IsStarted)
                    await currentOverlay.LoadOverlayNowcastMatrix();
            }
            else
                await currentOverlay.LoadOverlaySatelliteTileMatrix();
        }

        /// <summary>
        /// Returns at once for an overlay already marked UpToDate. In motion it loads the past
        /// sequence before the nowcast; otherwise it loads only the nowcast.
        /// </summary>
        public async Task LoadTileMatrix(WxTileOverlay overlay)
        {
            if (overlay.UpToDate)
                return;

            if (IsWxInMotion)
            {
                await overlay.LoadPastTileMatrix();
                await overlay.LoadNowcastTileMatrix();
            }
            else
                await overlay.LoadNowcastTileMatrix();
        }

        private async void OnMapPositionChanged(PointLatLng position)
        {
            if (initialPos.IsEmpty)
            {
                initialPos = position;
                // Past tiles take priority: when in motion with past tiles missing, the nowcast
                // branch is not tried on this call.
                if (!currentOverlay.PastTileMatrixIsLoaded && IsWxInMotion)
                {
                    await currentOverlay.LoadOverlayPastTileMatrix();
                    currentOverlay.PastTileMatrixIsLoaded = true;
                }
                else if (!currentOverlay.NowcastTileMatrixIsLoaded && IsStarted)
                {
                    await currentOverlay.LoadOverlayNowcastMatrix();
                    currentOverlay.NowcastTileMatrixIsLoaded = true;
                }
            }
        }
        
        private async void OnMapZoomChanged()
        {
            if (IsStarted)
            {
                // Hides the previous zoom's overlay before switching, so that only one zoom's
                // tiles are visible.
                if (currentOverlay != null)
                    currentOverlay.Hide();

                currentOverlay = Overlays[map.Zoom];

                // For non-NOWRAD sources the satellite load is started without being awaited and
                // PastTileMatrixIsLoaded is set at once. As a result, the in-motion branch below
                // is skipped for this overlay.
                if(currentOverlay.PastTileMatrixIsLoaded == false && wxSource != P2AEnums.WxDisplaySource.NOWRAD)
                {
                    LoadOverlayMatrix();
                    currentOverlay.PastTileMatrixIsLoaded = true;
                }

                // The newly selected overlay keeps its own copies of these flags, so they are
                // copied here on every switch.
                currentOverlay.IsStarted = IsStarted;
                currentOverlay.IsWxInMotion = IsWxInMotion;

                if (!currentOverlay.PastTileMatrixIsLoaded && IsWxInMotion)
                {
                    await currentOverlay.LoadOverlayPastTileMatrix();
                    currentOverlay.PastTileMatrixIsLoaded = true;
                }
                else if (!currentOverlay.NowcastTileMatrixIsLoaded && IsStarted)
                {
                    await currentOverlay.LoadOverlayNowcastMatrix();
                    currentOverlay.NowcastTileMatrixIsLoaded = true;
                }

                // Update runs only once the map has a position.
                if (IsStarted && !map.Position.IsEmpty)
                    currentOverlay.Update();

                currentOverlay.Show();
            }
        }

        private async void OnMapMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Loading waits for the mouse release that ends a drag, so tiles load once per drag
            // rather than on every drag event.
            if (MapIsDragging)
            {
                MapIsDragging = false;
                if (currentOverlay != null && !currentOverlay.PastTileMatrixIsLoaded && IsWxInMotion)
                {
                    await currentOverlay.LoadOverlayPastTileMatrix();
                    currentOverlay.PastTileMatrixIsLoaded = true;
                }
                else if(currentOverlay != null && !currentOverlay.NowcastTileMatrixIsLoaded && IsStarted)
                {
                    await currentOverlay.LoadOverlayNowcastMatrix();
                    currentOverlay.NowcastTileMatrixIsLoaded = true;
                }
            }
        }

        public void OnDrag()
        {
            MapIsDragging = true;
        }

        public void Hide()
        {
            // With both flags cleared, later zoom and mouse-up events do nothing until Show is
            // called again.
            IsStarted = false;
            IsWxInMotion = false;
            if(currentOverlay != null)
                currentOverlay.Hide();
        }

        public void Show()
        {
            IsStarted = true;
            // Reselects the overlay for the current zoom, because zoom changes made while hidden
            // do not move currentOverlay. IsWxInMotion is copied as it stands and is not reset
            // here.
            currentOverlay = Overlays[map.Zoom];
            currentOverlay.IsStarted = IsStarted;
            currentOverlay.IsWxInMotion = IsWxInMotion;
            currentOverlay.Show();
        }
    }
}

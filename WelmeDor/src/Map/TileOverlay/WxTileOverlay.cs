/*
 * Draws weather tiles over a GMap.NET map, either cycling through frames or showing only the
 * latest one. Past and nowcast WxTileMatrix objects serve the NowCast source, and a satellite
 * matrix serves every other source. UpdateBounds loads the needed matrices and then, on the UI
 * thread, loops through them while IsWxInMotion is set or paints the last frame otherwise. Show
 * must run first, because UpdateBounds, Update and the timer handler do nothing while IsStarted is
 * false. A five-minute timer reloads when the provider reports new timestamps, and drag or resize
 * changes recompute the visible tile range on the next mouse-up.
 */
using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.WindowsPresentation;
using P2ADataLinq;
using P2AEnums = P2ADataLinq.P2AEnums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;

namespace WelmeDor.Map.TileOverlay
{
    internal class WxTileOverlay : MapOverlay
    {
        /// <summary>
        /// Tile size in pixels; MinTileXY and MaxTileXY divide the map's size by it to count the
        /// tiles across the view.
        /// </summary>
        public static GRect tileRect = new GRect(0, 0, 256, 256);
        public int vWidth = 800;
        public int vHeight = 400;
        internal WxMapProvider Provider { get; set; }
        public double Opacity { get; set; } = 0.3;
        internal P2AEnums.WxDisplaySource wxSource { get; set; }

        private List<string> _PastTimeStamps = new List<string>();
        internal List<string> PastTimeStamps
        {
            get
            {
                return _PastTimeStamps;
            }
            set
            {
                _PastTimeStamps = value;
            }
        }
        private List<string> _NowcastTimeStamps = new List<string>();
        internal List<string> NowcastTimeStamps
        {
            get
            {
                return _NowcastTimeStamps;
            }
            set
            {
                _NowcastTimeStamps = value;
            }
        }
        private List<string> _SatelliteTimeStamps = new List<string>();
        internal List<string> SatelliteTimeStamps
        {
            get
            {
                return _SatelliteTimeStamps;
            }
            set
            {
                _SatelliteTimeStamps = value;
            }
        }
        /// <summary>
        /// Past and nowcast frames serve the NowCast source; the satellite matrix serves every
        /// other source.
        /// </summary>
        internal WxTileMatrix PastTileMatrix;
        internal WxTileMatrix NowcastTileMatrix;
        internal WxTileMatrix SatelliteTileMatrix;
        public long Zoom { get; set; }
        internal GPoint centerTileXYLocation;
        /// <summary>
        /// These flags are volatile because the timer handler runs on a thread-pool thread while
        /// the UI thread and the play loop read and write them.
        /// </summary>
        internal volatile bool IsStarted;
        internal volatile bool IsWxInMotion;
        internal volatile bool PastTileMatrixIsLoaded;
        internal volatile bool NowcastTileMatrixIsLoaded;
        internal volatile bool SatelliteTileMatrixIsLoaded;

        /// <summary>
        /// Re-entry guard for UpdateBounds; while it is true, further calls return at once.
        /// </summary>
        public bool UpdatingBounds { get; set; }

        public delegate void BoundsUpdatedHandler(WxTileOverlay overlay);
        public event BoundsUpdatedHandler BoundsUpdated;

        private System.Timers.Timer timer;
        public GSize minOfTiles;
        public GSize maxOfTiles;
        public GPoint positionPixel;
        public int Width;
        public int Height;
        /// <summary>
        /// Set only when the timer handler finds new timestamps; the up-to-date properties compare
        /// it with a five-minute window.
        /// </summary>
        public DateTime lastUpdateTime { get; internal set; }
        private bool MapIsDragging;
        private bool MapIsResizing;

        public WxTileOverlay(GMapControl map, string name) : base(map, name) { }

        /// <summary>
        /// Both branches take the same provider instance and differ only in opacity: 0.3 for
        /// NowCast and 0.6 otherwise. Provider timestamps are refreshed before Init because Init
        /// copies them into the overlay's lists.
        /// </summary>
        public WxTileOverlay(GMapControl map, string name, long zoom, P2AEnums.WxDisplaySource source) : base(map, name)
        {
            if (source == P2AEnums.WxDisplaySource.NowCast)
            {
                this.Provider = WxMapProvider.Instance;
                this.Opacity = 0.3;
            }
            else
            {
                this.Provider = WxMapProvider.Instance;
                this.Opacity = 0.6;
            }
            this.Zoom = zoom;
            this.Name = name;
            this.Map = map;
            this.wxSource = source;

            this.Map.IgnoreMarkerOnMouseWheel = true;
            // The size and drag handlers only set flags; the work itself is done in OnMapMouseUp.
            this.Map.SizeChanged += OnMapSizeChanged;
            this.Map.MouseUp += OnMapMouseUp;
            this.Map.OnMapDrag += new MapDrag(OnDrag);

            this.Provider.UpdateTimeStamps();
            this.Init();
        }

        private void Init()
        {
            this.CopyTimeStamps();

            // Takes the provider's list object itself rather than a copy, and does not trim it to
            // four entries as CopyTimeStamps does for the past and satellite lists.
            this.NowcastTimeStamps = this.Provider.NowcastTimeStamps;

            this.minOfTiles = this.MinTileXY();
            this.maxOfTiles = this.MaxTileXY();

            // The matrices are built after the stamp lists are filled, and each one receives the
            // overlay and its own stamp list.
            this.PastTileMatrix = new WxTileMatrix("past", this, this.PastTimeStamps);
            this.NowcastTileMatrix = new WxTileMatrix("nowcast", this, this.NowcastTimeStamps);
            this.SatelliteTileMatrix = new WxTileMatrix("satellite", this, this.SatelliteTimeStamps);

            // 300000 ms is five minutes; the timer is started in Show and stopped in Hide.
            this.timer = new System.Timers.Timer(300000);
            this.timer.Elapsed += this.OnTimerFired;
        }

        /// <summary>
        /// Clears and refills the existing past and satellite lists in place instead of replacing
        /// them, so the list instances handed to the matrices in Init remain the ones being
        /// updated.
        /// </summary>
        private void CopyTimeStamps()
        {
            this.PastTimeStamps.Clear();
            this.PastTimeStamps.AddRange(this.Provider.PastTimeStamps);
            if (this.PastTimeStamps.Count > 3)
            {
                // Keeps only the last four entries. With 10 stamps, RemoveRange(0, 6) drops the
                // first six; with exactly four it removes nothing, and with three or fewer the
                // branch is skipped.
                this.PastTimeStamps.RemoveRange(0, this.PastTimeStamps.Count - 4);
            }

            this.SatelliteTimeStamps.Clear();
            this.SatelliteTimeStamps.AddRange(this.Provider.SatelliteTimeStamps);
            if (this.SatelliteTimeStamps.Count > 3)
            {
                this.SatelliteTimeStamps.RemoveRange(0, this.SatelliteTimeStamps.Count - 4);
            }
        }

        /// <summary>
        /// This method is async void, so callers cannot await it. It stops the timer and clears
        /// IsStarted and IsWxInMotion first, which ends a running play loop at its next check. The
        /// markers are cleared one second later.
        /// </summary>
        public async void Hide()
        {
            if (this.IsStarted)
            {
                this.timer.Stop();
                this.IsStarted = false;
                this.IsWxInMotion = false;
                await Task.Delay(1000);
                this.ClearMarkers();
            }
        }

        /// <summary>
        /// Acts only after Show. It loads the past matrix only while in motion and the nowcast
        /// matrix whenever that is not yet loaded, regardless of source. It then recomputes the
        /// view and repaints through UpdateBounds.
        /// </summary>
        public async Task Update()
        {
            if (this.IsStarted)
            {
                if (!this.PastTileMatrixIsLoaded && this.IsWxInMotion)
                {
                    await this.LoadOverlayPastTileMatrix();
                }
                if (!this.NowcastTileMatrixIsLoaded)
                {
                    await this.LoadOverlayNowcastMatrix();
                }

                this.UpdateCenterTileXYLocation();
                this.minOfTiles = this.MinTileXY();
                this.maxOfTiles = this.MaxTileXY();
                this.positionPixel = this.Provider.Projection.FromLatLngToPixel(this.Map.Position, (int)this.Map.Zoom);
                await this.UpdateBounds();
            }
        }

        internal async Task LoadOverlayPastTileMatrix()
        {
            // InitMatrix is skipped when the matrix already has tile lists; LoadMatrix runs either
            // way, followed by a two-second pause before returning.
            if (this.PastTileMatrix.TileLists == null || this.PastTileMatrix.TileLists.Count == 0)
            {
                this.PastTileMatrix.InitMatrix();
            }
            await LoadPastTileMatrix();
            await Task.Delay(2000);
        }

        internal async Task LoadOverlayNowcastMatrix()
        {
            if (this.NowcastTileMatrix.TileLists == null || this.NowcastTileMatrix.TileLists.Count == 0)
            {
                this.NowcastTileMatrix.InitMatrix();
            }
            await LoadNowcastTileMatrix();
            await Task.Delay(2000);
        }

        internal async Task LoadOverlaySatelliteTileMatrix()
        {
            if (this.SatelliteTileMatrix.TileLists == null || this.SatelliteTileMatrix.TileLists.Count == 0)
            {
                this.SatelliteTileMatrix.InitMatrix();
            }
            await LoadSatelliteTileMatrix();
            await Task.Delay(2000);
        }

        /// <summary>
        /// IsStarted must be set first, since OnTimerFired and UpdateBounds return at once while it
        /// is false. UpdateBounds is not awaited, so the timer starts while loading may still be
        /// running.
        /// </summary>
        public void Show()
        {
            try
            {
                this.IsStarted = true;
                this.OnTimerFired(null, null);
                this.UpdateBounds();
                this.timer.Start();
            }
            catch (Exception e)
            {
                e.ToString();
            }
        }

        /// <summary>
        /// False when no update has been recorded, when the last update is more than five minutes
        /// old, or when the first tile list is empty. For example, with the last update at 10:00
        /// and now 10:06, 10:05 &lt; 10:06, so the result is false.
        /// </summary>
        public bool PastTilesUpToDate
        {
            get
            {
                if (this.lastUpdateTime == DateTime.MinValue)
                {
                    return false;
                }
                if (this.lastUpdateTime.AddMinutes(5) < DateTime.Now)
                {
                    return false;
                }
                if (this.PastTileMatrix.TileLists.Count > 0)
                {
                    if (this.PastTileMatrix.TileLists.First().Value.Count > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        public bool NowcastTilesUpToDate
        {
            get
            {
                if (this.lastUpdateTime == DateTime.MinValue)
                {
                    return false;
                }
                if (this.lastUpdateTime.AddMinutes(5) < DateTime.Now)
                {
                    return false;
                }
                if (this.NowcastTileMatrix.TileLists.Count > 0)
                {
                    if (this.NowcastTileMatrix.TileLists.First().Value.Count > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True only when both the nowcast and past checks pass; satellite frames play no part.
        /// </summary>
        public bool UpToDate
        {
            get
            {
                return NowcastTilesUpToDate && PastTilesUpToDate;
            }
        }

        /// <summary>
        /// Raised by the timer on a thread-pool thread and also called directly by Show. It checks
        /// only when the provider's runtime type is exactly WxRadarMapProvider. An update starts
        /// when the provider has stamps and the relevant matrix is empty or has a different key in
        /// its first entry. The relevant stamps are the past stamps for NowCast and the satellite
        /// stamps otherwise. When the provider has no stamps, nothing is updated.
        /// </summary>
        private async void OnTimerFired(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (this.IsStarted && this.Map != null)
            {
                bool update = false;
                if (this.Provider.GetType() == typeof(WxRadarMapProvider))
                {
                    Provider.UpdateTimeStamps();
                    if (this.wxSource == P2AEnums.WxDisplaySource.NowCast)
                    {
                        List<string> stamps = Provider.PastTimeStamps;
                        if (stamps.Count > 0 && PastTileMatrix.TileLists.Count() > 0)
                        {
                            if (stamps.First() != this.PastTileMatrix.TileLists.First().Key)
                            {
                                update = true;
                            }
                        }
                        else if(stamps.Count > 0 && PastTileMatrix.TileLists.Count() == 0)
                        {
                            update = true;
                        }
                    }
                    else
                    {
                        List<string> stamps = Provider.SatelliteTimeStamps;
                        if (stamps.Count > 0 && SatelliteTileMatrix.TileLists.Count() > 0)
                        {
                            if (stamps.First() != this.SatelliteTileMatrix.TileLists.First().Key)
                            {
                                update = true;
                            }
                        }
                        else if (stamps.Count > 0 && SatelliteTileMatrix.TileLists.Count() == 0)
                        {
                            update = true;
                        }
                    }
                }
                if (update)
                {
                    // Stamp lists are refreshed before reloading. UpdateBounds is not awaited, so
                    // lastUpdateTime is set while loading may still be running.
                    this.CopyTimeStamps();
                    this.UpdateBounds();
                    this.lastUpdateTime = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// On the UI thread the work runs at once. Otherwise it is posted to the UI thread and not
        /// awaited, so centerTileXYLocation may still hold the previous value when this returns.
        /// </summary>
        public void UpdateCenterTileXYLocation()
        {
            Action update = new Action(() =>
            {
                // Finds the center pixel at the map's current integer zoom, then converts it to
                // the tile that holds it.
                GPoint centerPixelPoint = this.Provider.Projection.FromLatLngToPixel(this.Map.Position, (int)this.Map.Zoom);
                this.centerTileXYLocation = this.Provider.Projection.FromPixelToTileXY(centerPixelPoint);
            });
            if (System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                update();
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.BeginInvoke(update);
            }
        }

        public GSize MinTileXY()
        {
            this.UpdateCenterTileXYLocation();
            // Leftmost and topmost tile index: the center minus half the view in tiles, minus two,
            // clamped at 0. With ActualWidth 800, 800/256/2 = 1.5625 and its negative rounds to
            // -2, so center X 10 gives 10 - 2 - 2 = 6.
            return new GSize(Math.Max(0, this.centerTileXYLocation.X + (long)Math.Round(-this.Map.ActualWidth / tileRect.Width / 2, 0) - 2), Math.Max(0, this.centerTileXYLocation.Y + (long)Math.Round(-this.Map.ActualHeight / tileRect.Height / 2) - 2));
        }

        public GSize MaxTileXY()
        {
            this.UpdateCenterTileXYLocation();
            // Mirrors MinTileXY but with a margin of four instead of two and no upper clamp,
            // giving 10 + 2 + 4 = 16 for the same 800-pixel width. Math.Round uses banker's
            // rounding here, so 2.5 rounds to 2.
            return new GSize(this.centerTileXYLocation.X + (long)Math.Round(this.Map.ActualWidth / tileRect.Width / 2, 0) + 4, this.centerTileXYLocation.Y + (long)Math.Round(this.Map.ActualHeight / tileRect.Height / 2) + 4);
        }
        /// <summary>
        /// Each loaded flag is set only after LoadMatrix completes. If loading throws, the flag
        /// stays false and Update tries again on its next call.
        /// </summary>
        public async Task LoadPastTileMatrix()
        {
            await this.PastTileMatrix.LoadMatrix();
            this.PastTileMatrixIsLoaded = true;
        }

        public async Task LoadNowcastTileMatrix()
        {
            await this.NowcastTileMatrix.LoadMatrix();
            this.NowcastTileMatrixIsLoaded = true;
        }

        public async Task LoadSatelliteTileMatrix()
        {
            await this.SatelliteTileMatrix.LoadMatrix();
            this.SatelliteTileMatrixIsLoaded = true;
        }

        public void OnMapSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.MapIsResizing = true;
        }

        /// <summary>
        /// A drag takes priority. If both the drag and resize flags are set, only the drag flag is
        /// cleared here, and the resize branch runs on a later mouse-up. Either branch recomputes
        /// the center, tile range and pixel position, then repaints without awaiting UpdateBounds.
        /// </summary>
        private void OnMapMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.MapIsDragging)
            {
                this.MapIsDragging = false;
                if (this.IsStarted)
                {
                    this.UpdateCenterTileXYLocation();
                    this.minOfTiles = this.MinTileXY();
                    this.maxOfTiles = this.MaxTileXY();
                    this.positionPixel = this.Provider.Projection.FromLatLngToPixel(this.Map.Position, (int)this.Map.Zoom);
                    this.UpdateBounds();
                }
            }
            else if (this.MapIsResizing)
            {
                this.MapIsResizing = false;
                if (this.IsStarted)
                {
                    this.UpdateCenterTileXYLocation();
                    this.minOfTiles = this.MinTileXY();
                    this.maxOfTiles = this.MaxTileXY();
                    this.positionPixel = this.Provider.Projection.FromLatLngToPixel(this.Map.Position, (int)this.Map.Zoom);
                    this.UpdateBounds();
                }
            }
        }

        public void OnDrag()
        {
            this.MapIsDragging = true;
        }

        /// <summary>
        /// Skipped while another pass is running or before Show. For NowCast it loads the nowcast
        /// matrix and, while in motion, the past one; other sources load the satellite matrix.
        /// </summary>
        internal async Task UpdateBounds()
        {
            if (this.UpdatingBounds || !(this.IsStarted))
            {
                return;
            }

            this.UpdatingBounds = true;
            try
            {
                if (this.IsStarted && this.Map != null)
                {
                    if (this.wxSource == P2AEnums.WxDisplaySource.NowCast)
                    {
                        if (IsWxInMotion)
                        {
                            await LoadPastTileMatrix();
                        }
                        await LoadNowcastTileMatrix();
                    }
                    else
                    {
                        await LoadSatelliteTileMatrix();
                    }
                    // Dispatcher.Invoke takes the async lambda as a Func<Task> and returns its
                    // task, which is awaited. During animation that task lasts until the play loop
                    // ends, so UpdatingBounds stays true and other calls return early throughout
                    // playback.
                    await Application.Current.Dispatcher.Invoke(async () =>
                    {
                        if (this.IsWxInMotion)
                        {
                            await this.PlayWxSequence();
                        }
                        else
                        {
                            if (this.IsStarted)
                            {
                                await this.PaintLastWxInstance();
                            }
                        }
                    });
                }
            }
            catch (Exception) { }
            finally
            {
                // The guard is released and BoundsUpdated is raised after every pass that got past
                // the guard, including passes that threw; an early return at the guard raises
                // nothing.
                this.UpdatingBounds = false;
                this.BoundsUpdated?.Invoke(this);
            }
        }

        /// <summary>
        /// Paints one still frame, from the nowcast matrix for NowCast and from the satellite
        /// matrix otherwise.
        /// </summary>
        internal async Task PaintLastWxInstance()
        {
            if (wxSource == P2AEnums.WxDisplaySource.NowCast)
            {
                await NowcastTileMatrix.PaintLastWxInstance();
            }
            else
            {
                await SatelliteTileMatrix.PaintLastWxInstance();
            }
        }

        /// <summary>
        /// For NowCast, plays only when both the past and nowcast matrices have tile lists. Each
        /// cycle clears the markers, plays the past frames then the nowcast frames, and pauses 500
        /// ms. Other sources cycle the satellite matrix the same way. The flags are checked after
        /// every await, and the markers are cleared before returning, so Hide or a stop of motion
        /// ends the loop within one step.
        /// </summary>
        internal async Task PlayWxSequence()
        {
            if (wxSource == P2AEnums.WxDisplaySource.NowCast)
            {
                if (this.PastTileMatrix.TileLists.Count > 0 && this.NowcastTileMatrix.TileLists.Count > 0)
                {
                    while (this.IsWxInMotion && this.IsStarted)
                    {
                        await this.ClearMarkers();
                        if (!this.IsWxInMotion || !this.IsStarted)
                        {
                            this.ClearMarkers();
                            return;
                        }
                        await this.PastTileMatrix.PlaySingleWxSequence();
                        if (!this.IsWxInMotion || !this.IsStarted)
                        {
                            this.ClearMarkers();
                            return;
                        }
                        await this.NowcastTileMatrix.PlaySingleWxSequence();
                        if (!this.IsWxInMotion || !this.IsStarted)
                        {
                            this.ClearMarkers();
                            return;
                        }
                        await Task.Delay(500);
                        // The check after the pause tests only IsStarted. A cleared IsWxInMotion
                        // is caught by the loop condition instead, and the markers are then
                        // cleared after the loop.
                        if (!this.IsStarted)
                        {
                            this.ClearMarkers();
                            return;
                        }
                    }
                    this.ClearMarkers();
                }
            }
            else
            {
                if (this.SatelliteTileMatrix.TileLists.Count > 0)
                {
                    while (this.IsWxInMotion && this.IsStarted)
                    {
                        await this.ClearMarkers();
                        if (!this.IsWxInMotion || !this.IsStarted)
                        {
                            this.ClearMarkers();
                            return;
                        }
                        await this.SatelliteTileMatrix.PlaySingleWxSequence();
                        if (!this.IsWxInMotion || !this.IsStarted)
                        {
                            this.ClearMarkers();
                            return;
                        }
                        await Task.Delay(500);
                        if (!this.IsStarted)
                        {
                            this.ClearMarkers();
                            return;
                        }
                    }
                    this.ClearMarkers();
                }
            }        
        }
    }
}

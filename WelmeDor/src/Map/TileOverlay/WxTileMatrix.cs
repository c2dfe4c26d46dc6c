/*
 * Builds and plays one overlay's weather tiles across a series of timestamps, with one WxTileList
 * per timestamp. PopulateTileMatrix reads the overlay's current tile range and fills each list
 * with tiles for that range, reusing any tile already present at the same tile XY. LoadMatrix
 * fetches images for the last list first and then for the others in parallel. It then raises
 * MatrixTilesLoaded and stamps the overlay's last update time. Painting clears the overlay's
 * markers and adds the in-bounds tiles. A sequence paints one timestamp at a time with a
 * half-second pause, while a still frame paints only the last list.
 */
using GMap.NET;
using GMap.NET.MapProviders;
using P2ADataLinq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace WelmeDor.Map.TileOverlay
{
    class WxTileMatrix
    {
        /// <summary>
        /// Set while LoadMatrix runs; a call that finds it set returns at once without loading.
        /// </summary>
        bool LoadingMatrix;
        public string wxType { get; set; } = string.Empty;
        public event EventHandler MatrixTilesLoaded;
        public event EventHandler MatrixTileImagesLoaded;

        public WxTileMatrix() { }

        public WxTileMatrix(string wxType, WxTileOverlay overlay, List<string> timeStamps)
        {
            Overlay = overlay;
            TimeStamps = timeStamps;
            this.wxType = wxType;
            InitMatrix();
        }

        internal WxTileOverlay Overlay { get; set; }
        internal Dictionary<string, WxTileList> TileLists { get; set; }
        internal List<string> TimeStamps { get; set; }
        /// <summary>
        /// Always follows the owning overlay, so the tiles take that overlay's zoom.
        /// </summary>
        internal long Zoom { get { return Overlay.Zoom; } }

        internal void InitMatrix()
        {
            // With no timestamps nothing is built, and TileLists keeps its previous value.
            if (TimeStamps == null)
                return;

            // One list per timestamp, created at construction. A repeated timestamp would make Add
            // throw.
            TileLists = new Dictionary<string, WxTileList>(TimeStamps.Count);
            foreach (var timeStamp in TimeStamps)
                TileLists.Add(timeStamp, new WxTileList(this, Zoom, timeStamp)); 
        }

        internal void PopulateTileMatrix()
        {
            // The center tile is refreshed before the range is read, because the loop below
            // offsets every pixel position from centerTileXYLocation.
            this.Overlay.UpdateCenterTileXYLocation();           
            var minArea = this.Overlay.MinTileXY();
            var maxArea = this.Overlay.MaxTileXY();
          
            if (TileLists == null || TileLists.Count == 0)
                InitMatrix();
            
            foreach (var timestmp in TimeStamps)
            {                
                // A timestamp added after InitMatrix gets its list here.
                if (!TileLists.ContainsKey(timestmp))
                    TileLists.Add(timestmp, new WxTileList(this, Zoom, timestmp));

                // Only the bounds list is cleared. The list itself keeps earlier tiles, so their
                // loaded images can be reused.
                TileLists[timestmp].CurrentBoundsTileList.Clear();

                for (long x = minArea.Width; x <= maxArea.Width; ++x)
                {
                    for (long y = minArea.Height; y <= maxArea.Height; ++y)
                    {
                        // With tile width w, each x from min to max gives xy.X = center.X + x·w.
                        // The point is kept only if it lies between min·w and max·w, and Y is
                        // handled the same way with the tile height.
                        var xy = new GPoint(Overlay.centerTileXYLocation.X, Overlay.centerTileXYLocation.Y);

                        xy.X += x * WxTileOverlay.tileRect.Width;
                        xy.Y += y * WxTileOverlay.tileRect.Height;

                        if (xy.X >= minArea.Width * WxTileOverlay.tileRect.Width
                            && xy.Y >= minArea.Height * WxTileOverlay.tileRect.Height
                            && xy.X <= maxArea.Width * WxTileOverlay.tileRect.Width
                            && xy.Y <= maxArea.Height * WxTileOverlay.tileRect.Height)
                        {
                            // Going from pixel to lat/lng, back to pixel and then to tile XY gives
                            // the index of the tile that contains the point. The lat/lng becomes
                            // the marker position.
                            var pos = Overlay.Provider.Projection.FromPixelToLatLng(new GPoint(xy.X, xy.Y), (int)Zoom);
                            GPoint p = Overlay.Provider.Projection.FromLatLngToPixel(pos, (int)Zoom);
                            GPoint XYLocation = Overlay.Provider.Projection.FromPixelToTileXY(p);

                            // Reuses the tile already built for this tile XY, keeping its image; a
                            // new tile is created only when none exists.
                            WxTile wxTile = TileLists[timestmp].Where(t => t.XYPos == XYLocation).FirstOrDefault();
                            if (wxTile == null)
                            {
                                wxTile = new WxTile(wxType, Overlay, pos, XYLocation, Zoom, timestmp);
                                TileLists[timestmp].Add(wxTile);
                            }

                            // Contains compares by position and zoom through WxTile.Equals, so a
                            // tile found or added just above is already present.
                            if (!TileLists[timestmp].Contains(wxTile))
                                TileLists[timestmp].Add(wxTile);

                            TileLists[timestmp].CurrentBoundsTileList.Add(wxTile);
                        }
                    }
                }

                // Above zoom 3, tiles outside the current bounds are removed. At zoom 3 and below,
                // every tile built so far stays in the list.
                if(Zoom > 3)
                    TileLists[timestmp].RemoveAll(t => !TileLists[timestmp].CurrentBoundsTileList.Contains(t));
                
            }
        }

        public async Task LoadMatrix()
        {
            if (LoadingMatrix == true)
                return;

            LoadingMatrix = true;

            // Builds the lists if they are missing. If there are still none, because there are no
            // timestamps, the flag is cleared and nothing loads.
            if (TileLists == null || TileLists.Values.Count < 1)
                InitMatrix();
            if (TileLists == null || TileLists.Values.Count < 1)
            {
                LoadingMatrix = false;
                return;
            }

            PopulateTileMatrix();

            var tasks = new List<Task>();
            // The last list is loaded and awaited before the others start, so its images are ready
            // first. The loop below stops at Count - 1 and loads the remaining lists concurrently.
            await Task.Run(() => TileLists.Values.Last().LoadTileImages());

            for (int i = 0; i < TileLists.Values.Count - 1; i++)
            {
                WxTileList tileList = TileLists.Values.ElementAt(i);
                var tileTask = Task.Run(() => tileList.LoadTileImages());
                tasks.Add(tileTask);
            }

            await Task.WhenAll(tasks);
            LoadingMatrix = false;

            MatrixTilesLoaded?.Invoke(this, new EventArgs());

            // Stamped after all loads finish. On the next load, LoadTileImage reloads any tile
            // whose loadTime is more than five minutes older than this stamp.
            Overlay.lastUpdateTime = DateTime.Now;
        }

        /// <summary>
        /// Matches the RunWorkerCompleted handler signature. It clears the flag and stamps the
        /// update time the same way LoadMatrix does at its end.
        /// </summary>
        public void TileMatrixComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            LoadingMatrix = false;
            Overlay.lastUpdateTime = DateTime.Now;
        }

        /// <summary>
        /// Paints each list in dictionary order with 500 ms between frames, passes through once and
        /// then returns.
        /// </summary>
        internal async Task PlaySingleWxSequence()
        {
            if (TileLists.Count > 0)
            {                
                foreach (var tileList in TileLists.Values)
                {
                    await PaintWxInstance(tileList);
                    await Task.Delay(500);
                }
            }
        }

        internal async Task PaintLastWxInstance()
        {
            await PaintWxInstance(TileLists.Values.Last());
        }

        private async Task PaintWxInstance(WxTileList tileList)
        {
            // An empty list is skipped, so the previous frame stays on screen instead of being
            // cleared.
            if (tileList != null && tileList.Count > 0)
            {                
                await Overlay.ClearMarkers();
                await DisplayWxTiles(tileList);
            }
        }

        private async Task DisplayWxTiles(WxTileList tileList)
        {    
            // Each tile is shown through the UI dispatcher because it creates WPF objects and adds
            // markers. Awaiting InvokeAsync<Task> waits until the lambda returns its task, not
            // until that task finishes.
            foreach (var tile in tileList.CurrentBoundsTileList)
                await Application.Current.Dispatcher.InvokeAsync<Task>(async () => { await DisplayWxTile(tile); });
        }

        [STAThread]
        private async Task DisplayWxTile(WxTile tile)
        {
            if (tile != null)
            {
                // Opacity is set before the shape is built, so a newly built Image starts at the
                // overlay's opacity.
                tile.Opacity = Overlay.Opacity;
                // A tile whose shape was already built is added again as it is, without decoding
                // its image a second time.
                if (tile.Shape == null)
                    await tile.LoadShapeFromPureImage();

                Overlay.AddMarker(tile);
            }
        }
    }
}

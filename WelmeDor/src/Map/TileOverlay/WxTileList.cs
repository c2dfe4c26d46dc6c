using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelmeDor.Map.TileOverlay
{
    /// <summary>
    /// Tiles of one timestamp. The list keeps tiles across reloads; CurrentBoundsTileList holds
    /// only the visible ones, which are what get loaded and painted.
    /// </summary>
    class WxTileList : List<WxTile>
    {
        internal List<WxTile> CurrentBoundsTileList;

        public WxTileList(WxTileMatrix matrix, long zoom, string timestamp)
        {
            ReadLocked = false;
            Zoom = zoom;
            TileMatrix = matrix;
            Timestamp = timestamp;
            CurrentBoundsTileList = new List<WxTile>();
        }

        public bool ReadLocked { get; set; }
        public WxTileMatrix TileMatrix { get; set; }
        public long Zoom { get; set; }
        public DateTime lastUpdateTime { get; private set; }
        public string Timestamp { get; set; }

        /// <summary>
        /// Each visible tile loads on its own pool thread. This completes once all of them finish.
        /// </summary>
        public async Task LoadTileImages()
        {
            var tasks = new List<Task>();
            foreach (var tile in CurrentBoundsTileList)
            {
                var tileTask = Task.Run(() => LoadTileImage(tile));
                tasks.Add(tileTask);
            }
            await Task.WhenAll(tasks);
        }
      
        private async Task LoadTileImage(WxTile tile)
        {
            try
            {
                if (tile == null)
                    return;

                // Reloads when the tile has no image or was never loaded, or when the overlay was
                // never updated. It also reloads when the tile was loaded more than five minutes
                // before the overlay's last update, e.g. load at minute 0, update at minute 6.
                if (tile.pureImage == null
                    || TileMatrix.Overlay.lastUpdateTime == DateTime.MinValue
                    || tile.loadTime == DateTime.MinValue
                    || tile.loadTime.AddMinutes(5) < TileMatrix.Overlay.lastUpdateTime)

                    await tile.LoadImage();
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }
    }
}

/*
 * Converts geographic coordinates to map tile indices in two schemes. One is the usual XYZ scheme
 * with 2^zoom tiles per axis. The other is an ArcGIS-style grid computed from Web Mercator meters
 * and a fixed table of meters per pixel for each zoom. The methods are independent static
 * functions that share only the read-only resolution table and constants.
 */
using GMap.NET;
using GMap.NET.MapProviders;
using P2ADataLinq;
using System;
using System.Collections.Concurrent;
using System.Windows;

namespace WelmeDor.Map.TileOverlay
{
    public static class TileUtils
    {
        public static int LonToTileX(double lon, int zoom)
        {
            // Longitude maps linearly onto 0..2^zoom; for example, lon 0 at zoom 1 gives 180/360*2
            // = 1, and lon -180 gives 0.
            return (int)Math.Floor((lon + 180.0) / 360.0 * (1 << zoom));
        }

        public static int LatToTileY(double lat, int zoom)
        {
            double latRad = lat * Math.PI / 180.0;
            // Web Mercator row counted from the top edge: lat 0 gives log(0+1) = 0, so the result
            // is (1-0)/2*2^zoom, which is 1 at zoom 1. Rows stay within 0..2^zoom-1 only for
            // latitudes inside the Mercator limit of about ±85.05°.
            return (int)Math.Floor((1.0 - Math.Log(Math.Tan(latRad) + 1 / Math.Cos(latRad)) / Math.PI) / 2.0 * (1 << zoom));
        }

        // ArcGIS zoom levels use resolution in meters per pixel
        private static readonly double[] ArcGisResolutions = {
        156543.033928, 78271.516964, 39135.758482, 19567.879241, 9783.93962, 4891.96981,
        2445.984905, 1222.992453, 611.496226, 305.748113, 152.874057, 76.437028, 38.218514,
        19.109257, 9.554629, 4.777314, 2.388657, 1.194329, 0.597164, 0.298582, 0.149291,
        0.074646, 0.037322, 0.018661
    };

        /// <summary>
        /// Half the Web Mercator world width in meters; 2 × OriginShift equals 256 × the zoom 0
        /// resolution, so a single zoom 0 tile covers the whole world.
        /// </summary>
        private const double OriginShift = 20037508.34278924;
        private const int TileSize = 256;
        public static (int col, int row) LatLonToArcGisTile(double lat, double lon, int zoom)
        {
            // The table has 24 entries, so zoom must be 0..23 or the index throws.
            double res = ArcGisResolutions[zoom]; // resolution in meters/pixel
            double x = lon * OriginShift / 180.0;
            double y = Math.Log(Math.Tan((90 + lat) * Math.PI / 360.0)) * OriginShift / Math.PI;

            // convert to pixel coordinates
            double pixelX = (x + OriginShift) / res;
            // Pixel origin is the top-left of the world: x is measured from the west edge and y
            // downward from the north edge.
            double pixelY = (OriginShift - y) / res;

            // tile indices
            int tileCol = (int)(pixelX / TileSize);
            // The int cast truncates toward zero. For example, lat 0, lon 0, zoom 1 gives
            // 20037508.34/78271.52 = 256 pixels on both axes, so tile (1, 1).
            int tileRow = (int)(pixelY / TileSize);

            return (tileCol, tileRow);
        }

        public static (int tileCol, int tileRow) ConvertXYZToArcGis(int z, int x, int y)
        {
            double res = ArcGisResolutions[z];
            // Compute bounding box in Web Mercator
            double minX = -OriginShift + x * TileSize * res;
            double maxY = OriginShift - y * TileSize * res;
            // Both "center" values are the tile's top-left corner, not its middle.
            double centerX = minX;
            double centerY = maxY;
            // Convert center to ArcGIS tile coordinates
            int tileCol = (int)Math.Floor((centerX + OriginShift) / (TileSize * res));
            int tileRow = (int)Math.Floor((OriginShift - centerY) / (TileSize * res));
            return (tileCol, tileRow);
        }
    }
}

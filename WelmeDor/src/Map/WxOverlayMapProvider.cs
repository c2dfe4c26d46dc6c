namespace WelmeDor.Map
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using GMap.NET;
    using GMap.NET.MapProviders;
    using GMap.NET.WindowsPresentation;
    using P2ADataLinq.Data;

    /// <summary>
    /// Map provider for the weather radar layer. Each tile is fetched from one URL template filled
    /// in by zoom, tile X and tile Y.
    /// </summary>
    public class WxOverlayMapProvider : OpenStreetMapProviderBase
    {
        private static WxOverlayMapProvider _Instance;

        private GMapProvider[] _Overlays;

        private GMapControl _Map;

        private static readonly string UrlFormat;

        public static WxOverlayMapProvider Instance => _Instance;

        static WxOverlayMapProvider()
        {
            // The placeholders are {0} zoom, {1} tile X and {2} tile Y, in the order used by
            // GetTileImage.
            UrlFormat = "https://mesonet.agron.iastate.edu/cache/tile.py/1.0.0/nexrad-n0q-900913/{0}/{1}/{2}.png";
            _Instance = new WxOverlayMapProvider();
        }

        #region ADSBWxOverlayMapProvider Members

        public override Guid Id { get; } = new Guid("DF4204C8-40DD-4C2D-B6C1-CED08E150B71");

        public override string Name => _Name;

        public override GMapProvider[] Overlays
        {
            get
            {
                // Built once, and it holds only this provider, so GMap draws this provider's own
                // tiles as the layer.
                if (_Overlays == null)
                {
                    List<GMapProvider> l = new List<GMapProvider>
                    {
                        this
                    };
                    _Overlays = l.ToArray();
                }

                return _Overlays;
            }
        }

        #endregion ADSBWxOverlayMapProvider Members

        public string MapName { get; set; }

        public GMapControl Map
        {
            get => _Map;
            set
            {
                _Map = value;
                GeoPoint center = new GeoPoint(_Map.Position);
            }
        }

        private string _Name = "GMapWxOverlay";

        public override PureImage GetTileImage(GPoint pos, int zoom)
        {
            // Zoom levels outside 1 to 11 return no tile, so the radar layer is blank at zoom 0
            // and at zoom 12 and above.
            if (zoom <= 0 || zoom >= 12)
            {
                return null;
            }

            string urlStr = string.Format(UrlFormat, zoom, pos.X, pos.Y);

            // Any fetch failure returns null. The missing tile is left empty instead of throwing
            // into the map's tile loading.
            try
            {
                return GetTileImageUsingHttp(urlStr);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private string MakeTileImageUrl(GPoint Pos, short zoom)
        {
            return string.Format(UrlFormat, zoom, Pos.X, Pos.Y);
        }

        /// <summary>
        /// Converts to Web Mercator tile coordinates; the fractional part is the position inside
        /// the tile. Example: longitude 0 at zoom 1 gives X = 180 / 360 * 2 = 1.0.
        /// </summary>
        public PointF WorldToTilePos(double lon, double lat, int zoom)
        {
            PointF result = new Point();

            result.X = (float)((lon + 180.0) / 360.0 * (1 << zoom));
            // At latitude 0, tan + sec = 1 and its log is 0, so Y = 2^zoom / 2. The equator sits
            // halfway down. The log grows without bound as latitude nears ±90.
            result.Y = (float)((1.0 - Math.Log(Math.Tan((lat * Math.PI) / 180) + 1 / Math.Cos((lat * Math.PI) / 180)) / Math.PI) / 2 * (1 << zoom));

            return result;
        }

        /// <summary>
        /// Converts tile coordinates to lon/lat.
        /// </summary>
        /// <param name="tile_x">The tile_x<see cref="double"/>.</param>
        /// <param name="tile_y">The tile_y<see cref="double"/>.</param>
        /// <param name="zoom">The zoom<see cref="int"/>.</param>
        /// <returns>The <see cref="PointF"/>.</returns>
        public PointF TileToWorldPos(double tile_x, double tile_y, int zoom)
        {
            PointF result = new Point();
            // This is the inverse of WorldToTilePos. Example: tile_y = 2^(zoom-1) gives n = 0,
            // which is latitude 0.
            double n = Math.PI - ((2.0 * Math.PI * tile_y) / Math.Pow(2.0, zoom));

            result.X = (float)((tile_x / Math.Pow(2.0, zoom) * 360.0) - 180.0);
            result.Y = (float)(180.0 / Math.PI * Math.Atan(Math.Sinh(n)));

            return result;
        }

        /// <summary>
        /// Convert from longitude to tile number zoom is the zoom level
        /// </summary>
        /// <param name="lon"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        private int long2tilex(double lon, int z)
        {
            // Flooring gives the integer index of the tile that contains the point. Longitude 180
            // gives 2^z, one past the last tile.
            return (int)(Math.Floor((lon + 180.0) / 360.0 * (1 << z)));
        }

        /// <summary>
        /// Convert from latitude to tile number, zoom is the zoom level
        /// </summary>
        /// <param name="lat"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        private int lat2tiley(double lat, int z)
        {
            return (int)(Math.Floor((1 - Math.Log(Math.Tan(Geo.Deg2Rad(lat)) + 1 / Math.Cos(Geo.Deg2Rad(lat))) / Math.PI) / 2 * (1 << z)));
        }

        /// <summary>
        /// Convert to longitude for the NW corner of the tile, zoom is the zoom level
        /// </summary>
        /// <param name="x"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        private double tilex2long(int x, int z)
        {
            // Example: x = 0 gives -180, and x = 2^z gives 180.
            return x / (double)(1 << z) * 360.0 - 180;
        }

        /// <summary>
        /// Convert to latitude for the NW corner of the tile, zoom is the zoom level
        /// </summary>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        private double tiley2lat(int y, int z)
        {
            double n = Math.PI - ((2.0 * Math.PI * y) / (1 << z));
            // 0.5 * (e^n - e^-n) is sinh(n), so this matches TileToWorldPos for whole tile
            // numbers.
            return 180.0 / Math.PI * Math.Atan(0.5 * (Math.Exp(n) - Math.Exp(-n)));
        }
    }
}

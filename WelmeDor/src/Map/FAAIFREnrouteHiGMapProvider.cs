/*
 * Serves map tiles for a GMap.NET map, taking them from an ArcGIS tile service between zoom 8 and
 * 11 and from OpenStreetMap at every other zoom. GetTileImage converts the map's X/Y tile position
 * with TileUtils.ConvertXYZToArcGis and fills the ArcGIS URL template. Outside the zoom range,
 * MakeOSMTileImageUrl builds the URL from the raw position instead. Both branches turn any
 * download exception into a null image. The static Instance is the single provider object, and
 * Overlays returns that same object.
 */
using System;

using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.Projections;

namespace WelmeDor.Map
{
    class FAAIFREnrouteHiGMapProvider : GMapProvider
    {
        /// <summary>
        /// Filled by string.Format as {0} zoom, {1} converted Y (row), {2} converted X (column).
        /// </summary>
        private string TileURLTemplate =
            "https://tiles.arcgis.com/tiles/ssFJjBXIUyZDrSYZ/arcgis/rest/services/IFR_High/MapServer/tile/{0}/{1}/{2}";

        /// <summary>
        /// GetServerNum(Pos, 3) yields an index 0 to 2 that picks one of these letters as the host
        /// prefix.
        /// </summary>
        private readonly string OSMServerLetters = "abc";
        public static readonly FAAIFREnrouteHiGMapProvider Instance = new FAAIFREnrouteHiGMapProvider();

        private static readonly string OSMUrlFormat = "http://{0}.tile.openstreetmap.org/{1}/{2}/{3}.png";

        /// <summary>
        /// Both bounds are inclusive: zooms 8, 9, 10 and 11 use the ArcGIS tiles, so 7 or 12 falls
        /// through to OpenStreetMap.
        /// </summary>
        private const int MinZoomLevel = 8;
        private const int MaxZoomLevel = 11;

        public override Guid Id => new Guid("A1B2C3D4-E5F6-7890-1234-56789ABCDEF2");
        public override string Name => "FAA IFR Enroute Hi";
        public override PureProjection Projection => MercatorProjection.Instance;
        public string MapName { get; set; }

        public override GMapProvider[] Overlays
        {
            // The provider lists itself as its only overlay, so its own tiles form the whole
            // layer.
            get { return new[] { this }; }
        }


        public override PureImage GetTileImage(GPoint pos, int zoom)
        {
            (int convertedY, int convertedX) = TileOverlay.TileUtils.ConvertXYZToArcGis(zoom, (int)pos.Y, (int)pos.X);


            // Built before the range check, so it is also computed, unused, when the OpenStreetMap
            // branch runs.
            string url = string.Format(TileURLTemplate, zoom, convertedY, convertedX);

            PureImage image;

            if (zoom <= MaxZoomLevel && zoom >= MinZoomLevel)
            {
                try
                {
                    // Any failure during download is swallowed and a null image is returned
                    // instead.
                    image = GetTileImageUsingHttp(url);
                }
                catch
                {
                    image = null;
                }
            }
            else
            {
                // If out of the zoom range of the ARCGis tiles, then zoom in on the best basemap we can.

                try
                {
                    // The OpenStreetMap URL uses the unconverted X/Y, because that service takes
                    // standard XYZ tile numbers.
                    string osmUrl = MakeOSMTileImageUrl(pos, (short)zoom);
                    image = GetTileImageUsingHttp(osmUrl);
                }
                catch (Exception ex)
                {
                    image = null;
                }
            }

            return image;
        }


        /// <summary>
        /// Output order is server letter, zoom, X, Y, which is column before row, the reverse of
        /// the ArcGIS template.
        /// </summary>
        public string MakeOSMTileImageUrl(GPoint Pos, short zoom)
        {
            char c = OSMServerLetters[GetServerNum(Pos, 3)];
            return string.Format(OSMUrlFormat, new object[] { c, zoom, Pos.X, Pos.Y });
        }
    }
}

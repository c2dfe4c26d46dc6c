using System;
using GMap.NET;
using GMap.NET.MapProviders;

namespace WelmeDor.Map
{
    /// <summary>
    /// FAA chart tiles of one ArcGIS chart service at zoom 8 to 11 and OpenStreetMap tiles at other
    /// zoom levels, as FAAIFREnrouteHiGMapProvider does for the IFR High charts.
    /// </summary>
    abstract class FaaChartGMapProvider : GMapProvider
    {
        private readonly string service;
        protected FaaChartGMapProvider(string service) { this.service = service; }

        public string MapName { get; set; }
        public override GMapProvider[] Overlays => new GMapProvider[] { this };

        public override PureImage GetTileImage(GPoint pos, int zoom)
        {
            try
            {
                if (zoom < 8 || zoom > 11)
                    return GetTileImageUsingHttp(FAAIFREnrouteHiGMapProvider.Instance.MakeOSMTileImageUrl(pos, (short)zoom));
                (int row, int col) = TileOverlay.TileUtils.ConvertXYZToArcGis(zoom, (int)pos.Y, (int)pos.X);
                return GetTileImageUsingHttp($"https://tiles.arcgis.com/tiles/ssFJjBXIUyZDrSYZ/arcgis/rest/services/{service}/MapServer/tile/{zoom}/{row}/{col}");
            }
            catch
            {
                return null;
            }
        }
    }

    /// <summary>The low-altitude IFR enroute charts (what the main window tests the map's provider for).</summary>
    abstract class LowIFREnrouteMapProvider : FaaChartGMapProvider
    {
        protected LowIFREnrouteMapProvider() : base("IFR_AreaLow") { }
    }

    class FAAIFREnrouteLoGMapProvider : LowIFREnrouteMapProvider
    {
        public static readonly FAAIFREnrouteLoGMapProvider Instance = new FAAIFREnrouteLoGMapProvider();
        public override Guid Id => new Guid("A1B2C3D4-E5F6-7890-1234-56789ABCDEF3");
        public override string Name => "FAA IFR Enroute Lo";
    }

    class FaaVfrSectionalProvider : FaaChartGMapProvider
    {
        public static readonly FaaVfrSectionalProvider Instance = new FaaVfrSectionalProvider();
        FaaVfrSectionalProvider() : base("VFR_Sectional") { }
        public override Guid Id => new Guid("A1B2C3D4-E5F6-7890-1234-56789ABCDEF4");
        public override string Name => "FAA VFR Sectional";
    }
}

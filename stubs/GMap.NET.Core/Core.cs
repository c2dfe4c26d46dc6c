// Stand-in for GMap.NET.Core (not served by any registry here): geometry types, a Web-Mercator
// projection (256-px tiles) and map providers that name a tile source but load no tiles.
using System;
using System.Collections.Generic;
using System.IO;

namespace GMap.NET
{
    public struct PointLatLng
    {
        public static readonly PointLatLng Empty = new PointLatLng();
        public PointLatLng(double lat, double lng) { Lat = lat; Lng = lng; }
        public double Lat { get; set; }
        public double Lng { get; set; }
        /// <summary>
        /// Here any point at exactly 0,0 counts as empty. In GMap.NET a point counts as empty only
        /// while it has never been constructed or set, so new PointLatLng(0, 0) is not empty there.
        /// </summary>
        public bool IsEmpty => Lat == 0 && Lng == 0;
        public void Offset(double lat, double lng) { Lat += lat; Lng += lng; }
        public static bool operator ==(PointLatLng a, PointLatLng b) => a.Lat == b.Lat && a.Lng == b.Lng;
        public static bool operator !=(PointLatLng a, PointLatLng b) => !(a == b);
        public override bool Equals(object obj) => obj is PointLatLng p && p == this;
        public override int GetHashCode() => Lat.GetHashCode() ^ Lng.GetHashCode();
        public override string ToString() => $"{{Lat={Lat}, Lng={Lng}}}";
    }

    public struct GPoint
    {
        public GPoint(long x, long y) { X = x; Y = y; }
        public long X { get; set; }
        public long Y { get; set; }
        public void Offset(long dx, long dy) { X += dx; Y += dy; }
        public static explicit operator GSize(GPoint p) => new GSize(p.X, p.Y);
        public static GPoint operator -(GPoint p, GSize s) => new GPoint(p.X - s.Width, p.Y - s.Height);
        public static bool operator ==(GPoint a, GPoint b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(GPoint a, GPoint b) => !(a == b);
        public override bool Equals(object obj) => obj is GPoint p && p == this;
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode();
    }

    public struct GSize
    {
        public GSize(long width, long height) { Width = width; Height = height; }
        public long Width { get; set; }
        public long Height { get; set; }
    }

    public struct GRect
    {
        public GRect(long x, long y, long width, long height) { X = x; Y = y; Width = width; Height = height; }
        public long X { get; set; }
        public long Y { get; set; }
        public long Width { get; set; }
        public long Height { get; set; }
    }

    /// <summary>Lat/Lng is the top-left corner.</summary>
    public struct RectLatLng
    {
        public RectLatLng(double lat, double lng, double widthLng, double heightLat) { Lat = lat; Lng = lng; WidthLng = widthLng; HeightLat = heightLat; }
        public double Lat { get; set; }
        public double Lng { get; set; }
        public double WidthLng { get; set; }
        public double HeightLat { get; set; }
        public PointLatLng LocationMiddle => new PointLatLng(Lat - HeightLat / 2, Lng + WidthLng / 2);
    }

    public abstract class PureImage : IDisposable
    {
        public MemoryStream Data;
        public virtual void Dispose() { Data?.Dispose(); Data = null; }
    }

    public abstract class PureProjection
    {
        public abstract GPoint FromLatLngToPixel(PointLatLng p, int zoom);
        public abstract PointLatLng FromPixelToLatLng(GPoint p, int zoom);
        public virtual GPoint FromPixelToTileXY(GPoint p) => new GPoint(p.X / 256, p.Y / 256);
    }

    public class MapRoute
    {
        public readonly List<PointLatLng> Points = new List<PointLatLng>();
        public string Name;
        public object Tag;
        public MapRoute(string name) { Name = name; }
        public MapRoute(IEnumerable<PointLatLng> points, string name) : this(name) { Points.AddRange(points); }
    }

    /// <summary>
    /// GMap.NET also has ServerOnly and CacheOnly, and neither exists in this stub, where the mode
    /// is kept but never read.
    /// </summary>
    public enum AccessMode { ServerAndCache }
    public enum MouseWheelZoomType { MousePositionAndCenter, MousePositionWithoutCenter, ViewCenter }
    public delegate void PositionChanged(PointLatLng point);
    public delegate void MapZoomChanged();
    public delegate void MapDrag();

    /// <summary>Tile cache settings; the stand-in fetches and caches nothing.</summary>
    public class GMaps
    {
        public static readonly GMaps Instance = new GMaps();
        public AccessMode Mode { get; set; }
    }
}

namespace GMap.NET.Projections
{
    /// <summary>Spherical Web-Mercator on 256-px tiles: the world is 256·2^zoom pixels square.</summary>
    public class MercatorProjection : PureProjection
    {
        public static readonly MercatorProjection Instance = new MercatorProjection();
        const double MaxLat = 85.05112878;

        public override GPoint FromLatLngToPixel(PointLatLng p, int zoom)
        {
            double size = 256.0 * Math.Pow(2, zoom);
            double sin = Math.Sin(Math.Max(-MaxLat, Math.Min(MaxLat, p.Lat)) * Math.PI / 180);
            double x = (p.Lng + 180) / 360 * size;
            double y = (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI)) * size;
            return new GPoint((long)Math.Max(0, Math.Min(size - 1, x)), (long)Math.Max(0, Math.Min(size - 1, y)));
        }

        public override PointLatLng FromPixelToLatLng(GPoint p, int zoom)
        {
            double size = 256.0 * Math.Pow(2, zoom);
            double lng = p.X / size * 360 - 180;
            double lat = 90 - 360 * Math.Atan(Math.Exp((p.Y / size - 0.5) * 2 * Math.PI)) / Math.PI;
            return new PointLatLng(lat, lng);
        }
    }
}

namespace GMap.NET.MapProviders
{
    using GMap.NET.Projections;

    public abstract class GMapProvider
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public virtual PureProjection Projection => MercatorProjection.Instance;
        public virtual GMapProvider[] Overlays => new[] { this };
        public abstract PureImage GetTileImage(GPoint pos, int zoom);

        /// <summary>The stand-in goes to no network: there is never a tile.</summary>
        protected PureImage GetTileImageUsingHttp(string url) => null;

        protected static int GetServerNum(GPoint pos, int max) => (int)((pos.X + 2 * pos.Y) % max);
        public override string ToString() => Name;
    }

    public abstract class OpenStreetMapProviderBase : GMapProvider
    {
        public readonly string ServerLetters = "abc";
    }

    /// <summary>A built-in tile source: named only, loads no tiles.</summary>
    public class NamedMapProvider : GMapProvider
    {
        readonly Guid id; readonly string name;
        protected NamedMapProvider(string guid, string name) { id = new Guid(guid); this.name = name; }
        internal static NamedMapProvider Create(string guid, string name) => new NamedMapProvider(guid, name);
        public override Guid Id => id;
        public override string Name => name;
        public override PureImage GetTileImage(GPoint pos, int zoom) => null;
    }

    public sealed class GoogleTerrainMapProvider : NamedMapProvider
    {
        public static readonly GoogleTerrainMapProvider Instance = new GoogleTerrainMapProvider();
        GoogleTerrainMapProvider() : base("2f0ad7a6-6e9c-4bd3-9b1c-3a1c4a7d1e01", "GoogleTerrainMap") { }
    }

    public sealed class OpenCycleLandscapeMapProvider : NamedMapProvider
    {
        public static readonly OpenCycleLandscapeMapProvider Instance = new OpenCycleLandscapeMapProvider();
        OpenCycleLandscapeMapProvider() : base("2f0ad7a6-6e9c-4bd3-9b1c-3a1c4a7d1e02", "OpenCycleLandscapeMap") { }
    }

    public static class GMapProviders
    {
        public static readonly GMapProvider GoogleSatelliteMap = NamedMapProvider.Create("2f0ad7a6-6e9c-4bd3-9b1c-3a1c4a7d1e03", "GoogleSatelliteMap");
        public static readonly GMapProvider BingSatelliteMap = NamedMapProvider.Create("2f0ad7a6-6e9c-4bd3-9b1c-3a1c4a7d1e04", "BingSatelliteMap");
        public static readonly GMapProvider OpenStreetMap = NamedMapProvider.Create("2f0ad7a6-6e9c-4bd3-9b1c-3a1c4a7d1e05", "OpenStreetMap");
    }
}

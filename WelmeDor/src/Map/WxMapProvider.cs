using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GMap.NET;
using GMap.NET.MapProviders;

namespace WelmeDor.Map
{
    /// <summary>
    /// Source of the animated weather layer: the time stamps of its frames ("past", "nowcast" and
    /// "satellite", oldest first) and the tile of one frame. UpdateTimeStamps refills the lists in
    /// place, so a list handed out earlier sees the new stamps.
    /// </summary>
    public abstract class WxMapProvider : OpenStreetMapProviderBase
    {
        /// <summary>The weather source in use.</summary>
        public static WxMapProvider Instance => WxRadarMapProvider.Instance;

        public List<string> PastTimeStamps { get; } = new List<string>();
        public List<string> NowcastTimeStamps { get; } = new List<string>();
        public List<string> SatelliteTimeStamps { get; } = new List<string>();

        public abstract void UpdateTimeStamps();
        public abstract Task<PureImage> GetWxTileImage(string type, GPoint pos, int zoom, string timestamp);
    }

    /// <summary>
    /// NEXRAD radar frames of the Iowa Environmental Mesonet tile cache (WxRadarMesonetMapProvider):
    /// the past 50 minutes in 5-minute steps and the latest frame. It has no satellite frames.
    /// </summary>
    public sealed class WxRadarMapProvider : WxMapProvider
    {
        public static new readonly WxRadarMapProvider Instance = new WxRadarMapProvider();
        WxRadarMapProvider() { }

        public override Guid Id { get; } = new Guid("3E0B7C52-8A41-4F0D-9C2B-6D5A1E7F4B93");
        public override string Name => "GMapWxRadar";

        /// <summary>The cache names past frames by their age: "900913-m50m" … "900913-m05m"; "900913" is the latest.</summary>
        public override void UpdateTimeStamps()
        {
            PastTimeStamps.Clear();
            for (int age = 50; age > 0; age -= 5)
                PastTimeStamps.Add($"900913-m{age:00}m");
            NowcastTimeStamps.Clear();
            NowcastTimeStamps.Add("900913");
        }

        public override Task<PureImage> GetWxTileImage(string type, GPoint pos, int zoom, string timestamp) =>
            type == "satellite" ? Task.FromResult<PureImage>(null) : WxRadarMesonetMapProvider.Instance.GetWxTileImage(pos, zoom, timestamp);

        public override PureImage GetTileImage(GPoint pos, int zoom) => WxRadarMesonetMapProvider.Instance.GetTileImage(pos, zoom);
    }
}

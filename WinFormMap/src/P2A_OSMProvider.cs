/*
 * Fetches OpenStreetMap tiles over HTTP for GMap.NET: one shared instance, identified by a fixed
 * Guid, builds each tile's URL from its zoom and tile coordinates.
 */
using GMap.NET;
using GMap.NET.MapProviders;
using System;

namespace WinFormMap
{
    /// <summary>
    /// The OpenStreetMap tile source of the "Open Street Map" map choice.
    /// </summary>
    public sealed class P2A_OSMProvider : OpenStreetMapProviderBase
    {
        public static readonly P2A_OSMProvider Instance = new P2A_OSMProvider();
        P2A_OSMProvider() { }

        public override Guid Id { get; } = new Guid("6b0c5e1e-2f3d-4c8a-9a51-0d6e1f4b7c21");
        public override string Name => "P2A_OSM";

        /// <summary>
        /// GetServerNum(pos, 3) picks one of three server letters from the tile position, spreading
        /// requests across the tile servers.
        /// </summary>
        public override PureImage GetTileImage(GPoint pos, int zoom) =>
            GetTileImageUsingHttp($"https://{ServerLetters[GetServerNum(pos, 3)]}.tile.openstreetmap.org/{zoom}/{pos.X}/{pos.Y}.png");
    }
}

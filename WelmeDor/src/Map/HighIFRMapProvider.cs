/*
 * Two GMap.NET tile providers fetch aviation chart tiles over HTTP for the map control. Each one
 * exposes a single shared instance through Instance and lists itself as its only overlay. GMap.NET
 * calls GetTileImage with a tile position and zoom. The provider turns these into a zoom/X/Y path,
 * prefixes a chart tile host and loads the image through the base class's HTTP helper.
 * HighIFREnrouteMapProvider serves zooms 1 to 9 and falls back to OpenStreetMap tiles when the
 * chart request throws, while SectionalMapProvider uses the chart host from zoom 3 up and
 * OpenStreetMap tiles below that.
 */
using GMap.NET;
using GMap.NET.MapProviders;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;
using P2ADataLinq.Data;
using System.Windows.Controls;

namespace WelmeDor.Map
{
    /// <summary>
    /// Map provider based upon ChartBundle High IFR Enroute map tiles served from a dedicated tile server
    /// </summary>
    public class HighIFREnrouteMapProvider : OpenStreetMapProviderBase
    {
        private string _Name = "GMapIFREnrouteMap";
        private static HighIFREnrouteMapProvider _Instance;
        /// <summary>
        /// Template for tiles stored on disk: a fixed folder followed by zoom, X and Y, so zoom 4,
        /// X 3, Y 5 gives a path ending in \4\3\5.png.
        /// </summary>
        private string LocalPathFormat = @"D:\Downloads\ChartBundle\ENR_High_Tiles" + @"\{0}\{1}\{2}.png";
        private GMapProvider[] _Overlays;
        private GMap.NET.WindowsPresentation.GMapControl _Map;
        private static readonly string tUrlFormat;
        private static readonly string UrlFormat;


        /// <summary>
        /// Returns the shared provider that the static constructor already created; the null check
        /// only builds a new one if that field is somehow empty.
        /// </summary>
        public static HighIFREnrouteMapProvider Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new HighIFREnrouteMapProvider();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Sets both URL templates and then creates the shared instance, so the templates are in
        /// place before any tile request can use them.
        /// </summary>
        static HighIFREnrouteMapProvider()
        {
            tUrlFormat = "http://{0}.tile.openstreetmap.org/{1}/{2}/{3}.png";
            UrlFormat = "/{0}/{1}/{2}.png";
            _Instance = new HighIFREnrouteMapProvider(); ;
        }

        /// <summary>
        /// Builds a new Guid from the same constant on every call, so the provider's identity
        /// compares equal across calls and runs.
        /// </summary>
        public override Guid Id { get { return new Guid("D5F7F6D6-B104-432A-921B-2CE2E5B746AF"); } }
        public override string Name { get { return _Name; } }

        /// <summary>
        /// Built on first use and cached: an array holding only this provider, so the map draws it
        /// as its single layer.
        /// </summary>
        public override GMapProvider[] Overlays
        {
            get
            {
                if (_Overlays == null)
                {
                    List<GMapProvider> providers = new List<GMapProvider>();
                    providers.Add(this);
                    _Overlays = providers.ToArray();
                }
                return _Overlays;
            }
        }

        public string MapName { get; set; }

        public GMap.NET.WindowsPresentation.GMapControl Map
        {
            get { return _Map; }
            set
            {
                _Map = value;
                GeoPoint p = new GeoPoint(_Map.Position);

            }
        }

        #region GMapProvider Members

        /// <summary>
        /// Zooms outside 1 to 9 return null without any request, so no tile is drawn there. Inside
        /// that range the chart host is tried first, and only an exception, not a null image,
        /// triggers the OpenStreetMap fallback.
        /// </summary>
        public override PureImage GetTileImage(GPoint pos, int zoom)
        {
            if (zoom < 1 || zoom > 9)
                return null;

            // For zoom 4 at X 3, Y 5 the path is "/4/3/5.png", which is then appended to the chart
            // host.
            string url = MakeTileImageUrl(pos, (Int16)zoom);
            string url2 = "https://chartserver-a.example" + url;

            PureImage img;
            try
            {
                img =  GetTileImageUsingHttp(url2);
            }
            catch (Exception)
            {
                // fail safe mode
                string url3 = MakeOSMTileImageUrl(pos, (Int16)zoom);
                // An exception thrown by this fallback request is not caught here and reaches the
                // caller.
                img = GetTileImageUsingHttp(url3);
            }

            return img;
        }


        /// <summary>
        /// Requests the tile at tilePath on the chart host. It returns null if GetResponse throws,
        /// if the status is not 200, 301 or 302, if the content type does not start with "image",
        /// or if the body is empty; otherwise it returns the whole body as bytes.
        /// </summary>
        private byte[] DownloadRemoteImageFile(string uri, string tilePath)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("https://chartserver-a.example" + tilePath);
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch 
            {
                return null;
            }
            if ((response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.MovedPermanently || response.StatusCode == HttpStatusCode.Found))
            {
                if (response.ContentType.StartsWith("image", StringComparison.OrdinalIgnoreCase))
                {
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            // The body is copied in 4097-byte chunks until Read returns 0, so
                            // bodies of any length are read in full.
                            byte[] buffer = new byte[4097];
                            int bytesRead;
                            do
                            {
                                bytesRead = responseStream.Read(buffer, 0, buffer.Length);
                                ms.Write(buffer, 0, bytesRead);
                            }
                            while (bytesRead > 0);
                            if (ms.Length > 0)
                            {
                                return ms.ToArray();
                            }
                        }
                    }
                }
            }
            return null;
        }


        string MakeMBLocalTileImagePath(GPoint Pos, Int16 zoom)
        {
            return string.Format(LocalPathFormat, zoom, Pos.X, Pos.Y);
        }
        /// <summary>
        /// Produces the same disk path as MakeMBLocalTileImagePath, because both fill the same
        /// template.
        /// </summary>
        string MakeMBRemoteTileImagePath(GPoint Pos, Int16 zoom)
        {
            return string.Format(LocalPathFormat, zoom, Pos.X, Pos.Y);
        }

        /// <summary>
        /// Fills the template with zoom, X and Y in that order, giving only a path; callers add the
        /// host.
        /// </summary>
        private string MakeTileImageUrl(GPoint Pos, Int16 zoom)
        {
            return string.Format(UrlFormat, zoom, Pos.X, Pos.Y);
        }

        /// <summary>
        /// The server letter is chosen from the tile position among the first three of the base
        /// class's letters, so a given tile always goes to the same subdomain; the template then
        /// receives letter, zoom, X and Y.
        /// </summary>
        private string MakeOSMTileImageUrl(GPoint Pos, Int16 zoom)
        {
            char c = ServerLetters[GetServerNum(Pos, 3)];
            return string.Format(tUrlFormat, new object[]
			{
				c,
				zoom,
				Pos.X,
				Pos.Y
			});
        }


        #endregion




    }


    /// <summary>
    /// Sectional chart provider that shares its singleton and overlay pattern with the high enroute
    /// provider but picks its tile source by zoom level.
    /// </summary>
    public class SectionalMapProvider : OpenStreetMapProviderBase
    {
        private static SectionalMapProvider _Instance;
        private static readonly string tUrlFormat;
        private string _Name = "GMapSectionalMap";
        private GMapProvider[] _Overlays;
        private static readonly string UrlFormat;


        public static SectionalMapProvider Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new SectionalMapProvider();
                }
                return _Instance;
            }
        }

        static SectionalMapProvider()
        {
            tUrlFormat = "http://{0}.tile.openstreetmap.org/{1}/{2}/{3}.png";
            // Both templates are identical: OpenStreetMap-style URLs with a server letter, zoom, X
            // and Y.
            UrlFormat = "http://{0}.tile.openstreetmap.org/{1}/{2}/{3}.png";
            _Instance = new SectionalMapProvider(); ;
        }

        public override Guid Id { get { return new Guid("9ca52b59-b54f-4710-be39-d1f837fd3077"); } }
        public override string Name { get { return _Name; } }

        public override GMapProvider[] Overlays
        {
            get
            {
                if (_Overlays == null)
                {
                    List<GMapProvider> providers = new List<GMapProvider>();
                    providers.Add(this);
                    _Overlays = providers.ToArray();
                }
                return _Overlays;
            }
        }

        /// <summary>
        /// From zoom 3 up, only the chart host is tried, and any exception yields null with no
        /// fallback. Below 3, including 0, OpenStreetMap is used and failures also yield null.
        /// </summary>
        public override PureImage GetTileImage(GPoint pos, int zoom)
        {
            if (zoom >= 3)
            {
                string url = MakeTileImageUrl(pos, (Int16)zoom, string.Empty);
                // The first slash at or after index 10 is the one that follows the host name, past
                // the two slashes of the scheme, so the substring is the tile path, for example
                // "/5/9/12.png" for zoom 5, X 9, Y 12; the chart host is put in front of it.
                string url2 = "https://chartserver-b.example" + url.Substring(url.IndexOf("/", 10));

                try
                {
                    return GetTileImageUsingHttp(url2);
                }
                catch (Exception)
                {
                    return null;
                }
            }

            try
            {
                // low zoom levels use the OpenStreetMap tiles
                string url3 = MakeOSMTileImageUrl(pos, (Int16)zoom);
                return GetTileImageUsingHttp(url3);
            }
            catch (Exception)
            {
            }

            return null;
        }

        private string MakeOSMTileImageUrl(GPoint Pos, Int16 zoom)
        {
            char c = ServerLetters[GetServerNum(Pos, 3)];
            return string.Format(tUrlFormat, new object[]
			{
				c,
				zoom,
				Pos.X,
				Pos.Y
			});
        }

        /// <summary>
        /// Same download routine as in the enroute provider, but aimed at a different chart host
        /// over plain HTTP; it returns null on a failed request, an unexpected status, a non-image
        /// content type or an empty body.
        /// </summary>
        private byte[] DownloadRemoteImageFile(string uri, string tilePath)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://chartserver-c.example" + tilePath);
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch
            {
                return null;
            }
            if ((response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.MovedPermanently || response.StatusCode == HttpStatusCode.Found))
            {
                if (response.ContentType.StartsWith("image", StringComparison.OrdinalIgnoreCase))
                {
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            byte[] buffer = new byte[4097];
                            int bytesRead;
                            do
                            {
                                bytesRead = responseStream.Read(buffer, 0, buffer.Length);
                                ms.Write(buffer, 0, bytesRead);
                            }
                            while (bytesRead > 0);
                            if (ms.Length > 0)
                            {
                                return ms.ToArray();
                            }
                        }
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Builds a full OpenStreetMap-style URL with a position-based server letter; GetTileImage
        /// keeps only its path part.
        /// </summary>
        private string MakeTileImageUrl(GPoint Pos, Int16 zoom, string language)
        {
            char c = ServerLetters[GetServerNum(Pos, 3)];
            return string.Format(UrlFormat, new object[]
			{
				c,
				zoom,
				Pos.X,
				Pos.Y
			});
        }
    }
}

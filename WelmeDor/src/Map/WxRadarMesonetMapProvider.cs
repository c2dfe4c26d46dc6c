using System;
using System.Net;
using System.IO;
using System.Security.Cryptography;
using GMap.NET;
using GMap.NET.MapProviders;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;
using System.Threading;
using System.Threading.Tasks;

namespace WelmeDor.Map
{
    public class WxRadarMesonetMapProvider : OpenStreetMapProviderBase
    {
        readonly string _Name = "GMapWxRadarProvider";
        public static WxRadarMesonetMapProvider _Instance;

        public static WxRadarMesonetMapProvider Instance
        {
            get
            {
                return _Instance;
            }
        }

        static WxRadarMesonetMapProvider()
        {
            _Instance = new WxRadarMesonetMapProvider();
        }

        public override Guid Id
        {
            get
            {
                return new Guid("{93B5157D-3C4B-4677-AA0A-D95E4CFD2655}");
            }
        }

        public override string Name
        {
            get
            {
                return _Name;
            }
        }
        private static readonly string UrlFormat = "https://mesonet.agron.iastate.edu/cache/tile.py/1.0.0/nexrad-n0q-{0}/{1}/{2}/{3}.png";

        private string MakeWxTileImageUrl(string timestamp, GPoint pos, short zoom)
        {
            char letter = ServerLetters[GetServerNum(pos, 3)];
            return string.Format(UrlFormat, timestamp, zoom, pos.X, pos.Y);
        }
        private static string timeStamp = "900913";

        public async Task<PureImage> GetWxTileImage(GPoint pos, int zoom, string timestamp)
        {
            PureImage ret;
            if (zoom >= 0 && zoom < 20)
            {
                string url = MakeWxTileImageUrl(timestamp, pos, (short)zoom);
                try
                {
                    return GetTileImageUsingHttp(url);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            else
            {
                ret = null;
            }
            return ret;
        }

        protected PureImage GetTileImageHttp(string url)
        {
            PureImage piRes = null;
            ManualResetEvent done = new ManualResetEvent(false);
            WebClient myFileDownloader = new WebClient();
            myFileDownloader.DownloadDataCompleted += new System.Net.DownloadDataCompletedEventHandler(
                       (o, e)
                       =>
                       {
                           try
                           {
                               if (e.Error == null && !e.Cancelled)
                                   piRes = this.PureImageFromArray(e.Result);
                           }
                           finally
                           {
                               done.Set();
                           }
                       });

            myFileDownloader.DownloadDataAsync(new Uri(url));
            done.WaitOne();
            done.Close();
            return piRes;
        }
        public PureImage PureImageFromArray(byte[] data)
        {
            MemoryStream ms = new MemoryStream(data, 0, data.Length, false, true);
            PureImage pureImage = this.PureImageFromStream(ms);
            if (pureImage != null)
            {
                //we need ms available all the time for saving etc
                ms.Position = 0;
                // so don't dispose it
                pureImage.Data = ms;
            }
            return pureImage;
        }
        public PureImage PureImageFromStream(System.IO.Stream stream)
        {
            GMap.NET.WindowsPresentation.GMapImage ret = null;
            if (stream != null)
            {
                int firstbyte = stream.ReadByte();    // take a peek at the first byte
                stream.Position = 0;  // rewind the stream
                ImageSource imgRes = null;

                // PNG
                if (firstbyte == 137)
                {
                    PngBitmapDecoder p = new PngBitmapDecoder(stream, BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.OnLoad);
                    imgRes = p.Frames[0];
                }
                else
                    if (firstbyte == 255)    // JPEG
                    {
                        JpegBitmapDecoder j = new JpegBitmapDecoder(stream, BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.OnLoad);
                        imgRes = j.Frames[0];
                    }
                    else
                        if (firstbyte == 71)    // GIF
                        {
                            GifBitmapDecoder g = new GifBitmapDecoder(stream, BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.OnLoad);
                            imgRes = g.Frames[0];
                        }
                        else
                            if (firstbyte == 66)    // BMP
                            {
                                BmpBitmapDecoder b = new BmpBitmapDecoder(stream, BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.OnLoad);
                                imgRes = b.Frames[0];
                            }
                            else
                                if (firstbyte == 73 || firstbyte == 77)    // TIFF little/big endian ("II" or "MM")
                                {
                                    TiffBitmapDecoder t = new TiffBitmapDecoder(stream, BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.OnLoad);
                                    imgRes = t.Frames[0];
                                }

                if (imgRes != null)
                {
                    ret = new GMap.NET.WindowsPresentation.GMapImage();
                    ret.Img = imgRes;
#if !PocketPC
                    if (ret.Img.CanFreeze) // DiagnosticsMessage -> The calling thread cannot access this object because a different thread owns it.
#endif
                        ret.Img.Freeze();
                }
            }
            return ret;
        }

        public override PureImage GetTileImage(GPoint pos, int zoom)
        {
                if (zoom >= 0 && zoom < 20)
                {
                   string url = MakeWxTileImageUrl(timeStamp, pos, (short)zoom);

                   try
                    {
                        return GetTileImageUsingHttp(url);
                }
                    catch (System.Exception)
                    {
                        return null;
                   }
               }
               else
                  return null;
        }
        private byte[] DownloadRemoteImageFile(string uri, string tilePath)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://tiles.example" + tilePath);

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch
            {
                return null;
            }

            if ((response.StatusCode == HttpStatusCode.OK ||
                response.StatusCode == HttpStatusCode.MovedPermanently ||
                response.StatusCode == HttpStatusCode.Found) &&
                response.ContentType.StartsWith("image", StringComparison.OrdinalIgnoreCase))
            {
                // if valid response and type, read the bytes out of it and return them

                using (Stream remoteStream = response.GetResponseStream())
                using (MemoryStream localStream = new MemoryStream())
                {
                    byte[] buffer = new byte[4097];
                    int bytesRead;
                    do
                    {
                        bytesRead = remoteStream.Read(buffer, 0, buffer.Length);
                        localStream.Write(buffer, 0, bytesRead);
                    } while (bytesRead > 0);

                    if (localStream.Length > 0)
                        return localStream.ToArray();
                }
            }
            return null;
        }
    }
}

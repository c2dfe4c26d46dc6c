/*
 * Finds the center of a georeferenced chart and places the chart's first page on a GMap map as an
 * image marker at that center. The center is the mean of the corner points in a PDF's /GPTS array
 * or, for an HTML export, of the latitude/longitude texts in its spans. The constructors choose
 * the source and may first download the PDF into a local cache. GetMapMarker then renders page 0,
 * wraps it in an ImageMarker at PointLatLon and rescales it on zoom changes, so the center must be
 * read before the marker is requested.
 */
namespace WelmeDor.Map
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text.RegularExpressions;
    using System.Windows.Media;
    using GMap.NET;
    using GMap.NET.WindowsPresentation;
    using HtmlAgilityPack;
    using P2ADataLinq;
    using P2ADataLinq.Data;
    using Spire.Pdf;
    using Spire.Pdf.Graphics;

    /// <summary>
    /// Converts Geo referenced PDF images into a MapMarker.. Overlay to a map.
    /// </summary>
    public class GeoRefPDF
    {
        /// <summary>
        /// The mapControl.
        /// </summary>
        private GMapControl mapControl;

        /// <summary>
        /// The plate.
        /// </summary>
        private GMapMarker plate;

        /// <summary>
        /// The mkr img.
        /// </summary>
        private ImageMarker mkrImg;

        private const double V = 591657550.5;

        /// <summary>
        /// Named numeric parameters read from the 'PARAMETER' entries of the PDF.
        /// </summary>
        private Dictionary<string, double> parameters;

        /// <summary>
        /// Gets or sets the file path.
        /// </summary>
        /// <value> The file path. </value>
        private string filePath { get; set; }

        /// <summary>
        /// Gets or sets the center of the georeferenced area.
        /// </summary>
        /// <value> The center point. </value>
        public PointLatLng PointLatLon { get; set; }

        /// <summary>
        /// Initializes a new instance of the GeoRefPDF class.
        /// </summary>
        /// <param name="fPath"> The f path. </param>
        public GeoRefPDF(string fPath)
        {
            // ToLower makes the extension check case-insensitive. Any other path is treated as an
            // HTML export whose PDF sits beside it, so "chart.htm" maps to "chart.pdf".
            if (fPath.ToLower().EndsWith(".pdf"))
            {
                _ = ReadGeoData(fPath);
                this.filePath = fPath;
            }
            else
            {
                this.ReadGeoRefHTM(fPath);
                this.filePath = fPath.Replace(".htm", ".pdf");
            }
        }

        public GeoRefPDF(GeoTagPDFInfo info, bool useLocalCharts = false)
        {
            if (useLocalCharts)
            {
                // The URL is used directly as a local path, and nothing is copied.
                this.filePath = info.URL;
            }
            else
            {
                // Downloads go to TempFiles\Charts under the executable's folder, named after
                // info.FileName.
                filePath = Path.Combine(Helper.ExecutablePath, $@"TempFiles\Charts\{info.FileName}");
                string path = Path.GetDirectoryName(this.filePath);
                if (!Directory.Exists(path))
                {
                    _ = Directory.CreateDirectory(path);
                }

                // A download happens only when the URL's directory is not a local folder and the
                // cached copy is missing or was last written before today, so a cached chart is
                // reused for the rest of the day. DownloadFile blocks, and a failed download
                // throws out of the constructor.
                if (!Directory.Exists(Path.GetDirectoryName(info.URL)) && (!File.Exists(this.filePath) || File.GetLastWriteTime(this.filePath).Date != DateTime.Today))
                {
                    var webClient = new WebClient();
                    webClient.DownloadFile(info.URL, this.filePath);
                }
            }

            if (File.Exists(this.filePath))
            {
                // The result is ignored, so a file without /GPTS leaves PointLatLon at (0, 0).
                _ = ReadGeoData(this.filePath);
            }
        }

        private void DownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (File.Exists(this.filePath))
            {
                _ = ReadGeoData(this.filePath);
            }
        }

        public void PDFToImage()
        {
            if (string.IsNullOrEmpty(this.filePath) || !File.Exists(this.filePath))
            {
                return;
            }

            var pdfDocument = new PdfDocument(this.filePath);
            _ = pdfDocument.SaveAsImage(0, PdfImageType.Bitmap, 400, 400);
        }

        /// <summary>
        /// Called when [map zoom changed].
        /// </summary>
        private void onMapZoomChanged()
        {
            // The scale grows by a factor of 1.5 per zoom level and is 1 at zoom 1; at zoom 10 it
            // is 1.5^9, about 38.4.
            this.mkrImg.Scale = Math.Pow(1.5, this.mapControl.Zoom - 1);
        }

        /// <summary>
        /// Gets the map marker.
        /// </summary>
        /// <param name="map"> The map. </param>
        /// <param name="fPath"> The f path. </param>
        /// <param name="opacity">the opacity</param>
        /// <returns> An ImageMarker. </returns>
        public GMapMarker GetMapMarker(Map map, string fPath, double opacity = 1)
        {
            try
            {
                // Returns null when the file is missing or when any later rendering or marker step
                // throws.
                if (string.IsNullOrEmpty(fPath) || !File.Exists(fPath))
                {
                    return null;
                }

                this.mapControl = map;

                var pdfDocument = new PdfDocument(fPath);
                System.Drawing.Image image = pdfDocument.SaveAsImage(0, PdfImageType.Bitmap);

                this.plate = new GMapMarker(this.PointLatLon);
                // The handler uses mkrImg, which is only assigned below; the explicit call after
                // it applies the starting scale.
                this.mapControl.OnMapZoomChanged += this.onMapZoomChanged;

                this.mkrImg = new ImageMarker(map, plate, image);
                this.mkrImg.IsHitTestVisible = false;
                this.mkrImg.DrawingImage = image;
                this.mkrImg.ImageOpacity = opacity;

                this.onMapZoomChanged();

                this.plate.Shape = mkrImg;
                return this.plate;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private double MetersPerPixel(double lat, int zoomLevel)
        {
            return Math.Pow(V / 2, zoomLevel - 1);
        }

        private double ScaleFactor(int zoomLevel)
        {
            // The factor is 1 at zoom 20 and halves for each level below that, so zoom 18 gives
            // 1/4.
            return 1.0 / Math.Pow(2, 20 - zoomLevel);
        }

        /// <summary>
        /// Spans are matched first against degrees, minutes and seconds separated by spaces with
        /// N/S and E/W suffixes, for example 33 56 33.1N 118 24 29.0W. If none match, the
        /// hyphen-separated form is tried, and the separator used for parsing switches with it.
        /// </summary>
        public void ReadGeoRefHTM(string fPath)
        {
            if (!File.Exists(fPath) || !fPath.ToLower().EndsWith(".htm"))
            {
                return;
            }

            HtmlDocument doc = new HtmlDocument();
            doc.Load(fPath);

            List<HtmlNode> n = doc.DocumentNode.SelectSingleNode("//body").Descendants("span").ToList();

            char separator = ' ';

            List<HtmlNode> locs = n.Where(span => Regex.IsMatch(span.InnerText, "\\d{1,}(\\s[0-5]\\d){2}.{0,1}\\d{0,}[NS]\\s\\d{1,}(\\s[0-5]\\d){2}.{0,1}\\d{0,}[EW]")).ToList();

            if (locs.Count == 0)
            {
                locs = n.Where(span => Regex.IsMatch(span.InnerText, "\\d{1,}(\\-[0-5]\\d){2}.{0,1}\\d{0,}[NS]\\s\\d{1,}(\\-[0-5]\\d){2}.{0,1}\\d{0,}[EW]")).ToList();
                separator = '-';
            }

            double totalLats = 0, totalLons = 0;
            int totalLoc = 0;

            foreach (HtmlNode node in locs)
            {
                string[] split = node.InnerText.Split(new char[] { ' ' });
                // Latitude is read from the first 11 characters and longitude from index 12
                // onward, so the latitude text must be exactly 11 characters followed by one
                // separator: in 33 56 33.1N 118 24 29.0W, these give 33 56 33.1N and 118 24 29.0W.
                double lat = Geo.DegLatToDecimal(node.InnerText.Substring(0, 11), separator);
                totalLats += lat;
                double lon = Geo.DegLonToDecimal(node.InnerText.Substring(12), separator);
                totalLons += lon;
                totalLoc++;
            }

            // With no matches, both sums are 0 and the center becomes (0, 0), so the count is
            // never used as a zero divisor; any other sum of exactly 0 also gives (0, 0).
            if (totalLats != 0 && totalLons != 0)
            {
                double lat = totalLats / totalLoc;
                double lon = totalLons / totalLoc;
                this.PointLatLon = new PointLatLng(lat, lon);
            }
            else
            {
                this.PointLatLon = new PointLatLng(0, 0);
            }
        }

        /// <summary>
        /// The ReadGeoData.
        /// </summary>
        /// <param name="fPath"> The f path. </param>
        public bool ReadGeoData(string fPath)
        {
            // parameters is emptied on every call. The method returns false for a missing file, a
            // non-.pdf path or text with no /GPTS marker.
            this.parameters = new Dictionary<string, double>();
            if (!File.Exists(fPath) || !fPath.ToLower().EndsWith(".pdf"))
            {
                return false;
            }

            string readPdf = File.ReadAllText(fPath);

            if (!readPdf.ToUpper().Contains("/GPTS"))
            { return false; }

            string[] pdfsplit = readPdf.Split(new string[] { "PARAMETER" }, StringSplitOptions.RemoveEmptyEntries);

            // Each piece after "PARAMETER" that starts with "[" is read as a name,value pair. A
            // repeated name throws in Dictionary.Add, and double.Parse uses the invariant culture.
            foreach (var param in (from s in pdfsplit where s.StartsWith("[") select s).ToList())
            {
                string subParam = param.Substring(0, param.IndexOf("]")).Replace("[", string.Empty).Replace("],", string.Empty).Replace("\"", string.Empty);
                string[] p = subParam.Split(',');
                this.parameters.Add(p[0], double.Parse(p[1], CultureInfo.InvariantCulture));
            }

            pdfsplit = readPdf.Split(new string[] { "/GPTS" }, StringSplitOptions.RemoveEmptyEntries);

            // Takes the text after the first /GPTS, drops its first character, stops at the first
            // ] and splits on spaces. The first eight numbers are read as four latitude/longitude
            // pairs, and fewer than eight throws.
            string[] corners = pdfsplit[1].Substring(1, pdfsplit[1].IndexOf("]") - 1).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            // The center is the plain mean of the four corners; latitudes of 34.0, 34.0, 33.9 and
            // 33.9 give 33.95.
            double lat = (double.Parse(corners[0], CultureInfo.InvariantCulture) + double.Parse(corners[2], CultureInfo.InvariantCulture) + double.Parse(corners[4], CultureInfo.InvariantCulture) + double.Parse(corners[6], CultureInfo.InvariantCulture)) / 4;
            double lon = (double.Parse(corners[1], CultureInfo.InvariantCulture) + double.Parse(corners[3], CultureInfo.InvariantCulture) + double.Parse(corners[5], CultureInfo.InvariantCulture) + double.Parse(corners[7], CultureInfo.InvariantCulture)) / 4;

            this.PointLatLon = new PointLatLng(lat, lon);
            return true;
        }
    }
}

/*
 * Builds a georeferenced image footprint from one of two inputs: an HTML page whose table cells
 * hold corner coordinates as degree-minute-second text, or a PDF whose raw text holds a number
 * list after "/DataType/Polygon". Each reader appends its points to Polygon and sets ImageLocation
 * to their arithmetic mean. ImagePath turns Polygon into a GraphicsPath on demand. Neither reader
 * clears Polygon, so reading twice into one instance mixes the two point sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Data;
using P2ADataLinq.Data;
using System.Windows.Forms;
using HtmlAgilityPack;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Text.RegularExpressions;
using System.IO;

namespace P2ADataLinq
{
    public class GeoTagPDFInfo
    {
        string name;
        public string Name { get { return name; } set { name = value; } }

        string filename;
        public string FileName { get { return filename; } set { filename = value; } }

        string code;
        public string Code { get { return code; } set { code = value; } }

        string type;
        public string Type { get { return type; } set { type = value; } }

        string url;
        public string URL { get { return url; } set { url = value; } }

        string releaseDate;
        public string ReleaseDate { get { return releaseDate; } set { releaseDate = value; } }

        string nextReleaseDate;
        public string NextReleaseDate { get { return nextReleaseDate; } set { nextReleaseDate = value; } }

        GeoPoint imageCenterPt;
        public GeoPoint ImageLocation { get { return imageCenterPt; } set { imageCenterPt = value; } }

        List<PointF> polygon = new List<PointF>();
        public List<PointF> Polygon { get { return polygon; } set { polygon = value; } }

        /// <summary>
        /// Built from Polygon on first access and then cached, so points added to Polygon later
        /// never appear in the path.
        /// </summary>
        GraphicsPath imagePath = null;
        public GraphicsPath ImagePath 
        { 
            get 
            {
                if(imagePath == null)
                {
                    imagePath = new GraphicsPath(); 
                    imagePath.AddPolygon(this.Polygon.ToArray());
                }
                return imagePath;
            } 
        }

        public GeoTagPDFInfo()
        {
            
        }

        public void ReadGeoTIF_HTM(string fPath)
        {
            // Returns silently unless the file exists and the path ends in ".htm" in any letter
            // case, so ".html" is rejected.
            if (!File.Exists(fPath) || !fPath.ToLower().EndsWith(".htm"))
                return;

            var web = new HtmlAgilityPack.HtmlDocument();
            web.Load(fPath);

            List<HtmlNode> xdata = web.DocumentNode.SelectSingleNode("//body").Descendants("td").ToList();
            char sep = ' ';

            // Cells using degree, minute and second symbols with a space between latitude and
            // longitude are tried first. If none match, the colon form with a hyphen between the
            // two is used, and sep is changed to match.
            List<HtmlNode> data = xdata.Where(d => System.Text.RegularExpressions.Regex.IsMatch(d.InnerText,
                              @"[0-9]{1,2}°[0-9]{2}'[0-9]{2}"".[0-9]{1,2}[NS] [0-9]{1,3}°[0-9]{1,2}'[0-9]{1,2}"".[0-9]{1,2}[EW]")).ToList();
            if (data.Count == 0)
            {
                data = xdata.Where(d => System.Text.RegularExpressions.Regex.IsMatch(d.InnerText,
                                    @"[0-9]{1,2}:[0-9]{1,2}:[0-9]{2}.[0-9]{1,2}[NS]-[0-9]{1,3}:[0-9]{1,2}:[0-9]{1,2}.[0-9]{1,2}[EW]")).ToList();

                sep = '-';
            }
            double latTot = 0.0f;
            double lonTot = 0.0f;
            int tot = 0;

            foreach (HtmlNode node in data)
            {
                // Latitude is taken up to the first separator and longitude as everything after
                // it, so the cell must start with the coordinate pair.
                int sepIdx = node.InnerText.IndexOf(sep);
                var lat = Geo.DegLatToDecimal(node.InnerText.Substring(0,sepIdx),sep);
                latTot += lat;
                var lon = Geo.DegLonToDecimal(node.InnerText.Substring(sepIdx + 1), sep) ;
                lonTot += lon;
                // Points are stored with latitude as X and longitude as Y.
                Polygon.Add(new PointF((float)lat, (float)lon));
                tot++;
            }

            // A zero total on either axis, including the case with no points where tot is 0,
            // yields (0, 0) instead of a division. For example, latitudes 10 and 20 give a center
            // latitude of 15.
            if(latTot != 0.0 && lonTot != 0.0)
            {
                var imageCenterLat = latTot / tot;
                var imageCenterLon = lonTot / tot;
                ImageLocation = new GeoPoint(imageCenterLat,imageCenterLon);
            }
            else
            {
                this.ImageLocation = new GeoPoint(0, 0);
            }

        }

        public void ReadGeoPDF(string fPath)
        {
            if (!File.Exists(fPath) || !fPath.ToLower().EndsWith(".pdf"))
                return;


            // lines[1] is the text after the marker when other text comes before it, and a file
            // without the marker has no lines[1] and throws.
            var lines = File.ReadAllText(fPath).Split(new string[] { "/DataType/Polygon" }, StringSplitOptions.RemoveEmptyEntries);
            // Drops the first character after the marker, stops at the first "]" and splits on
            // single spaces into alternating latitude and longitude values. For example, "[34.5
            // -118.2 34.7 -118.4]" gives four values.
            var data = lines[1].Substring(1, lines[1].IndexOf("]") - 1).Split(' ');

            float lat = 0.0f;
            float lon = 0.0f;

            int i;
            for (i = 0; i < data.Count(); i += 2)
            {
                var vlat = float.Parse(data[i], System.Globalization.CultureInfo.InvariantCulture);
                var vlon = float.Parse(data[i + 1], System.Globalization.CultureInfo.InvariantCulture);

                this.Polygon.Add(new PointF(vlat, vlon));
                lat += vlat;
                lon += vlon;
            }
            // i ends at the value count, so i / 2 is the number of pairs. With four values, both
            // sums are divided by 2.
            this.ImageLocation = new GeoPoint(lat / (i / 2.0f), lon / (i / 2.0f));
        }
    }
}

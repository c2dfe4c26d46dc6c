using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    /// <summary>
    /// Small helpers shared by the ATC, flight-plan and map code: altitude and heading rounding,
    /// altitude texts, random choices, string tests and file names.
    /// </summary>
    public static partial class Helper
    {
        private static readonly Random random = new Random();

        /// <summary>Folder of the running program, without a trailing separator.</summary>
        public static string ExecutablePath => AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');

        #region Headings and altitudes

        /// <summary>A heading from 1 to 360 (0 becomes 360).</summary>
        public static int NormalizedHeading(double heading)
        {
            int h = (int)Math.Round(Geo.Normalize360(heading)) % 360;
            return h == 0 ? 360 : h;
        }

        /// <summary>A heading rounded to the nearest multiple of roundTo, from 1 to 360.</summary>
        public static int RoundedHeading(double heading, int roundTo)
        {
            if (roundTo <= 0) roundTo = 1;
            return NormalizedHeading(Math.Round(heading / roundTo) * roundTo);
        }

        /// <summary>
        /// An altitude rounded to the nearest multiple of roundTo feet; at or above the transition
        /// altitude (flight levels) to at least whole hundreds.
        /// </summary>
        public static double RoundAltitude(double altitude, int roundTo, double transitionAltitude)
        {
            if (roundTo <= 0) roundTo = 100;
            if (transitionAltitude > 1000 && altitude >= transitionAltitude) roundTo = Math.Max(roundTo, 100);
            return Math.Round(altitude / roundTo) * roundTo;
        }

        public static bool isFlightLevel(int altitude, int transitionAltitude) => transitionAltitude > 0 && altitude >= transitionAltitude;

        /// <summary>
        /// At or above the transition altitude, the altitude as a flight level in feet (whole
        /// thousands, or hundreds when roundToThousands is false); below it, rounded to hundreds.
        /// </summary>
        public static int ConvertToFlightLevelAltitude(double altitude, double transitionAltitude, bool roundToThousands = true)
        {
            if (transitionAltitude > 0 && altitude >= transitionAltitude)
                return (int)RoundAltitude(altitude, roundToThousands ? 1000 : 100, transitionAltitude);
            return (int)RoundAltitude(altitude, 100, transitionAltitude);
        }

        /// <summary>"350" (or "FL350") at or above the transition altitude, else the feet ("12500").</summary>
        public static string ConvertToFlightLevel(double altitude, double transitionAltitude, bool withPrefix)
        {
            if (altitude >= transitionAltitude)
                return (withPrefix ? "FL" : "") + ((int)Math.Round(altitude / 100)).ToString("000");
            return ((int)Math.Round(altitude)).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Display text: "FL350" at or above a given transition altitude, else "12,500" (with " ft" when asked).</summary>
        public static string CreateAltitudeString(double altitude, double transitionAltitude = 0, bool appendFeet = false)
        {
            if (transitionAltitude > 0 && altitude >= transitionAltitude)
                return ConvertToFlightLevel(altitude, transitionAltitude, true);
            return ((int)Math.Round(altitude)).ToString("#,##0", CultureInfo.InvariantCulture) + (appendFeet ? " ft" : "");
        }

        /// <summary>Simulator plan format: "+012500.00" (sign, six digits, decimals); trimmed, "+12500".</summary>
        public static string CreateExportAltitudeString(int altitude, int decimalPlaces = 2, bool trimTo = false)
        {
            string fmt = (trimTo ? "0" : "000000") + (decimalPlaces > 0 ? "." + new string('0', decimalPlaces) : "");
            return (altitude < 0 ? "-" : "+") + Math.Abs((double)altitude).ToString(fmt, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The semicircular cruising altitude for a magnetic course: eastbound (0-179) odd
        /// thousands, westbound even thousands, plus 500 ft for VFR. Rounds up to the next such
        /// altitude, or down when roundUp is false.
        /// </summary>
        public static int CalculateBearingBasedAltitude(double altitude, double course, bool isVFR = false, bool roundUp = true)
        {
            bool east = Geo.Normalize360(course) < 180;
            int offset = isVFR ? 500 : 0;
            int thousands = (int)Math.Floor((altitude - offset) / 1000.0);
            for (int i = 0; i < 4; i++)
            {
                int t = roundUp ? thousands + i : thousands - i;
                int candidate = t * 1000 + offset;
                bool odd = Math.Abs(t) % 2 == 1;
                if (odd == east && (roundUp ? candidate >= altitude : candidate <= altitude) && candidate > 0)
                    return candidate;
            }
            return Math.Max(1000 + offset, thousands * 1000 + offset);
        }

        /// <summary>"left" or "right": the shorter way from one heading to another.</summary>
        public static string GetTurnDirection(int fromHeading, int toHeading) => Geo.TurnToBearingDirection(fromHeading, toHeading);

        /// <summary>Degrees between two headings (0 to 180); a runway name's designator is used when the heading is missing.</summary>
        public static double DistanceBetweenHeading(double? heading, string runwayName, double otherHeading)
        {
            double h = heading ?? 0;
            if (heading == null || heading == 0)
            {
                var m = Regex.Match(runwayName ?? "", @"\d{1,2}");
                if (m.Success) h = int.Parse(m.Value) * 10;
            }
            return Geo.AngleDiff(h, otherHeading);
        }

        /// <summary>
        /// Waypoints of a standard-rate turn from the current heading onto a track (magnetic),
        /// starting at the given position.
        /// </summary>
        public static List<Wpt> GetTurnArc(int heading, GeoPoint position, int track, TurnDirection direction, double speedKts, double magVar)
        {
            double radius = Geo.TurnRadiusNM(speedKts, 3);
            double side = direction == TurnDirection.Left ? -90 : 90;
            GeoPoint center = Geo.GetLatLonOfRadialDistanceNM(position, heading + magVar + side, radius);
            return NavMath.BuildTurnArc(center, heading + magVar, track + magVar, direction, radius, 0.1, magVar);
        }

        /// <summary>Frequency as a 25 kHz radio shows it, cut to two decimals (118.025 is 118.02).</summary>
        /// <summary>How closely two runways' true headings agree: 1 the same way, -1 opposite (the cosine of the angle between them).</summary>
        public static double DistanceTrue(DataModel.Runway a, DataModel.Runway b) => DistanceTrue(a, b?.TrueHeading ?? a?.TrueHeading ?? 0);

        /// <summary>How closely a runway's true heading agrees with a direction (e.g. the wind's, from): 1 along it, -1 against it.</summary>
        public static double DistanceTrue(DataModel.Runway rwy, double trueDirection) => Math.Cos(Geo.Deg2Rad((rwy?.TrueHeading ?? 0) - trueDirection));

        public static double ShortGA25kHzFreq(double frequency) => Math.Truncate(Math.Round(frequency, 3) * 100) / 100;

        #endregion

        #region Positions

        /// <summary>The mean of the positions (null for none).</summary>
        public static GeoPoint FindCenter(List<GeoPoint> positions)
        {
            var pts = positions?.Where(p => p != null).ToList();
            if (pts == null || pts.Count == 0) return null;
            return new GeoPoint(pts.Average(p => p.Latitude), pts.Average(p => p.Longitude));
        }

        /// <summary>Area centroid of a polygon given as points; the mean of the points when it has no area.</summary>
        public static PointF GetCentroid(List<PointF> points)
        {
            if (points == null || points.Count == 0) return PointF.Empty;
            double a = 0, cx = 0, cy = 0;
            for (int i = 0; i < points.Count; i++)
            {
                PointF p = points[i], q = points[(i + 1) % points.Count];
                double cross = (double)p.X * q.Y - (double)q.X * p.Y;
                a += cross;
                cx += (p.X + q.X) * cross;
                cy += (p.Y + q.Y) * cross;
            }
            if (Math.Abs(a) < 1e-12)
                return new PointF(points.Average(p => p.X), points.Average(p => p.Y));
            a *= 0.5;
            return new PointF((float)(cx / (6 * a)), (float)(cy / (6 * a)));
        }

        #endregion

        #region Random

        /// <summary>A whole number from min to max, both included.</summary>
        public static int RandomNumber(int min, int max)
        {
            lock (random) return random.Next(min, max + 1);
        }

        public static bool RandomTrueFalse() => RandomNumber(0, 1) == 1;

        /// <summary>True the given percent of the time.</summary>
        public static bool RandomChoice(int percent) => RandomNumber(1, 100) <= percent;

        /// <summary>Blocks for a random whole number of seconds from min to max.</summary>
        public static void Wait(int minSeconds, int maxSeconds) => Thread.Sleep(RandomNumber(minSeconds, maxSeconds) * 1000);

        #endregion

        #region Strings

        /// <summary>True when the text contains one of the terms (case-insensitive).</summary>
        public static bool StringContainsOneOf(string text, List<string> terms) =>
            !string.IsNullOrEmpty(text) && terms != null && terms.Any(t => !string.IsNullOrEmpty(t) && text.IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0);

        /// <summary>True when the text contains one of the terms followed (after a space) by the phrase.</summary>
        public static bool StringContainsOneOf(string text, List<string> terms, string followingPhrase) =>
            StringContainsOneOf(text, terms?.Select(t => (t + " " + (followingPhrase ?? "")).Trim()).ToList());

        public static bool StringStartsWithOneOf(string text, List<string> terms) =>
            !string.IsNullOrEmpty(text) && terms != null && terms.Any(t => text.StartsWith(t, StringComparison.OrdinalIgnoreCase));

        /// <summary>True when the name equals one of the list (or, with partialMatch, starts with or contains it).</summary>
        public static bool IsNameInList(string name, List<string> names, bool partialMatch = false)
        {
            if (string.IsNullOrEmpty(name) || names == null) return false;
            return names.Where(n => !string.IsNullOrEmpty(n)).Any(n => partialMatch
                ? name.IndexOf(n, StringComparison.OrdinalIgnoreCase) >= 0 || n.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0
                : string.Equals(name, n, StringComparison.OrdinalIgnoreCase));
        }

        public static bool IsNumeric(object value) => Microsoft.VisualBasic.Information.IsNumeric(value);

        /// <summary>Letters, digits, spaces and . , - / only (for names written into plan files).</summary>
        public static string ScrubString(string text) => text == null ? "" : Regex.Replace(text, @"[^A-Za-z0-9 .,\-/]", "");

        /// <summary>An XML document without the control characters XML does not allow (callers pass whole documents).</summary>
        public static string ScrubXMLString(string text) => text == null ? "" : Regex.Replace(text, @"[\x00-\x08\x0B\x0C\x0E-\x1F]", "");

        /// <summary>Lower case, punctuation dropped, single spaces.</summary>
        public static string NormalizePhrase(string phrase) =>
            phrase == null ? "" : Regex.Replace(Regex.Replace(phrase.ToLowerInvariant(), @"[^\w\s]", " "), @"\s+", " ").Trim();

        /// <summary>The phrase with each of the strings (whole words, case-insensitive) taken out.</summary>
        public static string RemoveStringsFromPhrase(string phrase, List<string> strings)
        {
            if (string.IsNullOrEmpty(phrase) || strings == null) return phrase;
            foreach (string s in strings.Where(s => !string.IsNullOrEmpty(s)).OrderByDescending(s => s.Length))
                phrase = Regex.Replace(phrase, @"\b" + Regex.Escape(s) + @"\b", " ", RegexOptions.IgnoreCase);
            return Regex.Replace(phrase, @"\s+", " ").Trim();
        }

        /// <summary>Replaces the last word (and what follows it) of the text with the given text.</summary>
        public static void ReplaceLastWord(ref StringBuilder sb, string replacement)
        {
            string s = sb.ToString().TrimEnd();
            int i = s.LastIndexOf(' ');
            sb.Clear().Append(i < 0 ? "" : s.Substring(0, i + 1)).Append(replacement);
        }

        /// <summary>True when two spoken taxi routes name the same taxiways in the same order.</summary>
        public static bool CompareSpokenTaxiRoutes(string route1, string route2)
        {
            string Clean(string r) => Regex.Replace(NormalizePhrase(r).Replace("taxiway", " ").Replace("via", " ").Replace("and", " "), @"\s+", " ").Trim();
            return Clean(route1) == Clean(route2);
        }

        #endregion

        #region Files, processes and windows

        /// <summary>folder\baseName + extension, with " (n)" added until no such file exists.</summary>
        public static string GetNewFileName(string folder, string baseName, string extension)
        {
            string path = Path.Combine(folder ?? "", baseName + extension);
            for (int n = 1; File.Exists(path); n++)
                path = Path.Combine(folder ?? "", baseName + " (" + n + ")" + extension);
            return path;
        }

        public static bool IsProcessOpen(string processName) =>
            !string.IsNullOrEmpty(processName) && Process.GetProcessesByName(Path.GetFileNameWithoutExtension(processName)).Length > 0;

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int count);

        /// <summary>Title of the window in the foreground ("" where there is none or no Windows).</summary>
        public static string GetActiveWindowName()
        {
            try
            {
                var sb = new StringBuilder(256);
                return GetWindowText(GetForegroundWindow(), sb, sb.Capacity) > 0 ? sb.ToString() : "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>The AIRAC cycle ("2401") from a cycle_info JSON file, "" when missing.</summary>
        public static string GetAIRACCycleFromJSONFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return "";
            try
            {
                var json = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(path));
                var token = json.Properties().FirstOrDefault(p => p.Name.IndexOf("cycle", StringComparison.OrdinalIgnoreCase) >= 0);
                return token?.Value?.ToString() ?? "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static string ReadAIRACCycleFromCycleInfo(string path) => GetAIRACCycleFromJSONFile(path);

        /// <summary>The AIRAC cycle of the installed navigation data (cycle_info.json in the data folder).</summary>
        public static string GetAIRACCycle() =>
            GetAIRACCycleFromJSONFile(Path.Combine(ExecutablePath, "Data", "cycle_info.json"));

        /// <summary>The speech grammar (SRGS) for a language from the resources: Spanish for "es...", else US English.</summary>
        public static System.Speech.Recognition.SrgsGrammar.SrgsDocument GrammarDocFromRESX(string language)
        {
            string xml = (language ?? "").StartsWith("es", StringComparison.OrdinalIgnoreCase)
                ? Properties.Resources.P2A_2020_Grmr_es_ES
                : Properties.Resources.P2A_2020_Grmr_en_US;
            if (string.IsNullOrEmpty(xml)) return null;
            using (var reader = System.Xml.XmlReader.Create(new StringReader(xml)))
                return new System.Speech.Recognition.SrgsGrammar.SrgsDocument(reader);
        }

        /// <summary>Size a text block needs for its text, font and wrapping.</summary>
        public static System.Drawing.Size MeasureString(ref System.Windows.Controls.TextBlock textBlock)
        {
            var ft = new System.Windows.Media.FormattedText(textBlock.Text ?? "", CultureInfo.CurrentCulture, textBlock.FlowDirection,
                new System.Windows.Media.Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch),
                textBlock.FontSize, System.Windows.Media.Brushes.Black, 1.0);
            return new System.Drawing.Size((int)Math.Ceiling(ft.Width), (int)Math.Ceiling(ft.Height));
        }

        #endregion
    }
}

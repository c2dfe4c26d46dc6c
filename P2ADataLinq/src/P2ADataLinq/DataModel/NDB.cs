/*
 * Maps a row of the NDBs table to an object through LinqToDB column attributes and adds two
 * computed members that are filled on first read and then cached. Position turns the nullable
 * latitude and longitude columns into a GeoPoint. SpokenName turns Name into a mixed-case form
 * made only of letters and spaces.
 */
using P2ADataLinq.Data;
using System.Linq;
using System;
using System.Text;
using LinqToDB.Mapping;
using System.Collections.Generic;

namespace P2ADataLinq.DataModel
{
    [Table("NDBs")]
    public class NDB
    {
        private GeoPoint _Position;

        public GeoPoint GPos => Position;

        public GeoPoint Position
        {
            get
            {
                // The point is built only on the first read and then kept, so later changes to the
                // latitude or longitude columns do not refresh it; only the setter replaces it.
                if (_Position == null)
                {
                    if (PositionLatitude.HasValue)
                    {
                        _Position = new GeoPoint((double)PositionLatitude, (double)PositionLongitude);
                    }
                    else
                    {
                        // A missing latitude gives the point (0, 0), never null.
                        _Position = new GeoPoint(0d, 0d);
                    }

                }

                return _Position;
            }
            set
            {
                _Position = value;
            }
        }

        private string _SpokenName;
        public string SpokenName
        {
            get
            {
                try
                {
                    if (_SpokenName == null)
                    {
#pragma warning disable CA1307 // Specify StringComparison
                        // Parentheses become spaces and apostrophes and hyphens are removed; only
                        // characters from 'A' to 'z' and spaces are kept, so "ST. JOHN'S" becomes
                        // "ST JOHNS".
                        char[] new_name = Name.Replace("(", " ").Replace(")", " ").Replace("'", "").Replace("-", "", StringComparison.OrdinalIgnoreCase).ToCharArray().Where(c => (c >= 'A' && c <= 'z') || c == ' ').ToArray();

                        string result = new StringBuilder().Append(new_name).ToString();
                        string[] words = result.Split(' ');
                        // A single word of three characters or fewer, such as "ABC", keeps its
                        // case. Otherwise each word keeps its first character and lowercases the
                        // rest, and empty and repeated words are dropped, so "ST JOHNS" gives "St
                        // Johns".
                        if (words.Count() > 1 || words[0].Length > 3)
                        {
                            List<string> wordlist = words.Where(w => w.Length > 0).Select(w => w[0] + w.Substring(1).ToLower()).Distinct().ToList();
                            result = string.Join(" ", wordlist);
                        }

                        _SpokenName = result.Replace("(", " ").Replace(")", " ").Replace("_", " ");
                    }
                }
                catch (Exception e)
                {
                    // If this fails, for example when Name is null, the cache stays null, so the
                    // property returns null and tries again on the next read.
                    string s = e.Message;
                }

                return _SpokenName;
            }
        }



        [PrimaryKey, Identity, Column]
        public long Id { get; set; }


        [Nullable, Column]
        public string Name { get; set; }


        [Nullable, Column(Name = "Position_Latitude")]
        public double? PositionLatitude { get; set; }

        [Nullable, Column(Name = "Position_Longitude")]
        public double? PositionLongitude { get; set; }

        [Nullable, Column]
        public double? MagVar { get; set; }

        [Nullable, Column]
        public string Identifier { get; set; }

        [Nullable, Column]
        public string CountryCode { get; set; }

        [Nullable, Column]
        public double? Elevation { get; set; }

        [Nullable, Column]
        public double? Range { get; set; }

        [Nullable, Column]
        public double? Frequency { get; set; }

        [Nullable, Column(Name = "Airport_ICAO")]
        public string AirportIcao { get; set; }

        [Nullable, Column]
        public bool? UserModified { get; set; }
    }
}

using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.DataModel
{
    /// <summary>
    /// A navaid frequency (VOR, NDB or ILS) with the navaid's identity, place and reception
    /// range, gathered from the navaid tables for tuning and lookups by frequency.
    /// </summary>
    public class NavFreq
    {
        public long Id { get; set; }

        public string Identifier { get; set; }

        public string Name { get; set; }

        public NavFreqType type { get; set; }

        public NavFreqType Type { get => type; set => type = value; }

        public double Frequency { get; set; }

        public GeoPoint Position { get; set; }

        public double MagVar { get; set; }

        public string CountryCode { get; set; }

        /// <summary>Feet MSL.</summary>
        public int Elevation { get; set; }

        /// <summary>Reception range, NM.</summary>
        public float Range { get; set; }

        /// <summary>The runway of an ILS.</summary>
        public long RunwayId { get; set; }

        /// <summary>The airport the navaid belongs to.</summary>
        public string IcaoCode { get; set; }

        public bool UserModified { get; set; }

        /// <summary>The navaid's identifier, as the frequency lists show it.</summary>
        public string DisplayICAO => Identifier;

        public string TypeName => type.ToString();

        public string FrequencyStr => Frequency.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
    }
}

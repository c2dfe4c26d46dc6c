namespace P2ADataLinq.Data
{
    /// <summary>Airline: the favorite flag under the name the lists use.</summary>
    public partial class Airline
    {
        public bool IsFavorite => Favorite;
    }

    /// <summary>Field quoting for the delimited data files.</summary>
    public static class CSVHelper
    {
        /// <summary>The value in double quotes (inner quotes doubled) when it holds a separator or a quote.</summary>
        public static string wrap(string value)
        {
            if (string.IsNullOrEmpty(value) || value.IndexOfAny(new[] { ';', ',', '|', '"' }) < 0) return value ?? "";
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}

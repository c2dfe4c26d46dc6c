using System.Collections.Generic;

namespace P2ADataLinq.SIM.XPConnect
{
    public static class SimCommon
    {
        /// <summary>
        /// Descriptions of datarefs, keyed by dataref path. The texts are not in the repo, so the
        /// table starts empty and a path with no text reads as "".
        /// </summary>
        public static readonly DescriptionTable DrefDescriptions = new DescriptionTable();

        public class DescriptionTable : Dictionary<string, string>
        {
            public new string this[string dataRef]
            {
                get { return TryGetValue(dataRef, out var d) ? d : string.Empty; }
                set { base[dataRef] = value; }
            }
        }
    }
}

namespace P2ADataLinq
{
    /// <summary>
    /// One labelled item of the ATC information panel (a title such as "Alt" with its value),
    /// shown with an exchange or in the static info row.
    /// </summary>
    public class ATCInfo
    {
        public ATCInfo()
        {
        }

        public ATCInfo(string title, string info, ATCInfoType type)
        {
            Title = title;
            Info = info;
            Type = type;
        }

        /// <summary>A bare value, such as an altimeter setting or an airport code.</summary>
        public ATCInfo(string info) : this("", info, ATCInfoType.None)
        {
        }

        /// <summary>An assigned heading, shown as three digits.</summary>
        public ATCInfo(int heading) : this("Heading", heading.ToString("000"), ATCInfoType.Heading)
        {
        }

        public string Title { get; set; }

        public string Info { get; set; }

        public ATCInfoType Type { get; set; }

        /// <summary>Colours the item shows in (a colour name or #hex); empty for the colours of its type.</summary>
        public string BackgroundColor { get; set; }

        public string ForegroundColor { get; set; }
    }
}

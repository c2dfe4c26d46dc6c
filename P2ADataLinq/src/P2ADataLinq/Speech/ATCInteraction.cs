/*
 * Carries the text and display settings for one exchange as four string properties: a spoken
 * phrase, a displayed phrase, a foreground color and an icon name, each starting empty rather than
 * null.
 */
using P2ADataLinq.Data;

namespace P2ADataLinq.Speech
{
    public class ATCInteraction
    {
        string displayForecolor = string.Empty;
        public string DisplayForecolor { get { return displayForecolor; } set { displayForecolor = value; } }

        string displayIconName = string.Empty;
        public string DisplayIconName { get { return displayIconName; } set { displayIconName = value; } }

        string spokenPhrase = string.Empty;
        public string SpokenPhrase { get { return spokenPhrase; } set { spokenPhrase = value; } }

        string displayPhrase = string.Empty;
        public string DisplayPhrase { get { return displayPhrase; } set { displayPhrase = value; } }
    }
}

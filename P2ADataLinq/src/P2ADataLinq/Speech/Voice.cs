using System.Speech.Synthesis;
using System.Xml.Serialization;

namespace P2ADataLinq.Speech
{
    /// <summary>
    /// A voice the controllers, the copilot or the ATIS speak with: a SAPI voice installed on the
    /// machine or an Amazon Polly voice, with the volume, rate and pitch the user gave it. Saved in
    /// the voice definitions file (XML).
    /// </summary>
    public class Voice
    {
        /// <summary>The name shown and saved.</summary>
        public string Name { get; set; }
        /// <summary>The engine's own name of the voice (SAPI voice name, or "Polly name - language").</summary>
        public string VoiceName { get; set; }
        public VoiceType type { get; set; }
        /// <summary>Engine and voice together, e.g. "SAPI:Microsoft David Desktop".</summary>
        [XmlIgnore]
        public string TypeName => type + ":" + VoiceName;

        // Kept as a number so the class loads where System.Speech is absent.
        private int _gender;
        public VoiceGender gender { get => (VoiceGender)_gender; set => _gender = (int)value; }

        public int Volume { get; set; } = 100;
        public int Rate { get; set; } = 100;
        public int Pitch { get; set; }
        public string LanguageCode { get; set; }
        public string pollyVoiceIdValue { get; set; }
        public bool isActive { get; set; }

        /// <summary>Windows' online (OneCore or mobile) voices, which are tested before use.</summary>
        [XmlIgnore]
        public bool isOnlineSAPI => type == VoiceType.SAPI
            && (TypeName.ToLower().Contains("microsoft onecore") || TypeName.ToLower().Contains("microsoft mobile"));

        public Voice Clone() => (Voice)MemberwiseClone();
    }
}
